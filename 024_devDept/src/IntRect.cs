/*
 * Four mutable int edges laid out in order left, top, right, bottom with 4-byte packing, 16 bytes
 * in all; nothing checks that right is at least left or bottom at least top.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct IntRect
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int left;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int top;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int right;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int bottom;

	public IntRect(int left, int top, int right, int bottom)
	{
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
	}
}
