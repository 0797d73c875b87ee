/*
 * Wraps a native item list. The parameterless constructor gets a new object from
 * DxgiNative.CreateFactory, keyed by this class's GUID, and passes the pointer to pez; the other
 * constructor wraps an existing pointer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[Guid("770aae78-f26f-4dba-a829-253c83d1b387")]
internal partial class DisposableScope : NativeItemList
{
	public DisposableScope() : base(IntPtr.Zero)
	{
		IntPtr pointer;
		DxgiNative.CreateFactory(NativeMemory.GetGuid(GetType()), out pointer);
		pez(pointer);
	}

	public DisposableScope(IntPtr nativePointer) : base(nativePointer)
	{
	}

	public NativeResultHandle2 GetItem2(int index)
	{
		NativeResultHandle2 item;
		GetItem2(index, out item).aitp();
		return item;
	}

	public NativeResultHandle2[] GetAllItems2()
	{
		List<NativeResultHandle2> items = new List<NativeResultHandle2>();
		while (true)
		{
			NativeResultHandle2 item;
			// Indices are probed from zero, using the count so far as the next index, until
			// GetItem2 reports MapResult.EndOfData.
			if (GetItem2(items.Count, out item) == MapResult.EndOfData)
			{
				break;
			}
			items.Add(item);
		}
		return items.ToArray();
	}

	public int CountItems2()
	{
		int count = 0;
		while (true)
		{
			NativeResultHandle2 item;
			ComInterface2 result = GetItem2(count, out item);
			// Only the count is wanted, so each fetched item is disposed at once, including one
			// returned together with EndOfData.
			if (item != null)
			{
				item.Dispose();
			}
			if (result == MapResult.EndOfData)
			{
				break;
			}
			count++;
		}
		return count;
	}

	public static explicit operator DisposableScope(IntPtr nativePointer)
	{
		if (nativePointer != IntPtr.Zero)
		{
			return new DisposableScope(nativePointer);
		}
		return null;
	}

	public NativeBool GetDescriptor()
	{
		return GetDescriptorNative();
	}
}
