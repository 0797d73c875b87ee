/*
 * Wraps a native Binding object and adds overloads that read items into a fresh array or write
 * them, pairing each written item with a selector value that defaults to -1.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class ItemSet : NativeObject<Binding>
{
    public ItemSet(IntPtr pUnknwn) : base(pUnknwn) { }

    public Item[] GetItems(int nIndex0, int nIndex1)
    {
        // The result array is sized by nIndex1, so that argument sets how many slots come back,
        // whatever nIndex0 is.
        Item[] pPointStucts = new Item[nIndex1];
        GetItems(nIndex0, nIndex1, pPointStucts);
        return pPointStucts;
    }

    public void SetItem(int nIndex, Item rcArrItem)
    {
        SetItem(nIndex, rcArrItem, -1);
    }

    public void SetItem(int nIndex, Item rcArrItem, int dwWhichThing)
    {
        SetItems(nIndex, new[] { rcArrItem }, new[] { dwWhichThing });
    }

    public void SetItems(int nIndex, Item[] pRectangle)
    {
        int[] pWhichThings = new int[pRectangle.Length];
        for (int i = 0; i < pRectangle.Length; i++)
        {
            // Each item gets the same -1 selector that the single-item SetItem overload passes.
            pWhichThings[i] = -1;
        }
        SetItems(nIndex, pRectangle, pWhichThings);
    }
    public static explicit operator ItemSet(IntPtr ptr)
    {
        return ptr == IntPtr.Zero ? null : new ItemSet(ptr);
    }
}
