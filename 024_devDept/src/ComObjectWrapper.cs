/*
 * Wraps a native pointer as a ComObjectBase5, and the explicit cast turns a zero pointer into null
 * instead of a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("95B4F95F-D8DA-4CA4-9EE6-3B76D5968A10")]
internal sealed class ComObjectWrapper : ComObjectBase5
{
    public ComObjectWrapper(IntPtr handle) : base(handle) { }

    public static explicit operator ComObjectWrapper(IntPtr handle)
    {
        return handle == IntPtr.Zero ? null : new ComObjectWrapper(handle);
    }
}
