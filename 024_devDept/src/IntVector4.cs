/*
 * Four ints in the order X, Y, Z, W, at bytes 0, 4, 8 and 12, for a 16-byte struct.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct IntVector4
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Y;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Z;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int W;
}
