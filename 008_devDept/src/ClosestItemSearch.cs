using System;
using System.Collections.Generic;

/// <summary>
/// A nearest-neighbor search over a sequence of <see cref="Point2D2"/> values.
/// </summary>
internal sealed class ClosestItemSearch : NearestNeighborTree<Point2D2>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ClosestItemSearch"/> class using a sequence of values.
    /// </summary>
    /// <param name="values">A sequence of values to search.</param>
    public ClosestItemSearch(IReadOnlyList<Point2D2> values) : base(values, s => s)
    {
    }

    /// <summary>
    /// Finds the item whose distance from the specified item is the shortest using a distance function to measure how close two items are.
    /// </summary>
    /// <param name="item">The reference element for finding the nearest item.</param>
    /// <param name="getDistance">Returns a distance <see cref="double"/> value representing how close two items are.</param>
    /// <param name="nearestItemIndex">The index of the nearest item.</param>
    /// <param name="distance">The distance between the two nearest items.</param>
    /// <returns>The item whose distance from the specified item is the shortest.</returns>
    public Point2D2 FindClosest(Point2D2 item, Func<Point2D2, Point2D2, double> getDistance, out int nearestItemIndex, out double distance) =>
        FindNearest(item, s_ => s_, getDistance, out nearestItemIndex, out distance);

    /// <summary>
    /// Returns the items that are nearest to a specified item, each as a <see cref="ValueTuple{T1, T2, T3}"/> of the item, its index
    /// and its distance from <paramref name="item"/>.
    /// </summary>
    /// <param name="item">The reference element for finding the nearest items.</param>
    /// <param name="count">The number of items to return.</param>
    /// <param name="getDistance">Returns a distance <see cref="double"/> value representing how close two items are.</param>
    /// <returns>The items nearest to the input item.</returns>
    public IReadOnlyList<(Point2D2, int, double)> RankByDistance(Point2D2 item, int count, Func<Point2D2, Point2D2, double> getDistance) =>
        FindKNearest(item, count, s_ => s_, getDistance);
}
