/*
 * Wraps a native handle: the explicit conversion maps a zero pointer to null instead of a wrapper,
 * and GetInfo returns the Info2 value filled in by whd.
 */
using System;
using System.Runtime.InteropServices;

[Guid("191cfac3-a341-470d-b26e-a864f428319c")]
internal sealed partial class ComHandle : NativeModuleHandle
{
    public ComHandle(nint handle) : base(handle)
    {
    }

    public static explicit operator ComHandle(nint handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new ComHandle(handle);
        }
        return null;
    }

    public Info2 GetInfo()
    {
        Info2 info;
        whd(out info);
        return info;
    }
}
