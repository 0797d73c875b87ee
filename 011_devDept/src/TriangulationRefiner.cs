using System;
using System.Collections.Generic;
using devDept.Eyeshot.v2025;

/// <summary>
/// Refines the triangulation held in a ContourData by inserting points into cells that fail the
/// ScanOptions: GetTolerance is the largest angle and GetScale the smallest angle (degrees, 0 =
/// no test), GetOffset the largest area (0 = no test), GetEnabled takes each cell's own weight as
/// its largest area when that weight is above zero, GetFilter a test that marks a cell (with its
/// area) as too coarse, and GetLimit the most points added (0 = no limit). A failing cell gets its
/// circumcenter when that lies inside the cell, else its centroid, so no point crosses a
/// constrained edge. Runs in passes until a pass adds nothing.
/// </summary>
internal sealed class TriangulationRefiner
{
    private ContourData data;

    private IPointGeometry geometry;

    public TriangulationRefiner(ContourData contourData, ConstraintSet constraints)
    {
        data = contourData;
        geometry = constraints.GetGeometryFactory().Invoke();
    }

    /// <summary>
    /// force is taken as the callers pass it; constrained edges are kept as they are either way.
    /// Null options leave the triangulation unchanged.
    /// </summary>
    public void Refine(ScanOptions options, bool force)
    {
        if (options == null)
        {
            return;
        }

        int limit = options.GetLimit();
        int added = 0;
        bool progress = true;
        while (progress)
        {
            progress = false;
            foreach (GraphNode2 cell in new List<GraphNode2>(data.Cells))
            {
                if (limit > 0 && added >= limit)
                {
                    return;
                }
                if (cell.level == -1 || cell.elements[0] == null || !IsBad(cell, options, out bool areaBad))
                {
                    continue;
                }
                PlanePoint point = Circumcenter(cell);
                if (point == null || !Inside(cell, point))
                {
                    if (!areaBad)
                    {
                        // Only too-large cells shrink by their centroid; a badly shaped one is left.
                        continue;
                    }
                    point = Centroid(cell);
                }
                if (Insert(cell, point))
                {
                    added++;
                    progress = true;
                }
            }
        }
    }

    private bool IsBad(GraphNode2 cell, ScanOptions options, out bool areaBad)
    {
        TaggedPlanePoint a = cell.elements[0], b = cell.elements[1], c = cell.elements[2];
        double area = Math.Abs(geometry.TriangleArea(a, b, c)) / 2.0;
        double maxArea = options.GetOffset();
        areaBad = (maxArea > 0.0 && area > maxArea)
            || (options.GetEnabled() && cell.weight > 0.0 && area > cell.weight);
        Func<IIndexedValues, double, bool> filter = options.GetFilter();
        if (!areaBad && filter != null && filter(cell, area))
        {
            areaBad = true;
        }
        if (areaBad)
        {
            return true;
        }

        double minAngle = options.GetScale(), maxAngle = options.GetTolerance();
        if (minAngle <= 0.0 && maxAngle <= 0.0)
        {
            return false;
        }
        double[] angles = { Angle(a, b, c), Angle(b, c, a), Angle(c, a, b) };
        foreach (double angle in angles)
        {
            if ((minAngle > 0.0 && angle < minAngle) || (maxAngle > 0.0 && angle > maxAngle))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>The angle at corner in degrees.</summary>
    private static double Angle(PlanePoint corner, PlanePoint p, PlanePoint q)
    {
        double ux = p.X - corner.X, uy = p.Y - corner.Y;
        double vx = q.X - corner.X, vy = q.Y - corner.Y;
        return Math.Abs(Math.Atan2(ux * vy - uy * vx, ux * vx + uy * vy)) * 180.0 / Math.PI;
    }

    private static PlanePoint Circumcenter(GraphNode2 cell)
    {
        PlanePoint a = cell.elements[0], b = cell.elements[1], c = cell.elements[2];
        double bx = b.X - a.X, by = b.Y - a.Y, cx = c.X - a.X, cy = c.Y - a.Y;
        double d = 2.0 * (bx * cy - by * cx);
        if (d == 0.0)
        {
            return null;
        }
        double b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
        return new PlanePoint(a.X + (cy * b2 - by * c2) / d, a.Y + (bx * c2 - cx * b2) / d);
    }

    private static PlanePoint Centroid(GraphNode2 cell)
    {
        PlanePoint a = cell.elements[0], b = cell.elements[1], c = cell.elements[2];
        return new PlanePoint((a.X + b.X + c.X) / 3.0, (a.Y + b.Y + c.Y) / 3.0);
    }

    /// <summary>Strictly inside the cell, whichever way round its corners run.</summary>
    private bool Inside(GraphNode2 cell, PlanePoint point)
    {
        TaggedPlanePoint a = cell.elements[0], b = cell.elements[1], c = cell.elements[2];
        double s1 = geometry.TriangleArea(a, b, point);
        double s2 = geometry.TriangleArea(b, c, point);
        double s3 = geometry.TriangleArea(c, a, point);
        return (s1 > 0.0 && s2 > 0.0 && s3 > 0.0) || (s1 < 0.0 && s2 < 0.0 && s3 < 0.0);
    }

    private bool Insert(GraphNode2 cell, PlanePoint point)
    {
        TaggedPlanePoint vertex = new TaggedPlanePoint(point.X, point.Y);
        vertex.Id = vertex.hashValue = data.NextPointId;
        Edge3 search = default(Edge3);
        search.Cell = cell;
        search.Edge = 0;
        CursorState noEdge = default(CursorState);
        if (data.InsertVertex(vertex, ref search, ref noEdge, false, false) != InsertResult.Successful)
        {
            return false;
        }
        data.NextPointId++;
        data.Vertices.Add(vertex.hashValue, vertex);
        vertex.tag = search;
        return true;
    }
}
