using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Methods for any curve: points about a given length apart (meshers and offsetting use them on
    /// the contours of a region) and splitting at a parameter.
    /// </summary>
    public static partial class CurveExtensions
    {
        /// <summary>
        /// Points along the curve, evenly stepped over its domain so that consecutive points are
        /// no more than about length apart; both end points are included. A closed curve gives at
        /// least three spans, an open curve shorter than length gives its two end points. The step
        /// is even in arc length for curves parametrized by length or angle (lines, arcs, circles).
        /// </summary>
        public static Point3D[] GetPointsByLength(this ICurve curve, double length)
        {
            if (length < 1e-12)
                return new Point3D[0];

            double ratio = curve.Length() / length;
            int truncated = (int)Math.Truncate(ratio);
            // A ratio only a hair above a whole number is rounded down, so no sliver span is added.
            int count = ratio - truncated < length * 1e-6 ? truncated : (int)Math.Ceiling(ratio);

            if (curve.IsClosed && count < 3)
                count = 3;
            else if (count < 1)
                count = 1;

            Interval domain = curve.Domain;
            Point3D[] points = new Point3D[count + 1];
            points[0] = curve.StartPoint;
            for (int i = 1; i < count; i++)
                points[i] = curve.PointAt(domain.t0 + domain.Length * i / count);
            points[count] = curve.EndPoint;

            return points;
        }

        /// <summary>
        /// Like <see cref="GetPointsByLength"/>, but each simple curve (each straight segment of a
        /// polyline) is split on its own, so every corner of the curve is among the points; the
        /// shared point where two pieces meet is given once.
        /// </summary>
        public static Point3D[] GetPointsByLengthPerSegment(this ICurve curve, double length)
        {
            IList<ICurve> pieces = curve is LinearPath lp ? (IList<ICurve>)lp.ConvertToLines() : curve.GetIndividualCurves();

            if (pieces.Count == 1 && pieces[0] == curve)
                return GetPointsByLength(curve, length);

            List<Point3D> points = new List<Point3D>();
            foreach (ICurve piece in pieces)
            {
                Point3D[] piecePoints = GetPointsByLength(piece, length);
                for (int i = points.Count == 0 ? 0 : 1; i < piecePoints.Length; i++)
                    points.Add(piecePoints[i]);
            }

            return points.ToArray();
        }

        /// <summary>
        /// Splits the curve at parameter t into the part before it and the part after it. Returns
        /// false when t is not strictly inside the domain or a part cannot be made.
        /// </summary>
        public static bool SplitAt(this ICurve curve, double t, out ICurve lower, out ICurve upper)
        {
            lower = upper = null;
            Interval domain = curve.Domain;
            if (!domain.Includes(t, false))
                return false;

            return curve.SubCurve(domain.t0, t, out lower) && curve.SubCurve(t, domain.t1, out upper);
        }

        /// <summary>
        /// The part of the curve between the points of it closest to <paramref name="startPt"/> and
        /// <paramref name="endPt"/>, as <see cref="Curve.SubCurve(Point3D, Point3D, out ICurve)"/> does for a NURBS curve.
        /// </summary>
        public static bool SubCurve(this ICurve curve, Point3D startPt, Point3D endPt, out ICurve sub)
        {
            curve.ClosestPointTo(startPt, out double uStart);
            curve.ClosestPointTo(endPt, out double uEnd);
            return curve.SubCurve(uStart, uEnd, out sub);
        }
    }
}
