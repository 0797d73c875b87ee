/*
 * Plain pair of int Width and Height fields, hidden from debugger views.
 */
using System.Diagnostics;

internal struct Extent
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Width;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Height;
}
