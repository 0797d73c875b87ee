/*
 * Three mutable float components in order X, Y, Z with 4-byte packing, so the struct is 12 bytes
 * with no padding.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Vector3
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Y;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Z;

	public Vector3(float x, float y, float z)
	{
		X = x;
		Y = y;
		Z = z;
	}
}
