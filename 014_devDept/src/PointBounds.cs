using System.Collections.Generic;
using devDept.Geometry;

// Gets the bounding box of a list of (lists of) 2d points
sealed class PointBounds
{
    IList<IList<Point2D>> rings;
    Point2D minPoint;
    Point2D maxPoint;

    public PointBounds( IList<IList<Point2D>> list )
    {
        SetRings( list );
    }

    public IList<IList<Point2D>> GetRings()
    {
        return rings;
    }

    // resets the min and max point
    public void SetRings( IList<IList<Point2D>> list )
    {
        rings = list;
        // Starts from inverted extremes so that the first point processed sets both min and max.
        minPoint = Point2D.MaxValue;
        maxPoint = Point2D.MinValue;

        // A null list throws here. With no points at all, min stays MaxValue and max stays
        // MinValue.
        foreach ( IList<Point2D> t in rings )
        {
            // The extremes are passed to be updated in place, so each ring widens the same two
            // points.
            Utility.UpdateMinMax( null, t, t.Count, minPoint, maxPoint );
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
