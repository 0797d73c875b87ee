/*
 * Describes a box as six consecutive 32-bit integers: left, top, right, bottom, near and far.
 * Sequential layout keeps the fields in declared order for interop, and the CharSet setting has no
 * effect because the struct has no string fields.
 */
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

[StructLayoutAttribute( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
internal struct WindowRect
{
	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	public int Left;

	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	public int Top;

	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	public int Right;

	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	public int Bottom;

	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	public int Near;

	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	public int Far;

	/// <summary>
	/// Values are stored exactly as given, with no check that left is at most right or near at most
	/// far.
	/// </summary>
	public WindowRect( int left, int top, int right, int bottom, int near, int far )
	{
		Left = left;
		Top = top;
		Right = right;
		Bottom = bottom;
		Near = near;
		Far = far;
	}
}
