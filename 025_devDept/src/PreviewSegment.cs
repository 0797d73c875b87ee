/*
 * Builds preview entities for a Voronoi result. AppendPreviewEntities adds one faint red line
 * spanning the min and max 2D points, then one red line of weight 2 per edge. Each edge's end
 * vertices are mapped back through Convert2Original.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class PreviewSegment : FortuneVoronoi
{
    public PreviewSegment(Vector3D2 p0, Vector3D2 p1, Segment2D WorkingPlane = null) : base(p0, p1, WorkingPlane)
    {
        // Both points must share the same Z, otherwise construction throws.
        if (p0.Z != p1.Z)
            throw new Exception("Encountered incongruent coordinate system between points.");
    }

    public PreviewSegment(Item2 source) : base(source)
    {
    }

    public void AppendPreviewEntities(IList<Entity> list, double voronoiLineWeight)
    {
        // The line runs from the min corner to the max corner, so it is a diagonal rather than a
        // box outline; alpha 50 out of 255 keeps it faint.
        Line boundingBox = new Line(_minPoint2D.X, _minPoint2D.Y, _maxPoint2D.X, _maxPoint2D.Y);
        boundingBox.ColorMethod = colorMethodType.byEntity;
        boundingBox.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Red);
        list.Add(boundingBox);
        Vector3D2 p1, p2;
        Line voronoiLine;
        foreach (Edge e in _edgesList)
        {
            p1 = Convert2Original(e.StartVertex);
            p2 = Convert2Original(e.EndVertex);
            voronoiLine = new Line(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z);
            voronoiLine.LineWeightMethod = colorMethodType.byEntity;
            voronoiLine.LineWeight = 2f;
            voronoiLine.ColorMethod = colorMethodType.byEntity;
            voronoiLine.Color = System.Drawing.Color.Red;
            list.Add(voronoiLine);
        }
    }
}
