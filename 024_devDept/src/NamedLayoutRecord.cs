/*
 * Converts a layout record between its managed form and the sequential native form, copying each
 * scalar field one to one and turning the two strings into ANSI buffers and back. CopyToNative
 * allocates unmanaged memory for the name and label, and FreeNative releases it. A native record
 * filled by CopyToNative must therefore get FreeNative once the native side is done with it. On a
 * record that will be freed, CopyFromNative must run before FreeNative, because it reads the
 * strings through the same pointers.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct NamedLayoutRecord
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Name;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Label;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RecordCategory Category;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RecordFlags Flags;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Left;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Top;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RecordPosition Position;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RecordAnchor Anchor;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Level;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Rank;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Sequence;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Version;

	/// <summary>
	/// Frees both string buffers but leaves the pointers in the record unchanged, so each
	/// allocation must be freed exactly once.
	/// </summary>
	internal void FreeNative(ref NativeRecord record)
	{
		Marshal.FreeHGlobal(record.NamePtr);
		Marshal.FreeHGlobal(record.LabelPtr);
	}

	/// <summary>
	/// The strings are read up to their first zero byte, and a zero pointer gives a null string.
	/// </summary>
	internal void CopyFromNative(ref NativeRecord record)
	{
		Name = Marshal.PtrToStringAnsi(record.NamePtr);
		Label = Marshal.PtrToStringAnsi(record.LabelPtr);
		Category = record.Category;
		Flags = record.Flags;
		Left = record.Left;
		Top = record.Top;
		Position = record.Position;
		Anchor = record.Anchor;
		Level = record.Level;
		Rank = record.Rank;
		Sequence = record.Sequence;
		Version = record.Version;
	}

	/// <summary>
	/// Each call allocates two new buffers and overwrites the record's pointers without freeing the
	/// old ones, so any earlier buffers must be released first.
	/// </summary>
	internal void CopyToNative(ref NativeRecord record)
	{
		record.NamePtr = Marshal.StringToHGlobalAnsi(Name);
		record.LabelPtr = Marshal.StringToHGlobalAnsi(Label);
		record.Category = Category;
		record.Flags = Flags;
		record.Left = Left;
		record.Top = Top;
		record.Position = Position;
		record.Anchor = Anchor;
		record.Level = Level;
		record.Rank = Rank;
		record.Sequence = Sequence;
		record.Version = Version;
	}

	/// <summary>
	/// Field order and types here set the native layout and must match the native side. The
	/// character set has no effect, since the strings are passed as pointers converted by hand.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct NativeRecord
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public nint NamePtr;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public nint LabelPtr;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public RecordCategory Category;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public RecordFlags Flags;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Left;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Top;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public RecordPosition Position;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public RecordAnchor Anchor;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Level;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Rank;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Sequence;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Version;
	}
}
