/*
 * Explicit-layout union: Core, Flags and Extra sit at offsets 0, 4 and 8, and six nested int
 * structs all start at offset 12 and share the same bytes. The struct does not record which nested
 * view was last written, so a reader must know which one is valid before using it.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct ValueUnion
{
	public struct IntCell
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Value;
	}

	public struct Coordinates
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int X;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Y;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Z;
	}

	public struct SingleCell
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Value;
	}

	public struct ScalarValue
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Value;
	}

	public struct DuoValue
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int First;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Second;
	}

	public struct TrioValue
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Part1;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Part2;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Part3;
	}

	[FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlockHeader Core;

	[FieldOffset(4)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public jv Flags;

	[FieldOffset(8)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bce Extra;

	[FieldOffset(12)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ScalarValue Scalar;

	/// <summary>
	/// Triple and Trio span 12 bytes from offset 12, Duo spans 8, and Scalar, Cell and Single cover
	/// only the first 4. For example, writing Duo.First also changes Triple.X, Trio.Part1, Scalar,
	/// Cell and Single.
	/// </summary>
	[FieldOffset(12)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Coordinates Triple;

	[FieldOffset(12)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntCell Cell;

	[FieldOffset(12)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public TrioValue Trio;

	[FieldOffset(12)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SingleCell Single;

	[FieldOffset(12)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public DuoValue Duo;
}
