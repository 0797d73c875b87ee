/*
 * Sequential-layout rectangle of four ints, X, Y, Width and Height, occupying 16 bytes with no
 * behavior. Each field is hidden from the debugger's variable view.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[
    StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)
]
internal struct ViewRectangle
{
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int X;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Y;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Width;
    [
        DebuggerBrowsable(DebuggerBrowsableState.Never)
    ]
    public int Height;
}
