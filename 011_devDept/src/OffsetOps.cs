/// <summary>
/// Hit tests run on each segment box a BoundaryPath query finds. Each one returns false to end the
/// search once it has set result.
/// </summary>
internal static class OffsetOps
{
    /// <summary>
    /// Sets result when point lies closer than limit to the segment of contour that starts at
    /// vertex index. An open outline's last vertex starts no segment.
    /// </summary>
    internal static bool HitTestSegment(Contour contour, Vector2 point, ref bool result, double limit, uint index)
    {
        uint next = AngleMath.NextIndex(index, contour);
        if (next == uint.MaxValue)
        {
            return true;
        }
        Vector2 closest = CurveGeometry.ClosestPointOnSegment(contour[(int)index], contour[(int)next], point);
        Vector2 difference = Vector2.Subtract(point, closest);
        if (Vector2.Dot(difference, difference) < limit * limit)
        {
            result = true;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Sets result when the segment first-second meets the segment of contour that starts at
    /// vertex index.
    /// </summary>
    internal static bool HitTestSegment(BulgedSegment first, BulgedSegment second, ref bool result, Contour contour, uint index)
    {
        uint next = AngleMath.NextIndex(index, contour);
        if (next == uint.MaxValue)
        {
            return true;
        }
        IntersectionResult hit = CurveGeometry.IntersectSegments(first, second, contour[(int)index], contour[(int)next]);
        if (hit != null && hit.ConfigBlock != IntersectionStatus.None)
        {
            result = true;
            return false;
        }
        return true;
    }
}
