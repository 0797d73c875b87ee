/*
 * Wraps a native handle in a NativeObject4 subtype; the explicit cast maps a zero handle to null
 * rather than a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("645967A4-1392-4310-A798-8053CE3E93FD")]
internal class NativeObjectRef2 : NativeObject4
{
    public NativeObjectRef2(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator NativeObjectRef2(IntPtr handle)
    {
        return handle == IntPtr.Zero ? null : new NativeObjectRef2(handle);
    }
}
