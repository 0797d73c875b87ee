/*
 * An IndexLine between two indices that also carries an integer Index, hidden from debugger
 * variable views.
 */
using devDept.Geometry;
using System.Diagnostics;

internal sealed class TaggedLine : IndexLine
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    public TaggedLine(int start, int end, int index) : base(start, end)
    {
        Index = index;
    }
}
