/*
 * Stores a list of 2D polygons and the minimum and maximum points over all of them, recomputed
 * each time the polygons are set.
 */
using System.Collections.Generic;

using devDept.Geometry;

/// <summary>
///   Set of 2D polygons with their minimum and maximum points
/// </summary>
internal sealed class PointBounds
{
    private IList<IList<Point2D>> polygons;
    private Point2D minPoint;
    private Point2D maxPoint;

    public PointBounds(IList<IList<Point2D>> polygons)
    {
        SetPolygons(polygons);
    }

    public IList<IList<Point2D>> GetPolygons()
    {
        return polygons;
    }

    public void SetPolygons(IList<IList<Point2D>> value)
    {
        polygons = value;
        // Starting from the extreme values lets the first point seen replace them; with no
        // polygons the bounds keep these start values.
        minPoint = Point2D.MaxValue;
        maxPoint = Point2D.MinValue;
        foreach (IList<Point2D> polygon in polygons)
        {
            Utility.UpdateMinMax<Point2D>((Transformation)null, polygon, polygon.Count, minPoint, maxPoint);
        }
    }

    public Point2D GetMinPoint()
    {
        return minPoint;
    }

    public Point2D GetMaxPoint()
    {
        return maxPoint;
    }
}
