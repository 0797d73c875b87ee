using System;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;

internal struct BoundingSphere
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Point3D Center;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double Radius;

    public BoundingSphere(Point3D center, double radius)
    {
        this.Center = center;
        this.Radius = radius;
    }

    /// <summary>
    /// Returns a default sphere for an empty sequence; otherwise Refine walks the centre toward the
    /// farthest point 10000 times.
    /// </summary>
    public static BoundingSphere FromPoints(
        System.Collections.Generic.IEnumerable<Point3D> points)
    {
        // Zero padding, so the returned radius equals the refined radius exactly.
        const double error = 0.0;

        var lstPointsEnum = System.Linq.Enumerable.ToList(points);
        var lstPointsOrig = new System.Collections.Generic.List<Point3D>(lstPointsEnum.Count);
        for (int i = 0; i < lstPointsEnum.Count; ++i)
        {
            lstPointsOrig.Add(lstPointsEnum[i]);
        }

        if (lstPointsEnum.Count > 0)
        {
            double radius = 0.0;
            Point3D center;
            Refine(lstPointsOrig, 10000, out center, out radius);

            return new BoundingSphere(center, radius * (1.0 + error));
        }

        return new BoundingSphere();
    }

    /// <summary>
    /// Takes the extreme points on each axis, starts from the widest pair, then grows the sphere to
    /// cover outliers in a second pass.
    /// </summary>
    public static BoundingSphere FromVectors(
        System.Collections.Generic.IEnumerable<Vector3D> points)
    {
        Point3D minCoordinateX = Point3D.MaxValue;
        Point3D minCoordinateY = Point3D.MaxValue;
        Point3D minCoordinateZ = Point3D.MaxValue;
        Point3D maxCoordinateX = Point3D.MinValue;
        Point3D maxCoordinateY = Point3D.MinValue;
        Point3D maxCoordinateZ = Point3D.MinValue;

        foreach (Vector3D point in points)
        {
            if (point.X < minCoordinateX.X)
            {
                minCoordinateX = point.AsPoint;
            }

            if (point.X > maxCoordinateX.X)
            {
                maxCoordinateX = point.AsPoint;
            }

            if (point.Y < minCoordinateY.Y)
            {
                minCoordinateY = point.AsPoint;
            }

            if (point.Y > maxCoordinateY.Y)
            {
                maxCoordinateY = point.AsPoint;
            }

            if (point.Z < minCoordinateZ.Z)
            {
                minCoordinateZ = point.AsPoint;
            }

            if (point.Z > maxCoordinateZ.Z)
            {
                maxCoordinateZ = point.AsPoint;
            }
        }

        double distX = Point3D.DistanceSquared(maxCoordinateX, minCoordinateX);
        double distY = Point3D.DistanceSquared(maxCoordinateY, minCoordinateY);
        double distZ = Point3D.DistanceSquared(maxCoordinateZ, minCoordinateZ);

        double dist = distX;
        Point3D pA = minCoordinateX;
        Point3D pB = maxCoordinateX;
        if (distY > dist)
        {
            dist = distY;
            pA = minCoordinateY;
            pB = maxCoordinateY;
        }

        // Only the points are replaced here; dist is not read again after this comparison.
        if (distZ > dist)
        {
            pA = minCoordinateZ;
            pB = maxCoordinateZ;
        }

        Point3D pCenter = (pA + pB) * 0.5;
        double maxDistSquared = Point3D.DistanceSquared(pB, pCenter);
        double centerDist = Math.Sqrt(maxDistSquared);

        // The sequence is enumerated twice, so it must yield the same points on each pass.
        foreach (Vector3D point in points)
        {
            double currentDist = Point3D.DistanceSquared(point.AsPoint, pCenter);
            if (currentDist > maxDistSquared)
            {
                double newDist = Math.Sqrt(currentDist);
                // The new radius is the average of the old radius and the outlier distance. For
                // example, radius 2 and an outlier at 4 give a radius of 3, with the centre
                // shifted 1 toward the outlier.
                centerDist = (centerDist + newDist) * 0.5;
                maxDistSquared = centerDist * centerDist;
                double increment = newDist - centerDist;

                pCenter = ((centerDist * pCenter) + (increment * point)) / newDist;
            }
        }
        return new BoundingSphere(pCenter, centerDist);
    }

    /// <summary>
    /// Throws when orig is empty, because orig[0] is read unconditionally.
    /// </summary>
    public static void Refine(
        System.Collections.Generic.List<Point3D> orig,
        int numIterations, out Point3D newCenter, out double newRadius)
    {
        newCenter = orig[0];
        newRadius = 0.0;
        for (int j = 0; j < numIterations; j++)
        {
            int pt = 0;
            double distPt = Point3D.Distance(newCenter, orig[0]);
            for (int i = 1; i < orig.Count; ++i)
            {
                double distOther = Point3D.Distance(newCenter, orig[i]);
                if (distOther > distPt)
                {
                    pt = i;
                    distPt = distOther;
                }
            }

            // The radius is the farthest distance measured before the centre moves, so the final
            // radius can lag the final centre by one step.
            newRadius = distPt;
            newCenter = new Point3D(
                newCenter.X + ((1.0 / (j + 1.0)) * (orig[pt].X - newCenter.X)),
                newCenter.Y + ((1.0 / (j + 1.0)) * (orig[pt].Y - newCenter.Y)),
                newCenter.Z + ((1.0 / (j + 1.0)) * (orig[pt].Z - newCenter.Z)));
        }
    }
}
