/*
 * Mutable pair of integer coordinates; the default value leaves both at zero.
 */
using System.Diagnostics;

internal struct GridPoint
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;

    public GridPoint(int x, int y)
    {
        X = x;
        Y = y;
    }
}
