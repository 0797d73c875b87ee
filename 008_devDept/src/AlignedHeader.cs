/*
 * Groups an origin, two floats, a double time and a RawBool flag. Sequential layout with Pack 8
 * keeps the declaration order, and every field is hidden from debugger views.
 */
using SharpDX.Mathematics.Interop;
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct AlignedHeader
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public brn Origin;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Y;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Time;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool Label;
}
