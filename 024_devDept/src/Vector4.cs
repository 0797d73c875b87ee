/*
 * The float counterpart of IntVector4, with the same field order and byte offsets 0, 4, 8 and 12,
 * for 16 bytes.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct Vector4
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Y;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Z;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float W;
}
