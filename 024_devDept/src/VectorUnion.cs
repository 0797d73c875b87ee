/*
 * Vector and Handle both sit at byte 0 and so share storage; writing either one reinterprets the
 * same bytes as the other.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
internal struct VectorUnion
{
	[FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Vector;

	[FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public FloatQuad Handle;
}
