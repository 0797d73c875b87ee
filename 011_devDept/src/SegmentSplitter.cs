/*
 * Splits 2D segments and 3D polylines into pieces inside and outside a region's contours. Each
 * routine gathers the crossings with every contour, orders them by distance from the segment
 * start, and classifies each interval between consecutive distinct points by testing its midpoint.
 * SplitAtIntersections keeps both kinds of piece with a flag. GetInsideSegments keeps only inside
 * intervals, using an even-odd count over separate polygons. SplitPolylineByRegion joins inside
 * runs across polyline vertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using Line = devDept.Eyeshot.Entities.Line;
using Region = devDept.Eyeshot.Entities.Region;
using ICurve = devDept.Eyeshot.Entities.ICurve;

internal sealed class SegmentSplitter
{
    public SegmentSplitter()
    {
    }

    /// <summary>
    /// Returns consecutive pieces covering the whole segment, each flagged inside or not; for
    /// example, (0,0)-(10,0) against a square spanning x 3..7 yields 0-3 outside, 3-7 inside and
    /// 7-10 outside. A supplied comparison replaces the distance sort, and the pieces stay
    /// contiguous only if it orders the points along the segment.
    /// </summary>
    public static Tuple<Segment2D, bool>[] SplitAtIntersections(Segment2D segment, PolyRegion2D region, Comparison<Point2D> comparison)
    {
        List<Tuple<Segment2D, bool>> parts = new List<Tuple<Segment2D, bool>>();
        bool inside = false;
        List<Point2D> points = new List<Point2D>();
        foreach (Polygon2D contour in region.ContourList)
        {
            points.AddRange(contour.IntersecWithCrossAndT(segment));
        }
        points.Add(segment.P0);
        points.Add(segment.P1);
        // Exactly two points means there are no crossings, and P0 then P1 are already in order.
        if (points.Count > 2)
        {
            if (comparison == null)
            {
                points.Sort((Point2D m, Point2D n) => (m.AsVector - segment.P0.AsVector).LengthSquared.CompareTo((n.AsVector - segment.P0.AsVector).LengthSquared));
            }
            else
            {
                points.Sort(comparison);
            }
        }
        Point2D partStart = points[0];
        for (int i = 0; i < points.Count - 1; i++)
        {
            if (!points[i].Equals(points[i + 1]))
            {
                bool midInside = region.IsPointInside((points[i + 1] + points[i]) / 2.0);
                // A new piece starts only when the inside state flips. The check against the piece
                // start stops the first interval from closing an empty piece.
                if (!partStart.Equals(points[i]) && inside != midInside)
                {
                    parts.Add(new Tuple<Segment2D, bool>(new Segment2D(partStart, points[i]), inside));
                    partStart = points[i];
                }
                inside = midInside;
            }
        }
        // The trailing piece runs from the last flip to the final point and takes the state of the
        // last interval.
        if (partStart != null)
        {
            parts.Add(new Tuple<Segment2D, bool>(new Segment2D(partStart, points[points.Count - 1]), inside));
        }
        return parts.ToArray();
    }

    /// <summary>
    /// Only crossing points bound the result, so the stretch between a segment end and its first or
    /// last crossing never appears, and fewer than two crossings give an empty array.
    /// </summary>
    internal static Segment2D[] GetInsideSegments(Segment2D segment, IList<Polygon2D> polygons)
    {
        List<Point2D> points = new List<Point2D>();
        foreach (Polygon2D polygon in polygons)
        {
            points.AddRange(polygon.IntersecWithCrossAndT(segment));
        }
        if (points.Count > 1)
        {
            points.Sort((Point2D p, Point2D q) => (p.AsVector - segment.P0.AsVector).LengthSquared.CompareTo((q.AsVector - segment.P0.AsVector).LengthSquared));
        }
        List<Segment2D> segments = new List<Segment2D>(points.Count / 2);
        for (int j = 0; j < points.Count - 1; j++)
        {
            // Midpoint parity over all polygons counts a point inside an odd number of them as
            // inside, so nested contours act as holes.
            if (IsInsideByParity(polygons, (points[j] + points[j + 1]) / 2.0))
            {
                segments.Add(new Segment2D(points[j], points[j + 1]));
            }
        }
        return segments.ToArray();
    }

    /// <summary>
    /// Every status other than Outside and Undetermined counts as containing the point, and the
    /// polygon's size diagonal is passed to each test.
    /// </summary>
    private static bool IsInsideByParity(IList<Polygon2D> polygons, Point2D point)
    {
        int count = 0;
        foreach (Polygon2D polygon in polygons)
        {
            switch (polygon.IsPointInside(point, polygon.Size.Diagonal))
            {
                case pointStatusType.Outside:
                case pointStatusType.Undetermined:
                    break;
                default:
                    count++;
                    break;
            }
        }
        return count % 2 == 1;
    }

    /// <summary>
    /// Returns the inside runs of a polyline as point arrays, testing each edge as a line built
    /// from X and Y only.
    /// </summary>
    public static Point3D[][] SplitPolylineByRegion(Point3D[] points, Region region)
    {
        List<Point3D> current = new List<Point3D>();
        List<Point3D[]> pieces = new List<Point3D[]>();
        Point3D lastPoint = null;
        // wasInside carries over between edges, so a run that continues past a vertex stays one
        // piece.
        bool wasInside = false;
        for (int i = 0; i < points.Length - 1; i++)
        {
            Line line = new Line(points[i].X, points[i].Y, points[i + 1].X, points[i + 1].Y);
            List<Point3D> hits = new List<Point3D>();
            foreach (ICurve contour in region.ContourList)
            {
                hits.AddRange(line.IntersectWith(contour, 0.0, true));
            }
            hits.Add(line.StartPoint);
            hits.Add(line.EndPoint);
            if (hits.Count > 2)
            {
                hits.Sort((Point3D x, Point3D y) => (x.AsVector - line.StartPoint.AsVector).LengthSquared.CompareTo((y.AsVector - line.StartPoint.AsVector).LengthSquared));
            }
            for (int j = 0; j < hits.Count - 1; j++)
            {
                if (!hits[j].Equals(hits[j + 1]))
                {
                    bool inside = region.IsPointInside(hits[j] + (hits[j + 1] - hits[j]) / 2.0);
                    // An inside interval adds its start point and records its end, while leaving
                    // the region adds the exit point and closes the current piece.
                    if (inside)
                    {
                        current.Add(hits[j]);
                        lastPoint = hits[j + 1];
                    }
                    else if (wasInside)
                    {
                        current.Add(hits[j]);
                        pieces.Add(current.ToArray());
                        current.Clear();
                    }
                    wasInside = inside;
                }
            }
        }
        // A run still open at the end is closed with its last point, unless that point starts the
        // first piece, as when a closed polyline starts inside. In that case the run goes in front
        // of that piece, whose first point already supplies the join.
        if (current.Count > 0 && lastPoint != null)
        {
            if (pieces.Count > 0 && lastPoint.Equals(pieces[0][0]))
            {
                pieces[0] = current.Concat(pieces[0]).ToArray();
            }
            else
            {
                current.Add(lastPoint);
                pieces.Add(current.ToArray());
            }
        }
        return pieces.ToArray();
    }
}
