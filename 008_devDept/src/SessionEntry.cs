/*
 * Key-value pair of a BlockHeader key and an axx value.
 */
using System.Diagnostics;

internal struct SessionEntry
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public BlockHeader Key;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public axx Value;
}
