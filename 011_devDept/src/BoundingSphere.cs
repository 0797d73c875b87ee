/*
 * Builds spheres that enclose sets of 3D points or vectors. FromPoints copies its input and
 * refines a center step by step with ApproximateCenter, and returns the default value with Radius
 * 0 for an empty set. FromVectors makes two passes over its input. The first finds the extreme
 * point on each axis and seeds a sphere from the widest pair. The second grows that sphere over
 * every point that lies outside it.
 */
using devDept.Geometry;
using System.Collections.Generic;

internal struct BoundingSphere
{
    /// <summary>
    /// Hidden from debugger variable windows, as is Radius below.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Point3D Center;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double Radius;

    /// <summary>
    /// Construct a bounding sphere from a sphere center and radius.
    /// </summary>
    public BoundingSphere(Point3D center, double radius)
    {
        this.Center = center;
        this.Radius = radius;
    }

    /// <summary>
    /// Construct the bounding sphere of a set of points.
    /// </summary>
    public static BoundingSphere FromPoints(System.Collections.Generic.IEnumerable<Point3D> points)
    {
        // The radius is scaled by 1 + padding, so at 0 it is returned unchanged.
        double padding = 0;
        List<Point3D> source = System.Linq.Enumerable.ToList(points);
        // ApproximateCenter receives this separate list instead of source.
        List<Point3D> copy = new List<Point3D>(source.Count);
        for (int index = 0; index < source.Count; index++)
        {
            copy.Add(source[index]);
        }

        // ApproximateCenter reads points[0], so the empty case must be handled here; it yields
        // default(BoundingSphere) with Radius 0.
        if (source.Count > 0)
        {
            double radius = 0;
            Point3D centroid;
            // Runs 10000 rounds of the shrinking-step update; the cost is the iteration count
            // times the number of points in distance checks.
            ApproximateCenter(copy, 10000, out centroid, out radius);
            return new BoundingSphere(centroid, radius * (1 + padding));
        }
        else
        {
            return new BoundingSphere();
        }
    }

    /// <summary>
    /// construct the bounding sphere from a list of Vector3d
    /// </summary>
    public static BoundingSphere FromVectors(System.Collections.Generic.IEnumerable<Vector3D> vectors)
    {
        // Each min tracker starts at MaxValue and each max tracker at MinValue, so the first
        // vector replaces all six. Each tracker keeps the whole point, not just one coordinate.
        Point3D maxValue = Point3D.MaxValue;
        Point3D minZ = maxValue;
        Point3D minY = maxValue;
        Point3D minX = maxValue;
        Point3D minValue = Point3D.MinValue;
        Point3D maxZ = minValue;
        Point3D maxY = minValue;
        Point3D maxX = minValue;
        foreach (Vector3D vector in vectors)
        {
            if (vector.X < minX.X)
                minX = vector.AsPoint;

            if (vector.X > maxX.X)
                maxX = vector.AsPoint;

            if (vector.Y < minY.Y)
                minY = vector.AsPoint;

            if (vector.Y > maxY.Y)
                maxY = vector.AsPoint;

            if (vector.Z < minZ.Z)
                minZ = vector.AsPoint;

            if (vector.Z > maxZ.Z)
                maxZ = vector.AsPoint;
        }

        // Squared distances are enough to pick the widest pair, so no square roots are taken here.
        double spanX = Point3D.DistanceSquared(maxX, minX);
        double spanY = Point3D.DistanceSquared(maxY, minY);
        double spanZ = Point3D.DistanceSquared(maxZ, minZ);
        Point3D center;
        Point3D first = minX;
        Point3D second = maxX;
        double maxSpan = spanX;
        if (spanY > maxSpan)
        {
            maxSpan = spanY;
            first = minY;
            second = maxY;
        }
        if (spanZ > maxSpan)
        {
            first = minZ;
            second = maxZ;
        }
        // The seed sphere uses the widest pair as its diameter: for ends (0,0,0) and (4,0,0) the
        // center is (2,0,0) and the radius is 2.
        center = (first + second) * 0.5;
        double radiusSquared = Point3D.DistanceSquared(second, center);
        double radius = System.Math.Sqrt(radiusSquared);
        // This is a second pass over the same enumerable, so vectors must yield the same items
        // again.
        foreach (Vector3D vector in vectors)
        {
            double distanceSquared = Point3D.DistanceSquared(vector.AsPoint, center);
            // Only points outside the current sphere change it; points inside or on it are
            // skipped.
            if (distanceSquared > radiusSquared)
            {
                double distance = System.Math.Sqrt(distanceSquared);
                // The new sphere spans from the far side of the old one to the point. With center
                // (0,0,0), radius 1 and a point at distance 3 on +X, the radius becomes 2 and
                // shift becomes 1. The center moves to (1,0,0), so the sphere covers -1 to 3.
                radius = (radius + distance) * 0.5;
                radiusSquared = radius * radius;
                double shift = distance - radius;
                center = (radius * center + shift * vector) / distance;
            }
        }

        return new BoundingSphere(center, radius);
    }

    /// <summary>
    /// Moves the center toward the current farthest point by 1/(iteration+1) of the gap each round,
    /// so the first round jumps onto the farthest point and later steps shrink. points must hold at
    /// least one item. The radius returned is the farthest distance measured from the center before
    /// the last move. With points at 0 and 2 on X, round 0 moves the center to 2 and round 1 moves
    /// it halfway back, to 1.
    /// </summary>
    public static void ApproximateCenter(List<Point3D> points, int iterations, out Point3D center, out double radius)
    {
        // Initialize with the first point.
        center = points[0];
        radius = 0;

        for (int iteration = 0; iteration < iterations; iteration++)
        {
            // Find farthest point from current center.
            int farthest = 0;
            double maxDistance = Point3D.Distance(center, points[0]);
            for (int index = 1; index < points.Count; index++)
            {
                double distance = Point3D.Distance(center, points[index]);
                // The strict comparison keeps the lowest index among equally far points.
                if (distance > maxDistance)
                {
                    farthest = index;
                    maxDistance = distance;
                }
            }

            radius = maxDistance;
            center = new Point3D(
                center.X + (1d / (iteration + 1d)) * (points[farthest].X - center.X),
                center.Y + (1d / (iteration + 1d)) * (points[farthest].Y - center.Y),
                center.Z + (1d / (iteration + 1d)) * (points[farthest].Z - center.Z));
        }
    }
}
