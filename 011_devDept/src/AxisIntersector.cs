/*
 * Intersects 2D segments with an axis-parallel line set by Coordinate. For Axis U the line is y =
 * Coordinate and the result is an x; otherwise the line is x = Coordinate and the result is a y.
 * ToPoint turns that result back into a point on the line.
 */
using devDept.Geometry;

internal class AxisIntersector
{
    public readonly double Coordinate;
    public readonly AxisKind Axis;

    public AxisIntersector(double coordinate, AxisKind axis)
    {
        Coordinate = coordinate;
        Axis = axis;
    }

    public bool TryIntersect(Segment2D segment, double tolerance, out double intersection)
    {
        return TryIntersect(segment.P0, segment.P1, tolerance, out intersection);
    }

    public bool TryIntersect(Point2D start, Point2D end, double tolerance, out double intersection)
    {
        return TryIntersect(start.X, start.Y, end.X, end.Y, tolerance, out intersection);
    }

    /// <summary>
    /// For U, swapping x and y lets one code path serve both axes. A span no wider than tolerance,
    /// or a line not strictly between the ends, returns false with −1, so an endpoint on the line
    /// is not a hit. Example: Coordinate 2 and segment (0,0)–(4,8) give slope 2 and intersection 4.
    /// </summary>
    public virtual bool TryIntersect(double x0, double y0, double x1, double y1, double tolerance, out double intersection)
    {
        intersection = -1;

        if (Axis == AxisKind.U)
        {
            Utility.Swap(ref x0, ref y0);
            Utility.Swap(ref x1, ref y1);
        }

        if (x0 > x1)
        {
            Utility.Swap(ref x0, ref x1);
            Utility.Swap(ref y0, ref y1);
        }

        if (x1 - x0 <= tolerance)
            return false;

        if (!(x0 < Coordinate) || !(x1 > Coordinate))
            return false;

        double slope = (y1 - y0) / (x1 - x0);
        intersection = y0 + (Coordinate - x0) * slope;
        return true;
    }

    public Point2D ToPoint(double value)
    {
        if (Axis != AxisKind.U)
            return new Point2D(Coordinate, value);

        return new Point2D(value, Coordinate);
    }
}
