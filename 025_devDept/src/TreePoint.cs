/*
 * A 2D point that carries an optional flag and index plus links to left, right, top and bottom
 * neighbours, all hidden from the debugger view.
 */
using System.Diagnostics;
using devDept.Geometry;

internal sealed class TreePoint : Point2D
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool? OptionalFlag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int? OptionalIndex;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TreePoint Left;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TreePoint Right;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TreePoint Top;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public TreePoint Bottom;

    /// <summary>
    /// Only the coordinates are set; the links and optional values start null.
    /// </summary>
    public TreePoint(double x, double y)
        : base(x, y)
    {}
}
