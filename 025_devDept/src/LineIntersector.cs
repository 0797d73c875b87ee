/*
 * Finds where a segment crosses an axis-parallel line at Offset and returns the other coordinate
 * of the crossing, which ToPoint turns back into a point. When Axis is zero, both endpoints have
 * their coordinates swapped first, so one slope formula serves both orientations.
 */
using devDept.Geometry;

internal class LineIntersector
{
    public readonly double Offset;

    public readonly AxisOrientation Axis;

    public LineIntersector(double offset, AxisOrientation axis)
    {
        Offset = offset;
        Axis = axis;
    }

    public bool TryIntersect(Segment2D segment, double tolerance, out double value)
    {
        return TryIntersect(segment.P0, segment.P1, tolerance, out value);
    }

    public bool TryIntersect(Point2D start, Point2D end, double tolerance, out double value)
    {
        return TryIntersect(start.X, start.Y, end.X, end.Y, tolerance, out value);
    }

    public virtual bool TryIntersect(double x0, double y0, double x1, double y1, double tolerance, out double value)
    {
        value = -1.0;
        if (Axis == 0)
        {
            Utility.Swap(ref x0, ref y0);
            Utility.Swap(ref x1, ref y1);
        }
        if (x0 > x1)
        {
            Utility.Swap(ref x0, ref x1);
            Utility.Swap(ref y0, ref y1);
        }
        // Near-zero spans are rejected before the division, and endpoints lying exactly on Offset
        // fail the strict test. Example: (0,0)-(4,2) with Offset 1 and a non-zero Axis gives value
        // 0.5.
        if (x1 - x0 <= tolerance)
        {
            return false;
        }
        if (!(x0 < Offset) || !(x1 > Offset))
        {
            return false;
        }
        double slope = (y1 - y0) / (x1 - x0);
        value = y0 + (Offset - x0) * slope;
        return true;
    }

    public Point2D ToPoint(double value)
    {
        if (Axis != 0)
        {
            return new Point2D(Offset, value);
        }
        return new Point2D(value, Offset);
    }
}
