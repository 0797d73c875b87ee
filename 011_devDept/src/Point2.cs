/*
 * Mutable point with public X and Y coordinates.
 */
using devDept.Geometry;

internal sealed class Point2
{
    public double X;

    public double Y;

    public Point2() {}

    public Point2(double x, double y)
    {
        X = x;
        Y = y;
    }
}
