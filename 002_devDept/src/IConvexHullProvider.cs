/*
 * Supplies a bounding box through out parameters and a point array for building a convex hull.
 */
using devDept.Geometry;

internal interface IConvexHullProvider
{
    void GetBb(out Point3D min, out Point3D max);
    Point3D[] GetPointsForConvexHull();
}
