/*
 * Wraps a native pointer; GetHandle returns the value that GetHandleCore writes to its out
 * parameter.
 */
using System;

[System.Runtime.InteropServices.Guid("3C9C5B51-995D-48d1-9B8D-FA5CAEDED65C")]
internal sealed partial class NativeHandle6 : NativeObject2
{
    public NativeHandle6(nint pointer) : base(pointer)
    {
    }

    public static explicit operator NativeHandle6(nint pointer)
    {
        // A zero pointer casts to null rather than to an empty wrapper.
        if (!(pointer == System.IntPtr.Zero))
        {
            return new NativeHandle6(pointer);
        }

        return null;
    }

    public nint GetHandle()
    {
        nint handle;
        GetHandleCore(out handle);
        return handle;
    }
}
