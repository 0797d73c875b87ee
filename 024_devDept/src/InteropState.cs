/*
 * Holds a tag, a native handle and a flag stored as an int, where any nonzero value reads as true.
 */
using System.Diagnostics;

internal struct InteropState
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Tag;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public nint Handle;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int flag;

	public bool GetFlag()
	{
		return flag != 0;
	}

	public void SetFlag(bool value)
	{
		flag = value ? 1 : 0;
	}
}
