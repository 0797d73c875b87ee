/*
 * Groups a bfs state and input and output CellIndex values. It also holds four int fields (Offset,
 * Remaining, Position, Capacity) and an adh tail. All of them are public fields that callers set
 * and read directly, hidden from debugger views.
 */
using System.Diagnostics;

internal struct DecoderState
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bfs State;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public CellIndex Input;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Offset;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Remaining;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public CellIndex Output;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Position;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Capacity;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public adh Tail;
}
