/*
 * Wraps a native result pointer. GetHandle reads an inner pointer and wraps it in a new
 * NativeHandleBase3 on every call, with no zero check, while the explicit cast maps zero to null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("839d1216-bb2e-412b-b7f4-a9dbebe08ed1")]
internal partial class NativeResultHandle3 : NativeObject2
{
    public NativeResultHandle3(IntPtr handle) : base(handle)
    {
    }

    public NativeHandleBase3 GetHandle()
    {
        ReadHandle(out IntPtr handle);
        return new NativeHandleBase3(handle);
    }

    public static explicit operator NativeResultHandle3(IntPtr handle)
    {
        if (handle == IntPtr.Zero)
            return null;

        return new NativeResultHandle3(handle);
    }
}
