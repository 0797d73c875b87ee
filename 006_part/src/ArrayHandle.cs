/*
 * Typed handle over a native ChannelState pointer whose convenience overloads all funnel into the
 * three-argument ReadItems and SetItems, either allocating the result array or supplying -1 for
 * each omitted per-item value.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed partial class ArrayHandle : HandleBase<ChannelState>
{
    public ArrayHandle(IntPtr a)
        : base(a)
    {
    }

    public ArraySlot[] ReadItems(int a, int b)
    {
        // The array has exactly b slots, so a negative b throws before any read happens.
        var c = new ArraySlot[b];
        ReadItems(a, b, c);
        return c;
    }

    public void SetItem(int a, ArraySlot b)
    {
        SetItem(a, b, -1);
    }

    public void SetItem(int a, ArraySlot b, int c)
    {
        SetItems(a, new[] {b}, new[] {c});
    }

    public void SetItems(int a, ArraySlot[] b)
    {
        var c = new int[b.Length];
        for (var d = 0; d < b.Length; d++)
        {
            c[d] = -1;
        }
        SetItems(a, b, c);
    }

    public static explicit operator ArrayHandle(IntPtr a)
    {
        // A zero pointer casts to null rather than to a handle, so callers must null-check the
        // cast result.
        return a != IntPtr.Zero ? new ArrayHandle(a) : null;
    }
}
