/*
 * Pairs an int width and height with a raw IntPtr handle. The struct only stores the handle and
 * has no code to release it.
 */
using System.Diagnostics;
using System;

internal struct NativeHandleInfo
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Width;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Height;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Handle;
}
