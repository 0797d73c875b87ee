/*
 * Plain mutable value type that holds five int fields; the debugger attributes hide each field
 * from debugger variable views.
 */
using System.Diagnostics;

internal struct FiveIndices
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int First;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Second;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Third;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Fourth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Fifth;
}
