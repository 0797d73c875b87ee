/// <summary>
/// Overlays alternative representations at fixed byte offsets: a BlockHeader at 0, a Counter at 4,
/// and eight variant fields that all start at byte 8. The variants share storage, so only the one
/// written last reads back its own value. Two small integer structs are declared inside for two of
/// the variants; the others are nested in ValueUnion3.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
internal struct ValueUnion2
{
	/// <summary>
	/// Two consecutive ints, eight bytes; at offset 8 its First and Second alias Quad.A and Quad.B.
	/// </summary>
	public struct PairInts
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int First;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Second;
	}

	/// <summary>
	/// Four consecutive ints, sixteen bytes, the wider of the two local variants.
	/// </summary>
	public struct QuadInts
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int A;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int B;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int C;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int D;
	}

	[System.Runtime.InteropServices.FieldOffset(0)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public BlockHeader Raw;

	[System.Runtime.InteropServices.FieldOffset(4)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Counter Counter;

	/// <summary>
	/// Matrix and every field below it start at byte 8 and overwrite one another, so writing any of
	/// them can change what the others read.
	/// </summary>
	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion3.OverlapPair Matrix;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion3.OtherInt Vector;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion3.TripleInt Quaternion;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public PairInts Pair;

	/// <summary>
	/// Quad overlaps Pair: setting Quad.A = 5 and Quad.B = 9 makes Pair.First read 5 and
	/// Pair.Second read 9, while Quad.C and Quad.D occupy bytes 16 to 23, past Pair's end.
	/// </summary>
	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public QuadInts Quad;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion3.SingleInt Bounds;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion3.PairInt Color;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ValueUnion3.TripleIndex Transform;
}
