/*
 * Wraps a single RawBool named Reference, hidden from debuggers.
 */
using SharpDX.Mathematics.Interop;
internal struct ObjectHandle
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public RawBool Reference;
}
