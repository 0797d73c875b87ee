/*
 * Lays several typed views over one block of memory. Header sits at byte 0 and Kind at byte 4.
 * Every field from Pair to Extent starts at byte 8, so they are all views of the same payload and
 * writing through one changes what the others read. Nothing in the struct records which payload
 * view was last written.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// With LayoutKind.Explicit, each FieldOffset sets a field's exact byte position, and fields that
/// share an offset share storage.
/// </summary>
[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
internal struct DataUnion
{
	[FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue3 Header;

	[FieldOffset(4)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ResourceKind Kind;

	/// <summary>
	/// Pair.Lo, Value.Value, Vector3.X, Scalar.Value, Size3.Width, Size2.Value, Size2Int.Width and
	/// Extent.Width all read the same four bytes, 8 to 11.
	/// </summary>
	[FieldOffset(8)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public DataUnion.IntPair Pair;

	[FieldOffset(8)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public DataUnion.IntValue Value;

	[FieldOffset(8)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public DataUnion.Coordinates3 Vector3;

	[FieldOffset(8)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public DataUnion.Unit Scalar;

	[FieldOffset(8)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public DataUnion.Dimensions3 Size3;

	[FieldOffset(8)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public DataUnion.Handle Size2;

	[FieldOffset(8)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public DataUnion.Size22 Size2Int;

	[FieldOffset(8)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public DataUnion.Extent3 Extent;

	/// <summary>
	/// Lo and Raw share bytes 0 to 3, and Hi and Upper share bytes 4 to 7, so this 8-byte struct
	/// gives two names to each of its ints.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
	public struct IntPair
	{
		[FieldOffset(0)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Lo;

		[FieldOffset(0)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Raw;

		[FieldOffset(4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Hi;

		[FieldOffset(4)]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Upper;
	}

	/// <summary>
	/// Width and Height sit at payload bytes 0 and 4, so Height shares its bytes with Pair.Hi.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct Size22
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Width;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Height;
	}

	/// <summary>
	/// Has the same three-int layout as Coordinates3 and Extent3, so Size3.Depth, Vector3.Z and
	/// Extent.Depth all use DataUnion bytes 16 to 19, which is where the payload ends.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct Dimensions3
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Width;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Height;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Depth;
	}

	/// <summary>
	/// IntValue, Unit and Handle each hold one int, and all three read the first four bytes of the
	/// payload.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct IntValue
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Value;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct Unit
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Value;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct Handle
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Value;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct Coordinates3
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int X;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Y;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Z;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct Extent3
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Width;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Height;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Depth;
	}
}
