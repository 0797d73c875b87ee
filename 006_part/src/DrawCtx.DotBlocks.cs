/*
 * Wraps a native TextRun pointer; casting IntPtr.Zero yields null, while any other pointer becomes
 * a new handle.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class ValueHandle : HandleBase<TextRun>
{
    public ValueHandle(IntPtr a)
        : base(a)
    {
    }

    public static explicit operator ValueHandle(IntPtr a)
    {
        return a != IntPtr.Zero ? new ValueHandle(a) : null;
    }
}
