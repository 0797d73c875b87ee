/*
 * Typed wrapper over a native pointer. The explicit conversion returns null for IntPtr.Zero and
 * otherwise wraps the pointer.
 */
using System;
using System.Runtime.InteropServices;

#nullable enable

[Guid("3b301d64-d678-4289-8897-22f8928b72f3")]
internal sealed class NativeObjectHandle4 : DocumentHandle2
{
    public NativeObjectHandle4(IntPtr native)
        : base(native)
    {
    }

    public static explicit operator NativeObjectHandle4?(IntPtr native)
    {
        return native == IntPtr.Zero ? null : new NativeObjectHandle4(native);
    }
}
