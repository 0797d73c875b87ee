/*
 * Couples a BufferRef with an int length, both hidden from debugger views.
 */
using System.Diagnostics;

internal struct BufferSlot
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BufferRef Buffer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Length;
}
