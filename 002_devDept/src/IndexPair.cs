/*
 * Sequential-layout pair of integer start and end positions, hidden from the debugger.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct IndexPair
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Start;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int End;
}
