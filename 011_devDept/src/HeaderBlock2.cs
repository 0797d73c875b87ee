using System.Collections.Generic;

/// <summary>
/// Count fields sit beside their arrays; keep each count equal to its array length when filling the
/// struct.
/// </summary>
internal struct HeaderBlock2
{
	public ushort Version;
	public uint Length;
	public Frame2 Head;
	public Frame2 Tail;
	public uint Flags;
	public uint Depth;
	public uint Stride;
	public CharRecord[] Features;
	public uint CellCount;
	public Frame2[] Cells;
	public uint Index;
	public Frame2[] Neighbors;
}
