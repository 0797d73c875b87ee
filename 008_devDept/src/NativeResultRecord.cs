/*
 * Holds an int kind, two raw pointers and a ResourceOwner. Because it is a struct, every copy
 * carries the same pointer values.
 */
using System.Diagnostics;
using System;

internal struct NativeResultRecord
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Kind;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Ptr1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Ptr2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ResourceOwner Owner;
}
