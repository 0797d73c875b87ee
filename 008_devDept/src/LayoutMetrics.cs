/*
 * Holds a RawBool flag followed by ten public int measurements: four edges, padding, margin,
 * spacing, gap, width and height. Nothing in the struct links them, so Width and Height are stored
 * values, not computed from the edges.
 */
using SharpDX.Mathematics.Interop;
using System.Diagnostics;

internal struct LayoutMetrics
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Name;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Left;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Top;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Right;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Bottom;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Padding;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Margin;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Spacing;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Gap;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Width;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Height;
}
