/*
 * Wraps a native ReportSection pointer; casting IntPtr.Zero yields null, any other pointer a new
 * handle.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class SlotHandleA : HandleBase<ReportSection>
{
    public SlotHandleA(IntPtr a)
        : base(a)
    {
    }

    public static explicit operator SlotHandleA(IntPtr a)
    {
        return a != IntPtr.Zero ? new SlotHandleA(a) : null;
    }
}
