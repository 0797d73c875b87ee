/*
 * Pack 1 removes padding: the int, float, int and int sit at offsets 0, 4, 8 and 12, making 16
 * bytes in all.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct PackedRecord
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Kind;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Scale;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Offset;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Length;
}
