/*
 * Subclass of ComObjectBase2 over the same handle, with its own explicit IntPtr conversion that
 * returns null for IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;

[Guid("80A07424-AB52-42EB-833C-0C42FD282D98")]
internal class ComObjectHandle : ComObjectBase2
{
    public ComObjectHandle(IntPtr handle) : base(handle) {
    }

    public static explicit operator ComObjectHandle(IntPtr handle) {
        return handle == IntPtr.Zero ? null : new ComObjectHandle(handle);
    }
}
