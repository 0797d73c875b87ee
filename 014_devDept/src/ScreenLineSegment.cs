/*
 * Extends a screen line with a LineAppearance, two indices and the SortPrimary/SortSecondary keys
 * that LineOrderComparer orders by. The public constructors differ in how the line id is chosen: a
 * fresh id from the static counter, or the id of an existing segment when copying it with new
 * coordinates.
 */
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

internal sealed partial class ScreenLineSegment : ScreenLine
{
    /// <summary>
    /// Incremented once for each segment built through the first constructor, giving each such
    /// segment its own id.
    /// </summary>
    private static int nextLineId;
    public LineAppearance Style;
    public int FirstIndex;
    public int SecondIndex;
    public int SortPrimary;
    public int SortSecondary;
    public List<double[]> Coordinates;

    public ScreenLineSegment(double[] p, LineAppearance width, Environment.GfxAttributesWire attributes, Entity parentEntity, Stack<BlockReference> parents, int vertexId, int startIndex, int endIndex, int chordHeightIndex, bool isDashParts = false) : this(p, nextLineId++, width, attributes, parentEntity, parents, vertexId, startIndex, endIndex, chordHeightIndex, isDashParts)
    {
    }

    /// <summary>
    /// The copy keeps the source's id, style, attributes, parents and all four indices but takes
    /// new coordinates, with isDashParts always false.
    /// </summary>
    public ScreenLineSegment(ScreenLineSegment aseg, double[] p) : this(p, aseg.LineId, aseg.Style, aseg.Attributes, aseg.ParentEntity, aseg.Parents, aseg.FirstIndex, aseg.SecondIndex, aseg.SortPrimary, aseg.SortSecondary, false)
    {
    }

    /// <summary>
    /// Parameter names do not match the fields they fill: vertexId goes to FirstIndex, startIndex
    /// to SecondIndex, endIndex to SortPrimary, chordHeightIndex to SortSecondary, and width to
    /// Style.
    /// </summary>
    public ScreenLineSegment(double[] p, int id, LineAppearance width, Environment.GfxAttributesWire attributes, Entity parentEntity, Stack<BlockReference> parents, int vertexId, int startIndex, int endIndex, int chordHeightIndex, bool isDashParts) : base(p, attributes, id, parentEntity, parents, isDashParts)
    {
        this.FirstIndex = vertexId;
        this.SecondIndex = startIndex;
        this.SortPrimary = endIndex;
        this.SortSecondary = chordHeightIndex;
        this.Style = width;
    }

    /// <summary>
    /// Sets only the two sort keys, which is all LineOrderComparer reads.
    /// </summary>
    internal ScreenLineSegment(int segmentStartIndex, int segmentEndIndex)
    {
        this.SortPrimary = segmentStartIndex;
        this.SortSecondary = segmentEndIndex;
    }
}
