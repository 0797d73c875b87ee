/*
 * Wraps a raw COM pointer. The explicit conversion turns IntPtr.Zero into null instead of a
 * wrapper around a null pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid("465217F2-5568-43CF-B5B9-F61D54531CA1")]
internal sealed class NativeHandleWrapper : ComObjectWrapper
{
    public NativeHandleWrapper(IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator NativeHandleWrapper(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new NativeHandleWrapper(pointer);
        }
        return null;
    }
}
