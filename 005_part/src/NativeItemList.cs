/*
 * Gives a native item list convenience overloads that lead into the three-argument FetchItems and
 * AddItems forms. Fetching allocates the result array first, and the add forms build matching item
 * and index arrays, filling any index the caller leaves out with -1.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed partial class NativeItemList : NativeWrapper<ItemData>
{
    public NativeItemList(IntPtr a) : base(a)
    {

    }
    public NativeItem[] FetchItems(int a, int b)
    {
        // A negative count throws here, before the native list is touched.
        var c = new NativeItem[b];
        FetchItems(a, b, c);
        return c;
    }
    public void AddItem(int a, NativeItem b)
    {
        AddItemAt(a, b, -1);
    }
    public void AddItemAt(int a, NativeItem b, int c)
    {
        AddItems(a, new NativeItem[] { b }, new int[] { c });
    }
    public void AddItems(int a, NativeItem[] b)
    {
        // A null b throws at b.Length, and an empty b passes two empty arrays on.
        int[] c = new int[b.Length];
        for (var i = 0; i < b.Length; i++)
            c[i] = -1;
        AddItems(a, b, c);
    }
    public static explicit operator NativeItemList(IntPtr a)
    {
        return (a == IntPtr.Zero) ? null : new NativeItemList(a);
    }
}
