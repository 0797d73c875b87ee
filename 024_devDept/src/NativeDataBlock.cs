/*
 * Alternates int fields with IntPtr fields in sequential layout. On a 64-bit process each IntPtr
 * is aligned to 8, which leaves 4 padding bytes after each int.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct NativeDataBlock
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Type;

	/// <summary>
	/// On 64-bit the fields sit at bytes 0, 8, 16, 24, 32 and 40, for 48 bytes in total; on 32-bit
	/// everything is 4 bytes wide, for 24 bytes.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Data;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Length;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Buffer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Flags;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Context;
}
