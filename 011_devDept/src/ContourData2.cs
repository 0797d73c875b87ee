/*
 * Holds contour polylines, each stored as an array of 2D points.
 */
using devDept.Geometry;

internal sealed class ContourData2 : ContourBase
{
    public Point2D[][] Polylines;

    public ContourData2()
    {
    }
}
