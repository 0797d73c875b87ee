/*
 * Builds an ItemSetHandle from an IntPtr on top of ComObjectBase<ZiElement> and adds convenience
 * overloads. The single-item and whole-array writes all end in the three-argument SetItems, which
 * takes one index per symbol. A zero pointer casts to null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed partial class ItemSetHandle : ComObjectBase<ZiElement>
{
    public ItemSetHandle(IntPtr ptr) : base(ptr)
    {
    }

    public CmElement[] FetchItems(int index, int count)
    {
        // The array is sized by the caller's count, filled in place by the three-argument
        // FetchItems, and then returned.
        CmElement[] array = new CmElement[count];
        FetchItems(index, count, array);
        return array;
    }

    public void SetItem(int visualizationStyleIndex, CmElement symbol)
    {
        // Passes -1 as the index, the same value that SetItems(int, CmElement[]) gives every
        // symbol.
        SetItem(visualizationStyleIndex, symbol, -1);
    }

    public void SetItem(int visualizationStyleIndex, CmElement symbol, int index)
    {
        SetItems(visualizationStyleIndex, new CmElement[]
        {
            symbol
        }, new int[]
        {
            index
        });
    }

    public void SetItems(int visualizationStyleIndex, CmElement[] symbols)
    {
        // Builds an index array parallel to symbols, with -1 in each slot; for example, three
        // symbols give {-1, -1, -1}.
        int[] array = new int[symbols.Length];
        for (int i = 0; i < symbols.Length; i++)
        {
            array[i] = -1;
        }
        SetItems(visualizationStyleIndex, symbols, array);
    }

    public static explicit operator ItemSetHandle(IntPtr ptr)
    {
        if (!(ptr == IntPtr.Zero))
        {
            return new ItemSetHandle(ptr);
        }

        return null;
    }
}
