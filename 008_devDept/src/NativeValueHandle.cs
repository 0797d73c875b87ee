/*
 * COM wrapper exposing a mode, an int flags value and a ComEventWrapper as get/set pairs over the
 * Core read and write methods. The Session constructor attaches a new instance to that session,
 * and the explicit cast maps a zero pointer to null.
 */
using System;
using System.Runtime.InteropServices;
[Guid("79cf2233-7536-4948-9d36-1e4692dc5760")]
internal sealed partial class NativeValueHandle : SharpDX.ComObject
{
    public NativeValueHandle(Session session)
    {
        this.AttachTo(session);
    }

    public NativeValueHandle(System.IntPtr pointer) : base(pointer)
    {
    }

    public ValueMode GetMode()
    {
        // Casting an int to an enum does not validate it, so a native value outside the defined
        // ValueMode members still comes back as a ValueMode.
        return (ValueMode)ReadModeCore();
    }

    public void SetMode(ValueMode mode)
    {
        WriteModeCore((int)mode);
    }

    public static explicit operator NativeValueHandle(System.IntPtr pointer)
    {
        return pointer == System.IntPtr.Zero ? null : new NativeValueHandle(pointer);
    }

    public int GetFlags()
    {
        return ReadFlagsCore();
    }

    public void SetFlags(int flags)
    {
        WriteFlagsCore(flags);
    }

    public ComEventWrapper GetEventWrapper()
    {
        ComEventWrapper wrapper;
        ReadEventWrapperCore(out wrapper);
        return wrapper;
    }

    public void SetEventWrapper(ComEventWrapper wrapper)
    {
        WriteEventWrapperCore(wrapper);
    }
}
