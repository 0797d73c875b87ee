[System.Runtime.InteropServices.Guid("2411e7e1-12ac-4ccf-bd14-9798e8534dc0")]
internal partial class NativeCollection2 : NativeObject {
	public NativeCollection2(System.IntPtr nativePointer) : base(nativePointer) {
	}
	/// <summary>
	/// Asks for index 0, 1, 2 and so on, using the list's current size as the next index, and stops
	/// at the first index whose call returns the Error12 code or gives a null item. Three items
	/// therefore take four calls.
	/// </summary>
	public NativeItem[] GetAll() {
		System.Collections.Generic.List<NativeItem> items = new System.Collections.Generic.List<NativeItem>();
		while (true) {
			NativeItem item;
			ResourceOwner result = GetItemAt(items.Count, out item);
			if (result == (ResourceOwner)ErrorDescriptors.Error12 || item == null) {
				break;
			}
			items.Add(item);
		}
		return items.ToArray();
	}
	public bool Contains(System.Type type) {
		long position;
		return Contains(type, out position);
	}
	public bool Contains<T>() where T : ComObject {
		long position;
		return Contains(typeof(T), out position);
	}
	public bool Contains<T>(out long position) where T : ComObject {
		return Contains(typeof(T), out position);
	}
	/// <summary>
	/// The type is looked up by the GUID that StringMarshaller derives from it. The result is true
	/// only when FindType's code reports success, and position holds whatever FindType wrote.
	/// </summary>
	public bool Contains(System.Type type, out long position) {
		return FindType(StringMarshaller.GetTypeGuid(type), out position).Succeeded();
	}
	public NativeItem GetItemAt(int index) {
		NativeItem item;
		GetItemAt(index, out item).CheckError();
		return item;
	}
	/// <summary>
	/// Walks the indices the same way as GetAll, but disposes each item instead of keeping it.
	/// Returns how many items it disposed.
	/// </summary>
	public int ReleaseAll() {
		int count = 0;
		while (true) {
			NativeItem item;
			ResourceOwner result = GetItemAt(count, out item);
			if (result == (ResourceOwner)ErrorDescriptors.Error12 || item == null) {
				break;
			}
			item.Dispose();
			count++;
		}
		return count;
	}
	/// <summary>
	/// A zero pointer maps to null rather than to a wrapper.
	/// </summary>
	public static explicit operator NativeCollection2(System.IntPtr nativePointer) {
		if (!(nativePointer == System.IntPtr.Zero)) {
			return new NativeCollection2(nativePointer);
		}
		return null;
	}
	public RootObject GetRoot() {
		RootObject root;
		GetRootCore(out root);
		return root;
	}
}
