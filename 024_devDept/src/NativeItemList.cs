/*
 * Wrapper over a native item list. GetItem throws on any failing result. The two enumeration
 * helpers probe indices 0, 1, 2 and so on until the native call returns the end-of-items code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[Guid("7b7166ec-21c7-44ae-b21a-c9ae321ae369")]
internal partial class NativeItemList : NativeModuleHandle
{
    public NativeItemList(nint pointer) : base(pointer)
    {
    }

    public ItemHandle GetItem(int index)
    {
        GetItem(index, out ItemHandle item).ThrowIfFailed();
        return item;
    }

    public ItemHandle[] GetAllItems()
    {
        List<ItemHandle> items = new List<ItemHandle>();
        while (true)
        {
            // Only the end-of-items code stops the loop; every other result adds the returned
            // item.
            if (GetItem(items.Count, out ItemHandle item) == (ComInterface2)NativeResultCode.EndOfItems)
            {
                break;
            }

            items.Add(item);
        }

        return items.ToArray();
    }

    public int CountItems()
    {
        int count = 0;
        while (true)
        {
            // Each probed item is disposed at once, since only the count is needed. With items at
            // 0 and 1 and end-of-items at 2, the count is 2.
            ComInterface2 result = GetItem(count, out ItemHandle item);
            if (item != null)
            {
                item.Dispose();
            }

            if (result == (ComInterface2)NativeResultCode.EndOfItems)
            {
                break;
            }

            count++;
        }

        return count;
    }

    /// <summary>
    /// A zero pointer converts to null instead of wrapping nothing.
    /// </summary>
    public static explicit operator NativeItemList(nint pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new NativeItemList(pointer);
        }

        return null;
    }
}
