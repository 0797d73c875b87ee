/// <summary>
/// Overlays a BlockHeader at byte 0, a ColorMode at byte 4 and eleven alternative layouts that all
/// begin at byte 8. The alternatives share storage, so writing one changes what the others read,
/// and only the one written last holds its own value. Two integer structs are declared inside; the
/// rest are nested in ResourceDescription.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
internal struct ViewUnion
{
	/// <summary>
	/// Five consecutive ints, twenty bytes; at offset 8 it covers bytes 8 to 27.
	/// </summary>
	public struct Vector5
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int X;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Y;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Z;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int W;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int V;
	}

	/// <summary>
	/// Three consecutive ints, twelve bytes; at offset 8 its X, Y and Z alias the first three ints
	/// of Vector5.
	/// </summary>
	public struct Vector3
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int X;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Y;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Z;
	}

	[System.Runtime.InteropServices.FieldOffset(0)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public BlockHeader Code;

	[System.Runtime.InteropServices.FieldOffset(4)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ColorMode Kind;

	/// <summary>
	/// Region and every field below start at byte 8; each reinterprets the same bytes, so read only
	/// the one last written.
	/// </summary>
	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceDescription.WordsUnion Region;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceDescription.DuoAlt2 Block;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceDescription.Quad2 Page;

	/// <summary>
	/// Segment and Tile share their first twelve bytes: after Tile.X = 1, Tile.Y = 2 and Tile.Z =
	/// 3, Segment reads (1, 2, 3), while Tile.W and Tile.V at bytes 20 and 24 lie past Segment's
	/// end.
	/// </summary>
	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Vector3 Segment;

	/// <summary>
	/// Tile makes the struct at least 28 bytes: eight before offset 8 plus twenty for Vector5.
	/// </summary>
	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Vector5 Tile;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceDescription.Single2 Strip;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceDescription.DuoSecond2 Chunk;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceDescription.Duo2 Tuple;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceDescription.Couple2 Triple;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceDescription.QuadAlt2 Quadruple;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ResourceDescription.TaggedPair2 Span;
}
