/*
 * Plain mutable integer rectangle holding left, top, right and bottom edges; its fields are hidden
 * from debugger display.
 */
using System.Diagnostics;

internal struct Bounds4i
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Right;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Bottom;
}
