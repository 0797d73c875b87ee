/*
 * COM object wrapper over a native pointer. The explicit cast returns null for a zero pointer
 * instead of wrapping it.
 */
using System;
using System.Runtime.InteropServices;
[Guid("4C8798B7-1D88-4A0F-B59B-B93F600DE8C8")]
internal sealed class NativeSessionHandle : SharpDX.ComObject
{
    public NativeSessionHandle(System.IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator NativeSessionHandle(System.IntPtr pointer)
    {
        return pointer == System.IntPtr.Zero ? null : new NativeSessionHandle(pointer);
    }
}
