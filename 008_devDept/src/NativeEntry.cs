/// <summary>
/// Mirrors a native record in two layouts: NativeEntry holds the text as a managed string, while
/// NativeEntryData holds it as a raw pointer beside the same value fields. ReadFromNative copies
/// every field from the native layout, turning a nonzero text pointer into a string. WriteToNative
/// copies them back, getting a fresh text pointer from StringMarshaller.abtc. ReleaseUnmanaged
/// frees that pointer once native code is done with the data. ComHandle wraps a native interface
/// pointer through SharpDX.CppObject and exposes two calls that pass on results from qht and qhv.
/// </summary>
internal struct NativeEntry
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string Text;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Flags;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public long Offset;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public long Length;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public long Capacity;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public long Stride;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Index;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Count;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public System.Guid Identifier;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Mode;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Extent;

	/// <summary>
	/// Only the text pointer needs freeing, since the other fields are plain values; call this once
	/// native code no longer uses data filled by WriteToNative.
	/// </summary>
	internal void ReleaseUnmanaged(ref NativeEntryData data)
	{
		data.FreeUnmanagedText();
	}

	internal void ReadFromNative(ref NativeEntryData data)
	{
		// A zero pointer becomes null, so null text survives a round trip; any other pointer is
		// read as a null-terminated UTF-16 string.
		Text = (data.TextPointer == System.IntPtr.Zero) ? null : System.Runtime.InteropServices.Marshal.PtrToStringUni(data.TextPointer);
		Flags = data.Flags;
		Offset = data.Offset;
		Length = data.Length;
		Capacity = data.Capacity;
		Stride = data.Stride;
		Index = data.Index;
		Count = data.Count;
		Identifier = data.Identifier;
		Mode = data.Mode;
		Extent = data.Extent;
	}

	internal void WriteToNative(ref NativeEntryData data)
	{
		// Null text is written as a zero pointer, which FreeUnmanagedText then skips, so a null
		// string never reaches the free call.
		data.TextPointer = (Text == null) ? System.IntPtr.Zero : StringMarshaller.abtc(Text);
		data.Flags = Flags;
		data.Offset = Offset;
		data.Length = Length;
		data.Capacity = Capacity;
		data.Stride = Stride;
		data.Index = Index;
		data.Count = Count;
		data.Identifier = Identifier;
		data.Mode = Mode;
		data.Extent = Extent;
	}

	internal struct NativeEntryData
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public System.IntPtr TextPointer;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Flags;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public long Offset;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public long Length;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public long Capacity;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public long Stride;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Index;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Count;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public System.Guid Identifier;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Mode;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Extent;

		/// <summary>
		/// The pointer is released with Marshal.FreeHGlobal and is not set back to zero afterwards.
		/// </summary>
		internal void FreeUnmanagedText()
		{
			if (TextPointer != System.IntPtr.Zero)
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(TextPointer);
			}
		}
	}
}

[System.Runtime.InteropServices.Guid("51F23923-F3E5-4BD1-91CB-606177D8DB4C")]
internal sealed partial class ComHandle : SharpDX.CppObject
{
	/// <summary>
	/// The pointer is handed to CppObject, which keeps it for later native calls.
	/// </summary>
	public ComHandle(System.IntPtr handle) : base(handle)
	{
	}

	public static explicit operator ComHandle(System.IntPtr handle)
	{
		// A zero pointer yields null rather than a wrapper, so the result of this cast must be
		// checked before use.
		return (handle == System.IntPtr.Zero) ? null : new ComHandle(handle);
	}

	/// <summary>
	/// The struct that qht fills through its out parameter is returned as is.
	/// </summary>
	public NativeTextInfo TakeResult()
	{
		NativeTextInfo result;
		qht(out result);
		return result;
	}

	/// <summary>
	/// The result of qhv is returned unchanged.
	/// </summary>
	public ComObjectHandle3 TakeValue()
	{
		return qhv();
	}
}
