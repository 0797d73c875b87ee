using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Pack = 4 keeps the three SharpDX.Vector3 corners contiguous, with U, V, Width and Height following
/// directly after C.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Triangle
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector3 A;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector3 B;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector3 C;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float U;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float V;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Width;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Height;
}
