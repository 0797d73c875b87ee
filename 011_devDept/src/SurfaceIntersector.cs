using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept
{
	/// <summary>
	/// Finds where a curve crosses a NURBS surface: crossings of a plane by the sign of the distance
	/// along the curve, the general case from the nearest surface points of curve samples, both
	/// refined by Newton steps on C(t) - S(s, w) = 0.
	/// </summary>
	internal class SurfaceIntersector
	{
		/// <summary>Curve samples taken to find the crossings.</summary>
		const int Samples = 64;

		/// <summary>
		/// The crossings of curve with surface (which lies on plane, when plane is not null), as
		/// <see cref="InterPoint"/>s: u the curve parameter, (s, t) the surface parameters.
		/// </summary>
		public Point3D[] IntersectCurveWithSurface(ICurve curve, Surface surface, Plane plane, double tolerance)
		{
			List<Point3D> result = new List<Point3D>();
			foreach (double[] hit in FindHits(curve, surface, plane, tolerance))
			{
				Point3D p = surface.PointAt(hit[1], hit[2]);
				result.Add(new InterPoint(p.X, p.Y, p.Z, hit[0], 0, hit[1], hit[2]));
			}
			return result.ToArray();
		}

		/// <summary>
		/// The crossings of curve, the edge of trim on trimSurface, with surface, as
		/// <see cref="InitialPoint"/>s: (u, v) on trimSurface, (s, t) on surface. The surfaces are
		/// taken as they are (already moved by offset by the caller).
		/// </summary>
		public Point3D[] IntersectCurveWithSurface(ICurve curve, Surface surface, Plane plane, double tolerance, TrimCurve trim, Surface trimSurface, AnalyticSurf analytic, Surface original, Vector3D offset)
		{
			List<Point3D> result = new List<Point3D>();
			foreach (double[] hit in FindHits(curve, surface, plane, tolerance))
			{
				Point3D p = surface.PointAt(hit[1], hit[2]);
				double u = hit[0], v = 0;
				if (trimSurface != null)
					trimSurface.Project(p, tolerance, false, out u, out v);
				result.Add(new InitialPoint(p.X, p.Y, p.Z, u, v, hit[1], hit[2]));
			}
			return result.ToArray();
		}

		/// <summary>
		/// The points where curve crosses the parametric patch of a face, kept when they fall inside
		/// its trimming (or on it, with enableBrepBorder). A tolerance of 0 is taken from the size of
		/// the patch.
		/// </summary>
		public static Point3D[] IntersectCurveSurface(Surface parametric, ICurve curve, AnalyticSurf surface, bool sense, bool enableBrepBorder, TrimCurve trim, Surface trimSurface, Vector3D offset, double tolerance, bool insideOnly)
		{
			if (tolerance <= 0)
				tolerance = parametric.GetControlBoxSize().Diagonal * 1e-6;

			Region trimming = parametric.Trimming;
			double uvTolerance = parametric.GetTrimmingBoxSize().Diagonal * 1e-6;
			List<Point3D> result = new List<Point3D>();
			foreach (double[] hit in FindHits(curve, parametric, null, tolerance))
			{
				Point3D uv = new Point3D(hit[1], hit[2], 0);
				bool onBorder = trimming.IsPointOnContour(uv, uvTolerance);
				if (insideOnly && !(onBorder ? enableBrepBorder : trimming.IsPointInside(uv)))
					continue;
				result.Add(parametric.PointAt(hit[1], hit[2]));
			}
			return result.ToArray();
		}

		/// <summary>
		/// The crossings as { curve parameter, s, t }, in increasing curve parameter, each within
		/// tolerance of both curve and surface.
		/// </summary>
		internal static List<double[]> FindHits(ICurve curve, Surface surface, Plane plane, double tolerance)
		{
			Interval domain = curve.Domain;
			List<double[]> seeds = new List<double[]>();
			if (plane != null)
			{
				double prevT = domain.Low, prevD = plane.DistanceTo(curve.PointAt(prevT));
				if (Math.Abs(prevD) <= tolerance)
					seeds.Add(new[] { prevT });
				for (int i = 1; i <= Samples; i++)
				{
					double t = domain.ParameterAt((double)i / Samples);
					double d = plane.DistanceTo(curve.PointAt(t));
					if (Math.Abs(d) <= tolerance)
						seeds.Add(new[] { t });
					else if (prevD * d < 0 && Math.Abs(prevD) > tolerance)
						seeds.Add(new[] { Bisect(curve, plane, prevT, t, prevD) });
					prevT = t;
					prevD = d;
				}
			}
			else
			{
				double[] dist = new double[Samples + 1];
				for (int i = 0; i <= Samples; i++)
				{
					Point3D p = curve.PointAt(domain.ParameterAt((double)i / Samples));
					surface.Project(p, tolerance, false, out double s, out double w);
					dist[i] = Point3D.Distance(p, surface.PointAt(s, w));
				}
				// Local minima of the distance along the curve are the candidates.
				for (int i = 0; i <= Samples; i++)
				{
					bool leftHigher = i == 0 || dist[i - 1] >= dist[i];
					bool rightHigher = i == Samples || dist[i + 1] > dist[i];
					if (leftHigher && rightHigher)
						seeds.Add(new[] { domain.ParameterAt((double)i / Samples) });
				}
			}

			List<double[]> hits = new List<double[]>();
			foreach (double[] seed in seeds)
			{
				double t = seed[0];
				surface.Project(curve.PointAt(t), tolerance, false, out double s, out double w);
				if (!Refine(curve, surface, ref t, ref s, ref w, tolerance))
					continue;
				bool repeated = false;
				foreach (double[] h in hits)
				{
					if (Point3D.Distance(curve.PointAt(h[0]), curve.PointAt(t)) <= tolerance)
					{
						repeated = true;
						break;
					}
				}
				if (!repeated)
					hits.Add(new[] { t, s, w });
			}
			hits.Sort((a, b) => a[0].CompareTo(b[0]));
			return hits;
		}

		/// <summary>The parameter in [t0, t1] where the signed distance of the curve from plane changes sign.</summary>
		static double Bisect(ICurve curve, Plane plane, double t0, double t1, double d0)
		{
			for (int k = 0; k < 60; k++)
			{
				double tm = 0.5 * (t0 + t1);
				double dm = plane.DistanceTo(curve.PointAt(tm));
				if (dm * d0 > 0)
				{
					t0 = tm;
					d0 = dm;
				}
				else
				{
					t1 = tm;
				}
			}
			return 0.5 * (t0 + t1);
		}

		/// <summary>
		/// Newton steps on C(t) - S(s, w) = 0 with derivatives by finite differences, kept inside the
		/// domains; true when the two points end within tolerance.
		/// </summary>
		static bool Refine(ICurve curve, Surface surface, ref double t, ref double s, ref double w, double tolerance)
		{
			Interval dc = curve.Domain, du = surface.DomainU, dv = surface.DomainV;
			double hc = 1e-7 * dc.Length, hu = 1e-7 * du.Length, hv = 1e-7 * dv.Length;
			for (int it = 0; it < 30; it++)
			{
				Point3D c = curve.PointAt(t), p = surface.PointAt(s, w);
				Vector3D r = new Vector3D(p, c);
				if (r.Length <= tolerance * 1e-3)
					break;
				Vector3D ct = Derivative(curve.PointAt(Math.Max(dc.Low, t - hc)), curve.PointAt(Math.Min(dc.High, t + hc)), Math.Min(dc.High, t + hc) - Math.Max(dc.Low, t - hc));
				Vector3D su = Derivative(surface.PointAt(Math.Max(du.Low, s - hu), w), surface.PointAt(Math.Min(du.High, s + hu), w), Math.Min(du.High, s + hu) - Math.Max(du.Low, s - hu));
				Vector3D sv = Derivative(surface.PointAt(s, Math.Max(dv.Low, w - hv)), surface.PointAt(s, Math.Min(dv.High, w + hv)), Math.Min(dv.High, w + hv) - Math.Max(dv.Low, w - hv));
				// Solve [ct, -su, -sv] (dt, ds, dw) = -r by Cramer's rule.
				Vector3D a = ct, b = -1 * su, e = -1 * sv, rhs = -1 * r;
				double det = Vector3D.Dot(a, Vector3D.Cross(b, e));
				if (Math.Abs(det) < 1e-30)
					break;
				double dt = Vector3D.Dot(rhs, Vector3D.Cross(b, e)) / det;
				double ds = Vector3D.Dot(a, Vector3D.Cross(rhs, e)) / det;
				double dw = Vector3D.Dot(a, Vector3D.Cross(b, rhs)) / det;
				t = Math.Max(dc.Low, Math.Min(dc.High, t + dt));
				s = Math.Max(du.Low, Math.Min(du.High, s + ds));
				w = Math.Max(dv.Low, Math.Min(dv.High, w + dw));
			}
			return Point3D.Distance(curve.PointAt(t), surface.PointAt(s, w)) <= tolerance;
		}

		static Vector3D Derivative(Point3D a, Point3D b, double h)
		{
			return new Vector3D(a, b) / h;
		}
	}
}
