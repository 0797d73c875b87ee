/*
 * Groups a CellIndex, integer Slot and Rank, and a RawBool Owner, a four-byte interop boolean that
 * reads true for any nonzero value; every field is hidden from debugger windows.
 */
using SharpDX.Mathematics.Interop;
internal struct ChannelInfo
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public CellIndex Info;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Slot;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public RawBool Owner;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Rank;
}
