using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The rule the simple curves share to turn an arc length into a parameter.
    /// </summary>
    internal static class CurveLength
    {
        /// <summary>
        /// The rule of <see cref="Curve.GetParamFromLength(double, double, out double)"/>: lengths
        /// at the start or at the full length map to the domain ends; lengths outside the curve
        /// give false with t at the start; any other length goes through toParam.
        /// </summary>
        internal static bool ParamFromLength(ICurve curve, double length, double curveLength, out double t, Func<double, double> toParam)
        {
            Interval domain = curve.Domain;
            if (Utility.AreEqual(length, 0.0, curveLength))
            {
                t = domain.Low;
                return true;
            }

            if (Utility.AreEqual(length, curveLength, curveLength))
            {
                t = domain.High;
                return true;
            }

            if (length < 0 || length > curveLength)
            {
                t = domain.Low;
                return false;
            }

            t = toParam(length);
            return true;
        }

        /// <summary>
        /// The conic arc from angle t0 to t1 of x = rx cos t, y = ry sin t in the plane, as an
        /// exact rational quadratic NURBS curve: at most a quarter turn per span, middle control
        /// points on the tangents' meeting point with weight cos(span / 2), knots at the span
        /// angles so that the domain stays [t0, t1].
        /// </summary>
        internal static Curve ConicArc(Plane plane, double rx, double ry, double t0, double t1)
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
