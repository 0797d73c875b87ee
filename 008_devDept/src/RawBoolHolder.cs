/*
 * Holds one RawBool, Resource, a four-byte interop boolean.
 */
using SharpDX.Mathematics.Interop;
internal struct RawBoolHolder
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public RawBool Resource;
}
