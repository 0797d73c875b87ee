/*
 * Two bytes then two ints. Default sequential layout pads after Minor, so Size starts at offset 4
 * and Count at 8.
 */
using System.Diagnostics;

internal struct PixelHeader
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public byte Major;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public byte Minor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Size;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Count;
}
