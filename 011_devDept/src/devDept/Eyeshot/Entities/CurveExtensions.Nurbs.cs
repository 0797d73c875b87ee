using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public static partial class CurveExtensions
    {
        /// <summary>
        /// The exact NURBS form of a curve, over the same domain: lines and polylines as degree 1
        /// curves with knots at the length run so far, circles, arcs, ellipses and elliptical arcs
        /// as rational quadratics over their angular domain, a composite as the forms of its
        /// curves joined; a NURBS curve is its own form.
        /// </summary>
        public static Curve GetNurbsForm(this ICurve curve)
        {
            switch (curve)
            {
                case Curve nurbs:
                    return nurbs;
                case Line line:
                    return Polyline(new[] { line.StartPoint, line.EndPoint });
                case LinearPath path:
                    return Polyline(path.Vertices);
                case Circle circle:
                    return ConicArc(circle.Plane, circle.Radius, circle.Radius, circle.Domain.t0, circle.Domain.t1);
                case Ellipse ellipse:
                    return ConicArc(ellipse.Plane, ellipse.RadiusX, ellipse.RadiusY, ellipse.Domain.t0, ellipse.Domain.t1);
                case CompositeCurve composite:
                    return Curve.Merge(composite.GetIndividualCurves(), false);
                case Point point:
                    return Polyline(new[] { point.StartPoint });
                default:
                    throw new NotSupportedException(curve.GetType().Name);
            }
        }

        /// <summary>
        /// The points where the curve meets another one (gaps up to maxGap included), as
        /// InterPoints with u on this curve and s on the other. A NURBS curve answers through its
        /// own <see cref="Curve.IntersectWith"/>; any other curve through the search on the NURBS
        /// forms (<see cref="CurveIntersection"/>).
        /// </summary>
        public static Point3D[] IntersectWith(this ICurve curve, ICurve other, double maxGap = 0.0, bool computeParameters = true)
        {
            if (curve is Curve nurbs)
                return nurbs.IntersectWith(other, maxGap, computeParameters);

            return CurveIntersection.Intersect(curve, other, maxGap, computeParameters);
        }

        /// <summary>
        /// A degree 1 NURBS curve through the points with a knot at each, placed at the length
        /// run so far, so that a parameter gives the same point as on a line or polyline.
        /// Repeated points add no knot; a single point gives two coincident control points over
        /// [0, 1].
        /// </summary>
        private static Curve Polyline(IList<Point3D> points)
        {
            List<Point4D> ctrlPoints = new List<Point4D> { new Point4D(points[0]) };
            List<double> knots = new List<double> { 0, 0 };
            double run = 0;
            for (int i = 1; i < points.Count; i++)
            {
                double len = Point3D.Distance(points[i - 1], points[i]);
                if (len == 0)
                    continue;

                run += len;
                ctrlPoints.Add(new Point4D(points[i]));
                knots.Add(run);
            }

            if (ctrlPoints.Count == 1)
            {
                ctrlPoints.Add(new Point4D(points[0]));
                knots.Add(1);
            }

            knots.Add(knots[knots.Count - 1]);
            return new Curve(1, knots.ToArray(), ctrlPoints.ToArray());
        }

        /// <summary>
        /// The conic arc from angle t0 to t1 of x = rx cos t, y = ry sin t in the plane, as an
        /// exact rational quadratic NURBS curve: at most a quarter turn per span, middle control
        /// points on the tangents' meeting point with weight cos(span / 2), knots at the span
        /// angles so that the domain stays [t0, t1].
        /// </summary>
        private static Curve ConicArc(Plane plane, double rx, double ry, double t0, double t1)
        {
            double sweep = t1 - t0;
            int spans = Math.Max(1, (int)Math.Ceiling(sweep / (Math.PI / 2) - 1e-9));
            double step = sweep / spans;
            double w = Math.Cos(step / 2);

            Point4D[] ctrlPoints = new Point4D[2 * spans + 1];
            double[] knots = new double[2 * spans + 4];
            knots[0] = knots[1] = knots[2] = t0;
            ctrlPoints[0] = new Point4D(plane.PointAt(rx * Math.Cos(t0), ry * Math.Sin(t0)));
            for (int i = 1; i <= spans; i++)
            {
                double end = i == spans ? t1 : t0 + i * step;
                double mid = end - step / 2;
                Point3D m = plane.PointAt(rx * Math.Cos(mid) / w, ry * Math.Sin(mid) / w);
                ctrlPoints[2 * i - 1] = new Point4D(m.X * w, m.Y * w, m.Z * w, w);
                ctrlPoints[2 * i] = new Point4D(plane.PointAt(rx * Math.Cos(end), ry * Math.Sin(end)));
                knots[2 * i + 1] = end;
                if (i < spans)
                    knots[2 * i + 2] = end;
            }

            knots[2 * spans + 2] = knots[2 * spans + 3] = t1;
            return new Curve(2, knots, ctrlPoints);
        }
    }
}
