/*
 * COM wrapper identified by its Guid. The explicit IntPtr conversion returns null for a zero
 * pointer and otherwise wraps the pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid("38325b96-effb-4022-ba02-2e795b70275c")]
internal sealed class NativeComObject3 : DocumentHandle2
{
    // constructor required for marshalling
    public NativeComObject3(IntPtr pNativeObject)
        : base(pNativeObject) {}

    public static explicit operator NativeComObject3(IntPtr ptr)
    {
        return ptr == IntPtr.Zero ? null : new NativeComObject3(ptr);
    }
}
