/*
 * Pairs a BoundsRecord with a RawBool Owner that reads true when nonzero.
 */
using SharpDX.Mathematics.Interop;
internal struct BoundsState
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public BoundsRecord Info;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public RawBool Owner;
}
