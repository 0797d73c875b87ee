/*
 * Wraps a native settings handle: the explicit conversion turns a zero pointer into null, and
 * GetSettings returns the ValueOverlay filled in by whm.
 */
using System;
using System.Runtime.InteropServices;

[Guid("7b3b6153-a886-4544-ab37-6537c8500403")]
internal sealed partial class ComSettingsHandle : ComWrapper2
{
    /// <summary>
    /// Both owner-based constructors start from a zero handle and pass this instance to owner.zuv
    /// with the handle and an overlay, which is null in this one.
    /// </summary>
    public ComSettingsHandle(LazyResourceOwner owner, NativeHandleBase3 handle) : base(IntPtr.Zero)
    {
        owner.zuv(handle, null, this);
    }

    public ComSettingsHandle(LazyResourceOwner owner, NativeHandleBase3 handle, ValueOverlay overlay) : base(IntPtr.Zero)
    {
        owner.zuv(handle, overlay, this);
    }

    public ComSettingsHandle(nint handle) : base(handle)
    {
    }

    public static explicit operator ComSettingsHandle(nint handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComSettingsHandle(handle);
        }
        return null;
    }

    public ValueOverlay GetSettings()
    {
        ValueOverlay settings;
        whm(out settings);
        return settings;
    }
}
