/*
 * Mutable three-component integer point whose fields are hidden from debugger display.
 */
using System.Diagnostics;

internal struct Point3i
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Z;
}
