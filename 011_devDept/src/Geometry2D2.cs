/*
 * Intersects two 2D line segments, each given by its start and end points, and reports one
 * RootKind together with parameters and a point. Intersect first separates crossing lines from
 * parallel ones by the cross product of the directions. For parallel lines it then rejects
 * distinct ones, handles zero-length segments through IsPointOnSegment, and finally measures
 * collinear overlap along the second segment. AngleMath.LinearTolerance bounds the cross products,
 * and 1E-08 bounds the parameter ranges.
 */
using devDept.Geometry;
using System;

internal sealed class Geometry2D2
{
    public Geometry2D2()
    {
    }
    internal static TriangulationSample Intersect(Vector2 start1, Vector2 end1, Vector2 start2, Vector2 end2)
    {
        TriangulationSample result = new TriangulationSample();
        Vector2 direction2, direction1 = Vector2.Subtract(end1, start1);
        direction2 = Vector2.Subtract(end2, start2);
        double cross = PlanarOps.CrossProduct(direction1, direction2);
        Vector2 offset = Vector2.Subtract(start1, start2);
        // Crossing lines: lower is the parameter of the meeting point along the first segment,
        // upper is its parameter along the second, and samples is the point itself.
        // RootKind.Parallel here marks lines that meet outside either segment, with the point
        // still filled in. RootKind.Point means the point lies on both segments within 1E-08.
        if (Math.Abs(cross) > AngleMath.LinearTolerance)
        {
            result.lower = PlanarOps.CrossProduct(direction2, offset) / cross;
            result.upper = PlanarOps.CrossProduct(direction1, offset) / cross;
            result.samples = Vector2.Add(start2, Vector2.Scale(direction2, result.upper));
            if (result.lower + 1E-08 < 0.0 || result.lower > 1.00000001 || result.upper + 1E-08 < 0.0 || result.upper > 1.00000001)
                result.bounds = RootKind.Parallel;
            else
                result.bounds = RootKind.Point;
        }
        else
        {
            double cross1 = PlanarOps.CrossProduct(direction1, offset);
            double cross2 = PlanarOps.CrossProduct(direction2, offset);
            // A nonzero cross product of either direction with the offset between the starts means
            // the lines are parallel but distinct.
            if (Math.Abs(cross1) > AngleMath.LinearTolerance || Math.Abs(cross2) > AngleMath.LinearTolerance)
            {
                result.bounds = RootKind.None;
            }
            else
            {
                bool degenerate1 = Vector2.AreEqual(start1, end1);
                bool degenerate2 = Vector2.AreEqual(start2, end2);
                if (degenerate1 && degenerate2)
                {
                    if (Vector2.AreEqual(start1, start2))
                    {
                        result.samples = start1;
                        result.bounds = RootKind.Point;
                    }
                    else
                    {
                        result.bounds = RootKind.None;
                    }
                }
                else if (degenerate1)
                {
                    if (IsPointOnSegment(start1, start2, end2))
                    {
                        result.bounds = RootKind.Point;
                        result.samples = start1;
                    }
                    else
                    {
                        result.bounds = RootKind.None;
                    }
                }
                else if (degenerate2)
                {
                    if (IsPointOnSegment(start2, start1, end1))
                    {
                        result.bounds = RootKind.Point;
                        result.samples = start2;
                    }
                    else
                    {
                        result.bounds = RootKind.None;
                    }
                }
                else
                {
                    // Collinear, non-degenerate case: lower and upper become the parameters of
                    // start1 and end1 along the second segment, measured on y when that segment is
                    // nearly vertical so the divisor stays away from zero. Example: a second
                    // segment (0,0)-(2,0) and a first segment (1,0)-(3,0) give 0.5 and 1.5,
                    // clamped to 0.5 and 1, an Overlap. A first segment (2,0)-(3,0) gives 1 and
                    // 1.5, clamped to 1 and 1, a single Point at (2,0).
                    Vector2 endOffset = Vector2.Subtract(end1, start2);
                    if (Math.Abs(direction2.GetX()) < AngleMath.LinearTolerance)
                    {
                        result.lower = offset.GetY() / direction2.GetY();
                        result.upper = endOffset.GetY() / direction2.GetY();
                    }
                    else
                    {
                        result.lower = offset.GetX() / direction2.GetX();
                        result.upper = endOffset.GetX() / direction2.GetX();
                    }
                    if (result.lower > result.upper)
                    {
                        AngleMath.SwapEndpoints(result);
                    }
                    if (result.lower > 1.00000001 || result.upper + 1E-08 < 0.0)
                    {
                        result.bounds = RootKind.None;
                    }
                    else
                    {
                        result.lower = Math.Max(result.lower, 0.0);
                        result.upper = Math.Min(result.upper, 1.0);
                        if (Math.Abs(result.upper - result.lower) < 1E-08)
                        {
                            result.bounds = RootKind.Point;
                            result.samples = Vector2.Add(start2, Vector2.Scale(direction2, result.lower));
                        }
                        else
                        {
                            result.bounds = RootKind.Overlap;
                        }
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Tests only one coordinate against the ordered endpoint range, using y for a vertical
    /// segment. The point must therefore already be known to lie on the segment's line, as it is in
    /// the collinear branch of Intersect.
    /// </summary>
    public static bool IsPointOnSegment(Vector2 point, Vector2 start, Vector2 end)
    {
        Tuple<double, double> range;
        if (AngleMath.AreEqual(start.GetX(), end.GetX()))
        {
            range = AngleMath.OrderPair(start.GetY(), end.GetY());
            return AngleMath.IsInRange(range.Item1, point.GetY(), range.Item2);
        }
        range = AngleMath.OrderPair(start.GetX(), end.GetX());
        return AngleMath.IsInRange(range.Item1, point.GetX(), range.Item2);
    }
}
