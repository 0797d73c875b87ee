/*
 * Nearest-point search over a list of points, where each point is its own search key. FindClosest
 * returns the nearest point with its list index and distance. FindAll returns tuples of point,
 * index and distance for the requested count. Both use the distance function the caller supplies.
 */
using System;
using System.Collections.Generic;

internal sealed class SeriesSearcher : NearestSearchTree<DoublePoint>
{
    public SeriesSearcher(IReadOnlyList<DoublePoint> points) : base(points, point => point)
    {
    }

    public DoublePoint FindClosest(DoublePoint target, Func<DoublePoint, DoublePoint, double> distance, out int index, out double bestDistance)
    {
        return FindNearest(target, point => point, distance, out index, out bestDistance);
    }

    public IReadOnlyList<(DoublePoint, int, double)> FindAll(DoublePoint target, int count, Func<DoublePoint, DoublePoint, double> distance)
    {
        return FindNearestK(target, count, point => point, distance);
    }
}
