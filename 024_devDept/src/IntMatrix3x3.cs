/*
 * Stores nine ints in row order, with Mrc at index 3(r−1)+(c−1) and at four times that in bytes.
 * For example, M23 is index 5 at byte 20, and the whole matrix is 36 bytes.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct IntMatrix3x3
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int M11;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int M12;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int M13;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int M21;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int M22;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int M23;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int M31;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int M32;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int M33;
}
