/*
 * Wraps a native pointer in a ComObjectBase subclass; the explicit conversion from IntPtr gives
 * null for a zero pointer instead of an empty wrapper.
 */
using System;
using System.Runtime.InteropServices;


[Guid("9B7E4E00-342C-4106-A19F-4F2704F689F0")]
internal sealed class NativeObjectHandle4 : ComObjectBase
{
    public NativeObjectHandle4(IntPtr pointer)
        : base(pointer)
    {
    }

    public static explicit operator NativeObjectHandle4(IntPtr pointer)
    {
        if (pointer == IntPtr.Zero)
        {
            return null;
        }
        return new NativeObjectHandle4(pointer);
    }
}
