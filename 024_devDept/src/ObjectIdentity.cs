/*
 * A 16-byte Guid comes first, followed by Pointer at byte 16 and Count after it, for 24 bytes on
 * 32-bit or 32 bytes, with tail padding, on 64-bit.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct ObjectIdentity
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Guid Identifier;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Pointer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Count;
}
