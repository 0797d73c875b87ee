/*
 * Single-field struct holding a RawBool named Holder, hidden from debuggers.
 */
using SharpDX.Mathematics.Interop;
internal struct ObjectWrapper
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public RawBool Holder;
}
