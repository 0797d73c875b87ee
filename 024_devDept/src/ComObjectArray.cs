/*
 * Pairs a managed array of COM wrapper objects with a native buffer that holds one pointer-sized
 * handle per item, 16-byte aligned, so the handles can be passed to native code as one block.
 * SetItem pushes an item's handle into its slot, AttachItem pulls a slot's handle into an item,
 * and disposal frees the buffer.
 */
using System;
using System.Collections;
using System.Diagnostics;

internal class ComObjectArray : ComBase, IEnumerable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected ComObjectBase[] items;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private nint buffer;

	public ComObjectArray(params ComObjectBase[] objects)
	{
		items = objects;
		buffer = IntPtr.Zero;
		// A null argument leaves items null and the buffer zero, so GetCount returns 0.
		if (items != null)
		{
			int count = objects.Length;
			items = new ComObjectBase[count];
			// For example, 3 items with 8-byte handles need 24 bytes.
			int sizeInBytes = count * NativeMemory.SizeOf<nint>();
			buffer = NativeMemory.Allocate(sizeInBytes, 16);
			int index = 0;
			while (index < count)
			{
				SetItem(index, objects[index]);
				index++;
			}
		}
	}

	public ComObjectArray(int count)
	{
		items = new ComObjectBase[count];
		int sizeInBytes = count * NativeMemory.SizeOf<nint>();
		buffer = NativeMemory.Allocate(sizeInBytes, 16);
	}

	public nint GetBuffer()
	{
		return buffer;
	}

	public int GetCount()
	{
		if (items != null)
		{
			return items.Length;
		}
		return 0;
	}

	public ComObjectBase GetItem(int index)
	{
		return items[index];
	}

	internal unsafe void AttachItem(int index, ComObjectBase item)
	{
		items[index] = item;
		item.SetHandle(*(nint*)((nint)(void*)buffer + (nint)index * (nint)sizeof(nint)));
	}

	public unsafe void SetItem(int index, ComObjectBase item)
	{
		items[index] = item;
		*(nint*)((nint)(void*)buffer + (nint)index * (nint)sizeof(nint)) = item.GetHandle();
	}

	protected override void DisposeCore(bool disposing)
	{
		if (disposing)
		{
			items = null;
		}
		NativeMemory.Free(buffer);
		buffer = IntPtr.Zero;
	}

	public IEnumerator GetEnumerator()
	{
		return items.GetEnumerator();
	}
}
