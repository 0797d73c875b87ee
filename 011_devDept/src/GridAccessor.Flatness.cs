using devDept.Geometry;
using System;

internal partial class GridAccessor
{
    /// <summary>
    /// Whether the control polygon of a curve piece is flat enough to stand for the piece: every
    /// inner control point lies within tol of the chord from the first to the last one, and no two
    /// following legs turn by more than angularTol. A tolerance of zero or less is not tested.
    /// Legs of no length are skipped.
    /// </summary>
    internal static bool IsControlPolygonFlat(Point4D[] points, double tol, double angularTol)
    {
        int last = points.Length - 1;
        Vector3 first = PointConverter.ToEuclidean(points[0]);
        if (tol > 0.0)
        {
            Vector3 chord = PointConverter.ToEuclidean(points[last]) - first;
            double chordLength = chord.Length();
            for (int i = 1; i < last; i++)
            {
                Vector3 point = PointConverter.ToEuclidean(points[i]);
                Vector3 offset = point - first;
                double distance;
                if (chordLength > Utility.ZeroTolerance)
                {
                    // distance to the chord segment: the foot is kept between its two ends
                    double along = Math.Max(0.0, Math.Min(chordLength, offset * chord / chordLength));
                    Vector3 foot = chord * (along / chordLength);
                    distance = (offset - foot).Length();
                }
                else
                {
                    distance = offset.Length();
                }

                if (distance > tol)
                {
                    return false;
                }
            }
        }

        if (angularTol > 0.0)
        {
            Vector3 previous = default(Vector3);
            bool hasPrevious = false;
            Vector3 start = first;
            for (int i = 1; i <= last; i++)
            {
                Vector3 end = PointConverter.ToEuclidean(points[i]);
                Vector3 leg = end - start;
                if (leg.Length() <= Utility.ZeroTolerance)
                {
                    continue;
                }

                leg.Normalize();
                if (hasPrevious && Math.Acos(Math.Max(-1.0, Math.Min(1.0, previous * leg))) > angularTol)
                {
                    return false;
                }

                previous = leg;
                hasPrevious = true;
                start = end;
            }
        }

        return true;
    }

    /// <summary>
    /// The unit tangent at the control point at index (point) of a clamped curve, taken toward the
    /// next control point that differs from it; index and other become that control point's index
    /// and position. When all following points coincide with it, the tangent is taken from the
    /// points before (<see cref="GetBackwardTangent"/>).
    /// </summary>
    internal static void GetForwardTangent(Point4D[] points, ref int index, in Vector3 point, ref Vector3 tangent, ref Vector3 other)
    {
        for (int i = index + 1; i < points.Length; i++)
        {
            Vector3 next = PointConverter.ToEuclidean(points[i]);
            Vector3 leg = next - point;
            if (leg.Length() > Utility.ZeroTolerance)
            {
                leg.Normalize();
                tangent = leg;
                other = next;
                index = i;
                return;
            }
        }

        GetBackwardTangent(points, ref index, in point, ref tangent, ref other);
    }

    /// <summary>
    /// The unit tangent at the control point at index (point) of a clamped curve, taken from the
    /// nearest control point before it that differs from it; index and other become that control
    /// point's index and position. The tangent stays as it was when all points coincide.
    /// </summary>
    internal static void GetBackwardTangent(Point4D[] points, ref int index, in Vector3 point, ref Vector3 tangent, ref Vector3 other)
    {
        for (int i = index - 1; i >= 0; i--)
        {
            Vector3 previous = PointConverter.ToEuclidean(points[i]);
            Vector3 leg = point - previous;
            if (leg.Length() > Utility.ZeroTolerance)
            {
                leg.Normalize();
                tangent = leg;
                other = previous;
                index = i;
                return;
            }
        }
    }
}
