/*
 * Wraps a native object that returns NativeCollection2 items by index. GetAllItems and GetCount
 * probe indices from zero upward and stop when the indexed getter returns the code held by
 * ErrorDescriptors.Error12. The size is found by walking the items, not asked for.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[Guid("7b7166ec-21c7-44ae-b21a-c9ae321ae369")]
partial class ComItemList : NativeObject
{
	public ComItemList(IntPtr comObject)
		: base(comObject)
	{
	}

	public NativeCollection2 GetItem(int index)
	{
		NativeCollection2 result;

		GetItem(index, out result).adpg();

		return result;
	}

	public NativeCollection2[] GetAllItems()
	{
		var result = new List<NativeCollection2>();
		while (true)
		{
			NativeCollection2 item;
			var hresult = GetItem(result.Count, out item);
			if (hresult == (ResourceOwner)ErrorDescriptors.Error12)
				break;

			result.Add(item);
		}

		return result.ToArray();
	}

	public int GetCount()
	{
		var count = 0;

		while (true)
		{
			NativeCollection2 item;
			// Each probed item is disposed at once, because only the count is kept. For n items
			// this makes n + 1 native calls.
			var hresult = GetItem(count, out item);
			item?.Dispose();

			if (hresult == (ResourceOwner)ErrorDescriptors.Error12)
				break;

			count++;
		}

		return count;
	}

	/// <summary>
	/// A zero pointer converts to null instead of to an empty wrapper.
	/// </summary>
	public static explicit operator ComItemList(IntPtr value)
	{
		if (value != IntPtr.Zero)
			return new ComItemList(value);

		return null;
	}
}
