/*
 * Two floats in a sequential 4-byte-packed layout; the constructor puts its first argument in X
 * and its second in Y.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Point2F
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Y;

	public Point2F(float metalness, float roughness)
	{
		this.X = metalness;
		this.Y = roughness;
	}
}
