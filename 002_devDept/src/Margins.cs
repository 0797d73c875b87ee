/*
 * Four integer margins in Left, Top, Right, Bottom order, and the sequential layout keeps that
 * field order fixed in memory.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct Margins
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
