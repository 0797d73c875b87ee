/*
 * Union that places a BoundsF and a FloatQuad both at offset 0. Writing one changes the bytes the
 * other reads.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct OverlayValue
{
	[FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BoundsF Numeric;

	[FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public FloatQuad Reference;
}
