/*
 * Four integer rectangle edges with sequential layout and 4-byte packing, so the field order is
 * fixed for marshalling. IsZero tests whether all four edges are 0.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct IntQuad
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int left;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int top;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int right;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int bottom;

	public IntQuad(int left, int top, int right, int bottom)
	{
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
	}

	public bool IsZero()
	{
		return left == 0 && top == 0 && right == 0 && bottom == 0;
	}
}
