/*
 * Wraps a native item collection and adds convenience overloads that turn single items and default
 * positions into calls to the three-argument GetItems and AppendItems overloads.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
public sealed partial class ItemCollection : NativeWrapper<IItemCollection>
{
    #region Constructors

    /// <summary>
    /// Instantiates a new <see cref="ItemCollection"/> class.
    /// </summary>
    /// <param name="nativePointer">The pointer to the corresponding native element.</param>
    public ItemCollection(IntPtr nativePointer) : base(nativePointer) { }

    #endregion

    #region Methods

    public Item[] GetItems(int start, int count)
    {
        // The caller side allocates the result array with count slots for the fill call; a
        // negative count throws OverflowException here.
        Item[] items = new Item[count];
        GetItems(start, count, items);
        return items;
    }

    public void AppendItem(int index, Item item)
    {
        InsertItem(index, item, -1);
    }

    public void InsertItem(int index, Item item, int position)
    {
        // A single item is wrapped into one-element arrays so it takes the same batch path as
        // AppendItems.
        AppendItems(index, new Item[] { item }, new int[] { position });
    }

    public void AppendItems(int index, Item[] items)
    {
        int[] positions = new int[items.Length];
        // Every item gets position -1, matching AppendItem; three items give {-1, -1, -1}, and an
        // empty array gives empty positions.
        for (int i = 0; i < items.Length; i++)
        {
            positions[i] = -1;
        }
        AppendItems(index, items, positions);
    }

    #endregion

    #region Casting operators

    public static explicit operator ItemCollection(IntPtr ptr)
    {
        // A zero pointer maps to null rather than to a wrapper around nothing.
        return ptr == IntPtr.Zero ? null : new ItemCollection(ptr);
    }

    #endregion
}
