/*
 * Pairs two int coordinates with start and end Brush2 values and a RawBool flag. It uses default
 * struct layout, and its fields are hidden from the debugger.
 */
using SharpDX.Mathematics.Interop;
using System.Diagnostics;

internal struct BrushSegment
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Y;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Brush2 Start;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Text;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Brush2 End;
}
