using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// Offsets of any curve in its plane, made on the polyline that follows the curve within the tolerance.
    /// </summary>
    public static class CurveOffset
    {
        /// <summary>
        /// The curve offset by a distance in the plane through its start with the given normal (to the right
        /// of the curve when the distance is positive), as a polyline whose spans meet at sharp corners.
        /// </summary>
        public static ICurve Offset(this ICurve curve, double amount, Vector3D planeNormal, double tolerance, bool sharp)
        {
            List<Point3D> points = Points(curve, tolerance);
            Plane plane = new Plane(points[0], planeNormal);
            return new LinearPath(points.ToArray()).QuickOffset(amount, plane)[0];
        }

        /// <summary>
        /// The band between the curve and its offset by the distance, as a region; null for a curve that is
        /// not planar. A closed curve gives a ring.
        /// </summary>
        public static Region OffsetToRegion(this ICurve curve, double amount, double tolerance, bool sharp)
        {
            if (!curve.IsPlanar(tolerance, out Plane plane))
                return null;
            List<Point3D> points = Points(curve, tolerance);
            LinearPath offset = (LinearPath)new LinearPath(points.ToArray()).QuickOffset(amount, plane)[0];
            if (curve.IsClosed)
                return new Region(new ICurve[] { new LinearPath(points.ToArray()), offset }, plane, true);
            List<Point3D> loop = new List<Point3D>(points);
            for (int i = offset.Vertices.Length - 1; i >= 0; i--)
                loop.Add(offset.Vertices[i]);
            loop.Add((Point3D)points[0].Clone());
            return new Region(new LinearPath(loop.ToArray()), plane, true);
        }

        /// <summary>
        /// Points along the curve: the ends of its straight pieces, and enough points on the others to stay
        /// within the tolerance.
        /// </summary>
        static List<Point3D> Points(ICurve curve, double tolerance)
        {
            List<Point3D> points = new List<Point3D>();
            foreach (ICurve piece in curve.GetIndividualCurves())
            {
                int n = 1;
                if (!piece.IsLinear(1e-9, out Segment3D _))
                    n = Math.Max(4, Math.Min(512, (int)Math.Ceiling(Math.Sqrt(piece.Length() / (8 * Math.Max(tolerance, 1e-9))))));
                Interval domain = piece.Domain;
                for (int k = points.Count == 0 ? 0 : 1; k <= n; k++)
                    points.Add(piece.PointAt(domain.Low + domain.Length * k / n));
            }
            return points;
        }
    }
}
