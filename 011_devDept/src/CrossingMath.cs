/*
 * Finds the point on a contour nearest a query point, along with its segment index and its
 * distance. Results live in static fields, so every instance reports the latest search made by any
 * instance. TryCandidate records a segment's closest point when its squared distance beats the
 * best so far, and Search takes the square root at the end.
 */
using System;

#nullable disable
internal sealed class CrossingMath
{
    private static uint bestIndex = 0;
    private static Vector2 bestPoint = new Vector2(2);
    private static double bestDistance;

    public CrossingMath(Contour contour, Vector2 point) => this.Search(contour, point);

    public void Search(Contour contour, Vector2 point)
    {
        // With a single vertex, the distance to it is computed directly, not squared, and the
        // index is 0.
        if (contour.Vertices().Count == 1)
        {
            CrossingMath.bestIndex = 0U;
            CrossingMath.bestDistance = Vector2.Magnitude(Vector2.Subtract(point, contour[0].GetOrigin()));
            CrossingMath.bestPoint = contour[0].GetOrigin();
        }
        else
        {
            CrossingMath.bestDistance = double.PositiveInfinity;
            contour.ApplySegments(contour, point);
            // A closest point equal to the next vertex's origin is credited to the segment
            // starting there.
            uint next = AngleMath.NextIndex(CrossingMath.bestIndex, contour);
            if (Vector2.AreEqual(CrossingMath.bestPoint, contour[(int) next].GetOrigin()))
                CrossingMath.bestIndex = next;
            // On an open contour the index never stays on the last vertex; it steps back one.
            if (!contour.IsLoop() && contour.VertexCount() > 1U && CrossingMath.bestIndex == contour.VertexCount() - 1U)
                --CrossingMath.bestIndex;
            CrossingMath.bestDistance = Math.Sqrt(CrossingMath.bestDistance);
        }
    }

    /// <summary>
    /// Compares squared distances, the dot product of the difference with itself, and always
    /// returns true.
    /// </summary>
    public static bool TryCandidate(uint first, uint second, Contour contour, Vector2 point)
    {
        Vector2 closest = CurveGeometry.ClosestPointOnSegment(contour[(int) first], contour[(int) second], point);
        Vector2 difference = Vector2.Subtract(point, closest);
        double distance = Vector2.Dot(difference, difference);
        if (distance < CrossingMath.bestDistance)
        {
            CrossingMath.bestIndex = first;
            CrossingMath.bestPoint = closest;
            CrossingMath.bestDistance = distance;
        }
        return true;
    }

    public uint BestIndex() => CrossingMath.bestIndex;

    public Vector2 BestVector() => CrossingMath.bestPoint;

    public double BestError() => CrossingMath.bestDistance;
}
