/*
 * Convenience overloads for ItemCollection that all funnel into the three-argument GetItems and
 * SetItems, sizing the result array from count and supplying -1 as the option wherever none is
 * given.
 */
using System;
using System.Runtime.InteropServices;

[Guid("C0BFA96C-E089-44FB-8EAF-26F8796190DA")]
public sealed partial class ItemCollection : NativeWrapper<CollectionTypeInfo>
{
    // Constructors.
    public ItemCollection(IntPtr handle)
        : base(handle)
    {
    }

    public ItemRecord[] GetItems(int index, int count)
    {
        var items = new ItemRecord[count];
        GetItems(index, count, items);
        return items;
    }

    public void SetItem(int index, ItemRecord item)
    {
        SetItem(index, item, -1);
    }

    public void SetItem(int index, ItemRecord item, int option)
    {
        SetItems(index, new[] { item }, new[] { option });
    }

    public void SetItems(int index, ItemRecord[] items)
    {
        // One -1 option per item keeps the options array aligned with items by index.
        int[] options = new int[items.Length];
        for (int i = 0; i < items.Length; i++)
            options[i] = -1;
        SetItems(index, items, options);
    }

    // Conversions.

    public static explicit operator ItemCollection(IntPtr handle)
    {
        // A zero handle yields null instead of a wrapper.
        if (handle == IntPtr.Zero) return null;
        return new ItemCollection(handle);
    }
}
