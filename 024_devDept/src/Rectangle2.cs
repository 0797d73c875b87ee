/*
 * Stores the four edges as ints in the order Left, Top, Right, Bottom, at bytes 0 to 12; with Pack
 * = 4 and four int fields there is no padding, so the struct is 16 bytes.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Rectangle2
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Left;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Top;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Right;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Bottom;
}
