using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Calculates the points where two curves meet. Each curve is followed as a polyline of
		/// <see cref="IntersectionSamples"/> spans; wherever two spans come close the two curve
		/// parameters are refined by Newton steps on C1(u) = C2(s). A point is kept when the curves
		/// are at most <paramref name="maxGap"/> apart there (a tiny tolerance when it is 0). With
		/// <paramref name="computeParameters"/> each point is an <see cref="InterPoint"/>, the
		/// midpoint of the two curve points, with u on the first curve and s on the second.
		/// </summary>
		public static Point3D[] Intersection(ICurve c1, ICurve c2, double maxGap = 0, bool computeParameters = true)
		{
			double[] u1 = SampleParameters(c1.Domain);
			double[] u2 = SampleParameters(c2.Domain);
			Point3D[] p1 = new Point3D[u1.Length];
			Point3D[] p2 = new Point3D[u2.Length];
			for (int i = 0; i < u1.Length; i++)
				p1[i] = c1.PointAt(u1[i]);
			for (int j = 0; j < u2.Length; j++)
				p2[j] = c2.PointAt(u2[j]);

			double size = Math.Max(BoxDiagonal(p1), BoxDiagonal(p2));
			double tol = maxGap > 0 ? maxGap : Math.Max(size, 1) * 1e-9;

			// Near a tangent contact the curves stay within the tolerance over a short stretch, so
			// points closer than this are one meeting point: the one where the curves are closest.
			double mergeDistance = Math.Sqrt(tol * Math.Max(size, tol)) * 10;

			List<InterPoint> found = new List<InterPoint>();
			List<double> gaps = new List<double>();
			for (int i = 0; i + 1 < p1.Length; i++)
			{
				for (int j = 0; j + 1 < p2.Length; j++)
				{
					// Spans further apart than their own lengths cannot hold a meeting point.
					double reach = p1[i].DistanceTo(p1[i + 1]) + p2[j].DistanceTo(p2[j + 1]) + tol;
					if (!BoxesWithin(p1[i], p1[i + 1], p2[j], p2[j + 1], reach))
						continue;

					ClosestSpanParameters(p1[i], p1[i + 1], p2[j], p2[j + 1], out double a, out double b);
					double u = u1[i] + (u1[i + 1] - u1[i]) * a;
					double s = u2[j] + (u2[j + 1] - u2[j]) * b;

					if (RefineIntersection(c1, c2, ref u, ref s, tol, out InterPoint point, out double gap))
						AddOrMerge(found, gaps, point, gap, mergeDistance);
				}
			}

			found.Sort((x, y) => x.u.CompareTo(y.u));

			Point3D[] result = new Point3D[found.Count];
			for (int k = 0; k < found.Count; k++)
				result[k] = computeParameters ? found[k] : new Point3D(found[k].X, found[k].Y, found[k].Z);

			return result;
		}

		/// <summary>Spans each curve is followed by while looking for meeting points.</summary>
		private const int IntersectionSamples = 128;

		private static double[] SampleParameters(Interval domain)
		{
			double[] t = new double[IntersectionSamples + 1];
			for (int i = 0; i <= IntersectionSamples; i++)
				t[i] = domain.Low + (domain.High - domain.Low) * i / IntersectionSamples;
			return t;
		}

		private static double BoxDiagonal(Point3D[] points)
		{
			double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
			double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;
			foreach (Point3D p in points)
			{
				minX = Math.Min(minX, p.X); maxX = Math.Max(maxX, p.X);
				minY = Math.Min(minY, p.Y); maxY = Math.Max(maxY, p.Y);
				minZ = Math.Min(minZ, p.Z); maxZ = Math.Max(maxZ, p.Z);
			}
			return Math.Sqrt((maxX - minX) * (maxX - minX) + (maxY - minY) * (maxY - minY) + (maxZ - minZ) * (maxZ - minZ));
		}

		private static bool BoxesWithin(Point3D a0, Point3D a1, Point3D b0, Point3D b1, double gap)
		{
			return Math.Max(a0.X, a1.X) + gap >= Math.Min(b0.X, b1.X) && Math.Max(b0.X, b1.X) + gap >= Math.Min(a0.X, a1.X) &&
				   Math.Max(a0.Y, a1.Y) + gap >= Math.Min(b0.Y, b1.Y) && Math.Max(b0.Y, b1.Y) + gap >= Math.Min(a0.Y, a1.Y) &&
				   Math.Max(a0.Z, a1.Z) + gap >= Math.Min(b0.Z, b1.Z) && Math.Max(b0.Z, b1.Z) + gap >= Math.Min(a0.Z, a1.Z);
		}

		/// <summary>
		/// The fractions (0 to 1) along the spans a0-a1 and b0-b1 of their closest points.
		/// </summary>
		private static void ClosestSpanParameters(Point3D a0, Point3D a1, Point3D b0, Point3D b1, out double a, out double b)
		{
			Vector3D d1 = new Vector3D(a0, a1), d2 = new Vector3D(b0, b1), r = new Vector3D(b0, a0);
			double aa = Vector3D.Dot(d1, d1), ee = Vector3D.Dot(d2, d2), f = Vector3D.Dot(d2, r);

			if (aa <= double.Epsilon && ee <= double.Epsilon)
			{
				a = b = 0;
				return;
			}

			if (aa <= double.Epsilon)
			{
				a = 0;
				b = Clamp01(f / ee);
				return;
			}

			double c = Vector3D.Dot(d1, r);
			if (ee <= double.Epsilon)
			{
				b = 0;
				a = Clamp01(-c / aa);
				return;
			}

			double bb = Vector3D.Dot(d1, d2);
			double denom = aa * ee - bb * bb;
			a = denom > double.Epsilon ? Clamp01((bb * f - c * ee) / denom) : 0;
			b = (bb * a + f) / ee;
			if (b < 0)
			{
				b = 0;
				a = Clamp01(-c / aa);
			}
			else if (b > 1)
			{
				b = 1;
				a = Clamp01((bb - c) / aa);
			}
		}

		private static double Clamp01(double x)
		{
			return x < 0 ? 0 : x > 1 ? 1 : x;
		}

		/// <summary>
		/// Newton steps on the two parameters so that C1(u) and C2(s) meet, the derivatives taken
		/// by central differences and the parameters kept inside the domains. True when the points
		/// end up at most <paramref name="tol"/> apart.
		/// </summary>
		private static bool RefineIntersection(ICurve c1, ICurve c2, ref double u, ref double s, double tol, out InterPoint point, out double gap)
		{
			Interval d1 = c1.Domain, d2 = c2.Domain;
			double h1 = (d1.High - d1.Low) * 1e-7, h2 = (d2.High - d2.Low) * 1e-7;
			Point3D a = c1.PointAt(u), b = c2.PointAt(s);

			for (int iter = 0; iter < 50 && a.DistanceTo(b) > tol * 1e-3; iter++)
			{
				Vector3D du = Derivative(c1, u, h1, d1), ds = Derivative(c2, s, h2, d2);
				Vector3D r = new Vector3D(b, a);

				// Least squares for du * x - ds * y = -r: the 2x2 normal equations.
				double m11 = Vector3D.Dot(du, du), m12 = -Vector3D.Dot(du, ds), m22 = Vector3D.Dot(ds, ds);
				double r1 = -Vector3D.Dot(du, r), r2 = Vector3D.Dot(ds, r);
				double det = m11 * m22 - m12 * m12;
				if (Math.Abs(det) <= double.Epsilon * Math.Max(1, m11 * m22))
					break;

				double x = (r1 * m22 - m12 * r2) / det;
				double y = (m11 * r2 - m12 * r1) / det;

				u = Math.Min(d1.High, Math.Max(d1.Low, u + x));
				s = Math.Min(d2.High, Math.Max(d2.Low, s + y));
				a = c1.PointAt(u);
				b = c2.PointAt(s);
			}

			point = null;
			gap = a.DistanceTo(b);
			if (gap > tol)
				return false;

			point = new InterPoint((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2, u, 0, s, 0);
			Vector3D t1 = Derivative(c1, u, h1, d1), t2 = Derivative(c2, s, h2, d2);
			Vector3D cross = Vector3D.Cross(t1, t2);
			if (cross.Length <= 1e-9 * t1.Length * t2.Length)
			{
				point.IsTangent = true;
				point.Tangent = t1;
			}

			return true;
		}

		private static Vector3D Derivative(ICurve curve, double t, double h, Interval domain)
		{
			double t0 = Math.Max(domain.Low, t - h), t1 = Math.Min(domain.High, t + h);
			if (t1 <= t0)
				return new Vector3D(0, 0, 0);

			Point3D p0 = curve.PointAt(t0), p1 = curve.PointAt(t1);
			return new Vector3D((p1.X - p0.X) / (t1 - t0), (p1.Y - p0.Y) / (t1 - t0), (p1.Z - p0.Z) / (t1 - t0));
		}

		private static void AddOrMerge(List<InterPoint> found, List<double> gaps, InterPoint point, double gap, double mergeDistance)
		{
			for (int i = 0; i < found.Count; i++)
			{
				if (found[i].DistanceTo(point) <= mergeDistance)
				{
					if (gap < gaps[i])
					{
						found[i] = point;
						gaps[i] = gap;
					}
					return;
				}
			}

			found.Add(point);
			gaps.Add(gap);
		}
	}
}
