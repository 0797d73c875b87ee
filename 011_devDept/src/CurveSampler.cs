using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Collections.Generic;
using System.Linq;

internal sealed class CurveSampler : GridAccessor
{
    public CurveSampler()
    {
    }

    public static void SplitAtDomainMid(Curve curve, out Curve first, out Curve second)
    {
        double mid;
        int insertCount;
        double tolerance = KnotVectorExtender.MinAcceptableKnotDistance(curve.adkd, curve.adkc);
        mid = curve.Domain.Mid;
        // mid is passed by ref and may be moved; the value after this call is the one inserted and
        // split at.
        KnotVectorExtender.FindSpanMult(curve.adkd, ref mid, curve.adkc, tolerance, out var span, out var _);
        insertCount = KnotVectorExtender.Split(curve.adkd, mid, span, curve.LastControlIndex(), curve.Degree, out var splitIndex);
        if (insertCount > 0)
        {
            curve.InsertKnot(mid, insertCount);
        }

        // The knot index is offset by the degree to reach the split position in the knot vector.
        curve.SplitAtKnot(splitIndex + curve.Degree, out first, out second);
    }

    public static Point3D[] SampleCurvePoints(Curve curve, double firstTolerance, double secondTolerance)
    {
        List<PointTangentU> points = new List<PointTangentU>();
        List<Curve> pieces = new List<Curve>(1);
        // Splitting inserts knots into the curve being split, so work on a copy to leave the
        // caller's curve unchanged.
        Curve copy = (Curve)curve.Clone();
        if (curve.Degree > 1)
        {
            copy.CollectSmoothPieces(pieces, 1, 0.001);
        }
        else
        {
            pieces.Add(copy);
        }

        foreach (Curve piece in pieces)
        {
            SampleSpan(points, piece, firstTolerance, secondTolerance, 0);
        }

        points.Add(GetPointTangent(curve, curve.LastControlIndex(), curve.Domain.High));
        // Cast throws InvalidCastException unless each PointTangentU is a Point3D; the tangent and
        // parameter stay on the returned objects.
        return points.Cast<Point3D>().ToArray();
    }

    private static void SampleSpan(List<PointTangentU> points, Curve curve, double firstTolerance, double secondTolerance, int depth)
    {
        // depth > 0 forces at least one split even when the whole piece already passes the test,
        // and there is no depth cap: recursion ends only when IsControlPolygonFlat returns true.
        if (GridAccessor.IsControlPolygonFlat(curve.acdr, firstTolerance, secondTolerance) && depth > 0)
        {
            // Each leaf adds only its start point, so adjacent leaves never duplicate a shared
            // point; the caller appends the final end point.
            points.Add(GetPointTangent(curve, 0, curve.Domain.Low));
            return;
        }

        SplitAtDomainMid(curve, out var first, out var second);
        SampleSpan(points, first, firstTolerance, secondTolerance, depth + 1);
        SampleSpan(points, second, firstTolerance, secondTolerance, depth + 1);
    }

    private static PointTangentU GetPointTangent(Curve curve, int index, double parameter)
    {
        Vector3 point = PointConverter.ToEuclidean(curve.acdr[index]);
        Vector3 tangent = default(Vector3);
        Vector3 other = default(Vector3);
        // The last control point has no successor, so a different helper derives its tangent.
        if (index < curve.acdr.Length - 1)
        {
            GridAccessor.GetForwardTangent(curve.acdr, ref index, in point, ref tangent, ref other);
        }
        else
        {
            GridAccessor.GetBackwardTangent(curve.acdr, ref index, in point, ref tangent, ref other);
        }

        return new PointTangentU(point.X, point.Y, point.Z, tangent.X, tangent.Y, tangent.Z, parameter);
    }

    private static void SplitIntoSpans(Curve curve, List<Curve> spans, int minMultiplicity)
    {
        Curve first;
        Curve second;
        // Recursive calls always pass 1, so only the first call can ask for a different
        // multiplicity; recursion ends when no qualifying knot remains.
        if (KnotVectorExtender.FindMultipleKnots(curve.adkd, curve.adkc, curve.adkc - minMultiplicity + 1, out var knotIndex, out var _))
        {
            curve.SplitAtKnot(knotIndex, out first, out second);
        }
        else
        {
            spans.Add(curve);
            return;
        }

        SplitIntoSpans(first, spans, 1);
        SplitIntoSpans(second, spans, 1);
    }

    public static List<Curve> SplitIntoSpans(Curve curve)
    {
        List<Curve> spans = new List<Curve>();
        SplitIntoSpans(curve, spans, 1);
        return spans;
    }
}
