/*
 * Thin wrapper over a native pointer; its explicit cast maps a zero pointer to null and any other
 * pointer to a new wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("41e7d1f2-a591-4f7b-a2e5-fa9c843e1c12")]
internal sealed class NativeRecordHandle : ComObjectBase
{
    public NativeRecordHandle(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator NativeRecordHandle(IntPtr handle)
    {
        if (handle == IntPtr.Zero)
            return null;

        return new NativeRecordHandle(handle);
    }
}
