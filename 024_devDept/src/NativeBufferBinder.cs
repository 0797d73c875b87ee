/*
 * Wraps a native object and turns managed arguments into calls to the lower-level GetItems,
 * GetAll, SetItemsCore, SetAll, GetLayout, SetLayout, GetState and SetViewAndStride. Item setters
 * turn each NativeObjectRef into its handle, writing zero for null, and pass a pointer to a stack
 * buffer so the native side receives a contiguous handle array. Range setters fill a counts array
 * with -1 when none is given. The slot, offset, buffer, stride and view accessors read the whole
 * layout or state, then write it back with one part changed. Where a wrapper returned by that read
 * is not handed to the caller, they dispose it.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed partial class NativeBufferBinder : NativeObject
{
    public NativeBufferBinder(nint nativePointer) : base(nativePointer)
    {
    }

    /// <summary>
    /// Passes a count of zero and an empty array, so only the handle comes back.
    /// </summary>
    public void GetItems(out NativeValueHandle handle)
    {
        GetItems(0, new NativeObjectRef[0], out handle);
    }

    /// <summary>
    /// Allocates count slots for the native call to fill. The returned handle is disposed because
    /// this overload does not hand it to the caller.
    /// </summary>
    public NativeObjectRef[] GetItems(int count)
    {
        NativeObjectRef[] array = new NativeObjectRef[count];
        GetItems(count, array, out NativeValueHandle handle);
        if (handle != null)
        {
            handle.Dispose();
        }

        return array;
    }

    /// <summary>
    /// Unlike the overload above, the handle is returned undisposed to the caller.
    /// </summary>
    public NativeObjectRef[] GetItems(int count, out NativeValueHandle handle)
    {
        NativeObjectRef[] array = new NativeObjectRef[count];
        GetItems(count, array, out handle);
        return array;
    }

    public ComObjectWrapper4 GetLayout(out Block2 slot, out int offset)
    {
        GetLayout(out ComObjectWrapper4 buffer, out slot, out offset);
        return buffer;
    }

    public ComObjectHandle4 GetState(out int stride)
    {
        GetState(out ComObjectHandle4 view, out stride);
        return view;
    }

    /// <summary>
    /// Fetches count views beginning at start. The item part of the call is given zero items, and
    /// the handle it returns is disposed.
    /// </summary>
    public ComWrapper2[] GetRange(int start, int count)
    {
        ComWrapper2[] array = new ComWrapper2[count];
        GetAll(0, new NativeObjectRef[0], out NativeValueHandle handle, start, count, array);
        if (handle != null)
        {
            handle.Dispose();
        }
        return array;
    }

    /// <summary>
    /// Sends zero items with a null pointer and no handle.
    /// </summary>
    public void Reset()
    {
        SetItemsCore(0, nint.Zero, null);
    }

    public void SetItems(NativeObjectRef[] items)
    {
        SetItems(null, items);
    }

    public void SetItems(NativeObjectRef item)
    {
        SetItems(null, item);
    }

    public void SetItems(NativeValueHandle handle, NativeObjectRef[] items)
    {
        // A null array is sent as zero items.
        SetItemsCore((items != null) ? items.Length : 0, items, handle);
    }

    public void SetItems(NativeValueHandle handle, int count, NativeObjectRef[] items)
    {
        SetItemsCore(count, items, handle);
    }

    /// <summary>
    /// The single handle lives in a local, so its address serves as a one-element array that is
    /// valid only for the duration of the call.
    /// </summary>
    public unsafe void SetItems(NativeValueHandle handle, NativeObjectRef item)
    {
        nint value = ((item != null) ? item.GetHandle() : nint.Zero);
        SetItemsCore(1, new nint(&value), handle);
    }

    public void SetItems(NativeValueHandle handle, TypedList<NativeObjectRef> items)
    {
        // Uses the list's own data pointer instead of copying handles. A null list becomes zero
        // items with a null pointer.
        SetItemsCore((items != null) ? items.GetCount() : 0, (items == null) ? nint.Zero : items.GetDataPointer(), handle);
    }

    public void SetItems(TypedList<NativeObjectRef> items)
    {
        SetItemsCore((items != null) ? items.GetCount() : 0, (items == null) ? nint.Zero : items.GetDataPointer(), null);
    }

    /// <summary>
    /// Wraps the single item in a one-element array and routes it through the range overloads.
    /// </summary>
    public void SetItems(NativeObjectRef item, int start, ComWrapper2[] views)
    {
        SetItems(start, views, new NativeObjectRef[] { item });
    }

    public void SetItems(int start, ComWrapper2[] views, NativeObjectRef[] items)
    {
        SetItems(null, start, views, items);
    }

    public void SetItems(NativeValueHandle handle, NativeObjectRef item, int start, ComWrapper2[] views)
    {
        SetItems(handle, start, views, new NativeObjectRef[] { item });
    }

    /// <summary>
    /// Without explicit counts, each view gets -1. For example, three views produce counts {-1, -1,
    /// -1}.
    /// </summary>
    public void SetItems(NativeValueHandle handle, int start, ComWrapper2[] views, NativeObjectRef[] items)
    {
        int[] counts = new int[views.Length];
        for (int i = 0; i < views.Length; i++)
        {
            counts[i] = -1;
        }
        SetItems(handle, start, views, counts, items);
    }

    public void SetItems(NativeObjectRef item, int start, ComWrapper2[] views, int[] counts)
    {
        SetItems(start, views, counts, new NativeObjectRef[] { item });
    }

    public void SetItems(int start, ComWrapper2[] views, int[] counts, NativeObjectRef[] items)
    {
        SetItems(null, start, views, counts, items);
    }

    public void SetItems(NativeValueHandle handle, NativeObjectRef item, int start, ComWrapper2[] views, int[] counts)
    {
        SetItems(handle, start, views, counts, new NativeObjectRef[] { item });
    }

    /// <summary>
    /// Reads items.Length and views.Length, so both arrays must be non-null here.
    /// </summary>
    public void SetItems(NativeValueHandle handle, int start, ComWrapper2[] views, int[] counts, NativeObjectRef[] items)
    {
        SetAll(items.Length, items, handle, start, views.Length, views, counts);
    }

    /// <summary>
    /// Copies the first count entries of items as handles into a stack buffer, so count must not
    /// exceed items.Length. When count is zero the pointer stays null.
    /// </summary>
    private unsafe void SetItemsCore(int count, NativeObjectRef[] items, NativeValueHandle handle)
    {
        nint* ptr = null;
        if (count > 0)
        {
            // Stack memory is released when this method returns, which is why the native call is
            // made inside this method.
            nint* buffer = stackalloc nint[count];
            ptr = buffer;
            for (int i = 0; i < count; i++)
            {
                ptr[i] = (items[i] != null) ? items[i].GetHandle() : nint.Zero;
            }
        }

        SetItemsCore(count, (nint)ptr, handle);
    }

    /// <summary>
    /// Sends one handle, or zero for null, through SetNative. SetNative passes start 0, count -1
    /// and null range pointers to SetAll.
    /// </summary>
    public unsafe void SetItemsCore(NativeValueHandle handle, NativeObjectRef item)
    {
        nint value = nint.Zero;
        if (item != null)
        {
            value = item.GetHandle();
        }
        SetNative(1, new nint(&value), handle);
    }

    public void SetItemsCore(NativeObjectRef item)
    {
        SetItemsCore(null, item);
    }

    /// <summary>
    /// A null array becomes a zero count and a null pointer. Otherwise it builds a stack buffer of
    /// handles, with zero for null entries.
    /// </summary>
    public unsafe void SetItemsCore(NativeValueHandle handle, NativeObjectRef[] items)
    {
        nint* ptr = null;
        int num = 0;
        if (items != null)
        {
            num = items.Length;
            nint* buffer = stackalloc nint[items.Length];
            ptr = buffer;
            for (int i = 0; i < items.Length; i++)
            {
                ptr[i] = ((items[i] == null) ? nint.Zero : items[i].GetHandle());
            }
        }
        SetNative(num, new nint(ptr), handle);
    }

    /// <summary>
    /// Uses an initial count of -1 when none is given.
    /// </summary>
    public void AppendItem(int slot, ComWrapper2 item)
    {
        AppendItem(slot, item, -1);
    }

    public void AppendItem(int slot, ComWrapper2 item, int initialCount)
    {
        AppendItems(slot, new ComWrapper2[1]
        {
            item
        }, new int[1]
        {
            initialCount
        });
    }

    /// <summary>
    /// Each appended item gets a count of -1, matching the single-item overload.
    /// </summary>
    public void AppendItems(int slot, ComWrapper2[] items)
    {
        int[] array = new int[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            array[i] = -1;
        }
        AppendItems(slot, items, array);
    }

    /// <summary>
    /// Item-only form of SetAll, with start 0, count -1 and null view and count pointers.
    /// </summary>
    internal void SetNative(int count, nint items, NativeValueHandle handle)
    {
        SetAll(count, items, handle, 0, -1, nint.Zero, nint.Zero);
    }

    /// <summary>
    /// Range-only form of SetAll, with an item count of -1, a null item pointer and no handle.
    /// </summary>
    internal void SetNativeRange(int start, int count, nint views, nint counts)
    {
        SetAll(-1, nint.Zero, null, start, count, views, counts);
    }

    /// <summary>
    /// Converts the unsigned offset to int before calling the int overload.
    /// </summary>
    public void SetLayout(ComObjectWrapper4 buffer, Block2? slot, uint offset)
    {
        SetLayout(buffer, slot, (int)offset);
    }

    /// <summary>
    /// Reads the full layout only for the slot, and disposes the buffer wrapper that the read
    /// creates.
    /// </summary>
    public Block2 GetSlot()
    {
        GetLayout(out ComObjectWrapper4 buffer, out Block2 slot, out int _);
        if (buffer != null)
        {
            buffer.Dispose();
        }

        return slot;
    }

    /// <summary>
    /// Passes the existing buffer and offset back unchanged with the new slot. The buffer wrapper
    /// is disposed only after SetLayout has used it.
    /// </summary>
    public void SetSlot(Block2 slot)
    {
        GetLayout(out ComObjectWrapper4 buffer, out Block2 current, out int offset);
        SetLayout(buffer, slot, offset);
        if (buffer != null)
        {
            buffer.Dispose();
        }
    }

    public int GetOffset()
    {
        GetLayout(out ComObjectWrapper4 buffer, out Block2 _, out int offset);
        if (buffer != null)
        {
            buffer.Dispose();
        }

        return offset;
    }

    public void SetOffset(int offset)
    {
        GetLayout(out ComObjectWrapper4 buffer, out Block2 slot, out int _);
        SetLayout(buffer, slot, offset);
        if (buffer != null)
        {
            buffer.Dispose();
        }
    }

    /// <summary>
    /// The buffer is not disposed here and passes to the caller.
    /// </summary>
    public ComObjectWrapper4 GetBuffer()
    {
        GetLayout(out ComObjectWrapper4 buffer, out Block2 _, out int _);
        return buffer;
    }

    /// <summary>
    /// Disposes the wrapper for the current buffer before installing the new one. The new buffer is
    /// left to the caller.
    /// </summary>
    public void SetBuffer(ComObjectWrapper4 buffer)
    {
        GetLayout(out ComObjectWrapper4 current, out Block2 slot, out int offset);
        if (current != null)
        {
            current.Dispose();
        }
        SetLayout(buffer, slot, offset);
    }

    public int GetStride()
    {
        GetState(out ComObjectHandle4 view, out int stride);
        if (view != null)
        {
            view.Dispose();
        }

        return stride;
    }

    /// <summary>
    /// Keeps the current view and replaces only the stride, disposing the view wrapper after the
    /// write.
    /// </summary>
    public void SetStride(int stride)
    {
        GetState(out ComObjectHandle4 view, out int current);
        SetViewAndStride(view, stride);
        if (view != null)
        {
            view.Dispose();
        }
    }

    /// <summary>
    /// The view is not disposed here and passes to the caller.
    /// </summary>
    public ComObjectHandle4 GetView()
    {
        GetState(out var view, out int _);
        return view;
    }

    /// <summary>
    /// Disposes the current view wrapper, then writes the new view with the existing stride.
    /// </summary>
    public void SetView(ComObjectHandle4 view)
    {
        GetState(out var current, out int stride);
        if (current != null)
        {
            current.Dispose();
        }

        SetViewAndStride(view, stride);
    }

    /// <summary>
    /// A zero pointer maps to null instead of a wrapper.
    /// </summary>
    public static explicit operator NativeBufferBinder(nint pointer)
    {
        if (!(pointer == nint.Zero))
        {
            return new NativeBufferBinder(pointer);
        }

        return null;
    }
}
