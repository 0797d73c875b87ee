/*
 * Wraps raw native pointers in typed handle classes, one for each native interface or item list.
 * Each class has an explicit conversion from IntPtr that turns a zero pointer into null instead of
 * a handle. ItemListHandle adds overloads that build arrays and pass them to GetItems(start,
 * count, items) and SetItems(index, items, positions).
 */
using System;
using System.Runtime.InteropServices;

/// <summary>Handle to a native BkInterface object.</summary>
[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class BkHandle : NativeHandle<BkInterface>
{
    public BkHandle(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator BkHandle(IntPtr handle)
    {
        // A zero pointer gives null, so callers of the cast must check for null before using the
        // handle.
        if (handle == IntPtr.Zero)
            return null;

        return new BkHandle(handle);
    }
}

/// <summary>Handle to a native item list.</summary>
[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed partial class ItemListHandle : NativeHandle<ItemList>
{
    public ItemListHandle(IntPtr handle) : base(handle)
    {
    }

    public Item[] GetItems(int start, int count)
    {
        // The array is sized by count before it is filled; a negative count throws
        // OverflowException here.
        Item[] items = new Item[count];
        GetItems(start, count, items);
        return items;
    }

    public void SetItem(int index, Item item)
    {
        // Passes -1 as the position, the same value that SetItems(index, items) gives each entry.
        SetItemAt(index, item, -1);
    }

    public void SetItemAt(int index, Item item, int position)
    {
        // Wraps the single item and position in one-element arrays, so every write goes through
        // the three-argument SetItems.
        SetItems(index, new Item[] { item }, new int[] { position });
    }

    public void SetItems(int index, Item[] items)
    {
        // One position per item; for example, three items give {-1, -1, -1}.
        int[] positions = new int[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            positions[i] = -1;
        }
        SetItems(index, items, positions);
    }

    public static explicit operator ItemListHandle(IntPtr handle)
    {
        if (handle == IntPtr.Zero)
            return null;

        return new ItemListHandle(handle);
    }
}

/// <summary>Handle to a native AxInterface object.</summary>
[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class AxHandle : NativeHandle<AxInterface>
{
    public AxHandle(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator AxHandle(IntPtr handle)
    {
        if (handle == IntPtr.Zero)
            return null;

        return new AxHandle(handle);
    }
}

/// <summary>Handle to a native AnoInterface object.</summary>
[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class AnoHandle : NativeHandle<AnoInterface>
{
    public AnoHandle(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator AnoHandle(IntPtr handle)
    {
        if (handle == IntPtr.Zero)
            return null;

        return new AnoHandle(handle);
    }
}

/// <summary>Handle to a native AkaInterface object.</summary>
[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class AkaHandle : NativeHandle<AkaInterface>
{
    public AkaHandle(IntPtr handle) : base(handle)
    {
    }

    public static explicit operator AkaHandle(IntPtr handle)
    {
        // Same zero-to-null rule as the other handle casts.
        if (handle == IntPtr.Zero)
            return null;

        return new AkaHandle(handle);
    }
}
