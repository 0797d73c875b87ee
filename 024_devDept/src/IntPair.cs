/*
 * Holds two integers in declared order, First then Second, with sequential layout. ToString
 * formats both through a table pattern.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct IntPair
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int First;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Second;
    public IntPair(int start, int end) { First = start; Second = end; }

    public override string ToString()
    {
        return string.Format(StringTable.lha(873900973), First, Second);
    }
}
