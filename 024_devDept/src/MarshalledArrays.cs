/*
 * Moves three managed arrays to and from a native layout of count-and-pointer pairs. WriteToNative
 * allocates unmanaged memory for each non-empty array and copies the elements out. ReadFromNative
 * builds new arrays from the counts and copies the elements in. Release passes the layout to its
 * qdw routine.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal sealed partial class MarshalledArrays
{
	internal partial struct NativeLayout
	{
		/// <summary>
		/// Each array is described by its element count followed by a pointer to its first element.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int ixCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public nint ixHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int bqmCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public nint bqmHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int chgCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public nint chgHandle;
	}

	private SourceItem[] _ixItems;

	private LogSeverity[] _bqmItems;

	private ChangeItem[] _chgItems;

	internal int ixLength;

	internal nint ixPointer;

	internal int bqmLength;

	internal nint bqmPointer;

	internal int chgLength;

	internal nint chgPointer;

	public MarshalledArrays()
	{
	}

	public SourceItem[] GetIxItems()
	{
		return _ixItems;
	}

	public void SetIxItems(SourceItem[] items)
	{
		_ixItems = items;
	}

	public LogSeverity[] GetBqmItems()
	{
		return _bqmItems;
	}

	public void SetBqmItems(LogSeverity[] items)
	{
		_bqmItems = items;
	}

	public ChangeItem[] GetChgItems()
	{
		return _chgItems;
	}

	public void SetChgItems(ChangeItem[] items)
	{
		_chgItems = items;
	}

	internal void Release(ref NativeLayout layout)
	{
		layout.qdw();
	}

	internal void ReadFromNative(ref NativeLayout layout)
	{
		// A zero count gives an empty array rather than null, and the copy is skipped, so the
		// pointer is not read.
		SetIxItems(new SourceItem[layout.ixCount]);
		if (layout.ixCount > 0)
			NativeMemory.Copy<SourceItem>(layout.ixHandle, GetIxItems(), 0, layout.ixCount);

		SetBqmItems(new LogSeverity[layout.bqmCount]);
		if (layout.bqmCount > 0)
			NativeMemory.Copy<LogSeverity>(layout.bqmHandle, GetBqmItems(), 0, layout.bqmCount);

		SetChgItems(new ChangeItem[layout.chgCount]);
		if (layout.chgCount > 0)
			NativeMemory.Copy<ChangeItem>(layout.chgHandle, GetChgItems(), 0, layout.chgCount);
	}

	internal void WriteToNative(ref NativeLayout layout)
	{
		// A null or empty array writes count 0 and leaves the matching handle unchanged, so the
		// handle must not be read in that case.
		layout.ixCount = GetIxItems() == null ? 0 : GetIxItems().Length;
		if (layout.ixCount > 0)
		{
			// The block is sized at 4 bytes per element, so 3 items get 12 bytes. It comes from
			// AllocHGlobal and is not freed in this method.
			layout.ixHandle = Marshal.AllocHGlobal(4 * layout.ixCount);
			NativeMemory.Write<SourceItem>(layout.ixHandle, GetIxItems(), 0, layout.ixCount);
		}

		layout.bqmCount = GetBqmItems() == null ? 0 : GetBqmItems().Length;
		if (layout.bqmCount > 0)
		{
			layout.bqmHandle = Marshal.AllocHGlobal(4 * layout.bqmCount);
			NativeMemory.Write<LogSeverity>(layout.bqmHandle, GetBqmItems(), 0, layout.bqmCount);
		}

		layout.chgCount = GetChgItems() == null ? 0 : GetChgItems().Length;
		if (layout.chgCount > 0)
		{
			layout.chgHandle = Marshal.AllocHGlobal(4 * layout.chgCount);
			NativeMemory.Write<ChangeItem>(layout.chgHandle, GetChgItems(), 0, layout.chgCount);
		}
	}
}
