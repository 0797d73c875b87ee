using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// True when samples evenly spaced points of the curve (ends included) all lie within tol of
		/// the surface.
		/// </summary>
		public bool IsCurveOnSurface(ICurve curve, double tol, int samples)
		{
			Interval domain = curve.Domain;
			for (int i = 0; i < samples; i++)
			{
				Point3D p = curve.PointAt(domain.ParameterAt(samples > 1 ? (double)i / (samples - 1) : 0.5));
				if (!Project(p, tol, false, out _, out _))
					return false;
			}
			return true;
		}

		/// <summary>
		/// The 3D curve the trim runs along on the surface: the trim, evenly split until the chords
		/// between its mapped points stay within tol of the mapped midpoints, as a polyline curve of
		/// degree 1 through the mapped points.
		/// </summary>
		public ICurve LiftCurve(ICurve trim, double tol)
		{
			Interval domain = trim.Domain;
			List<Point3D> points = null;
			for (int n = 8; n <= 1024; n *= 2)
			{
				points = new List<Point3D>(n + 1);
				bool within = true;
				Point3D previous = null;
				for (int i = 0; i <= n; i++)
				{
					Point3D uv = trim.PointAt(domain.ParameterAt((double)i / n));
					Point3D p = PointAt(uv.X, uv.Y);
					if (previous != null && within)
					{
						Point3D mid = trim.PointAt(domain.ParameterAt((i - 0.5) / n));
						Point3D onSurface = PointAt(mid.X, mid.Y);
						Point3D chordMid = new Point3D((previous.X + p.X) / 2, (previous.Y + p.Y) / 2, (previous.Z + p.Z) / 2);
						within = Point3D.Distance(onSurface, chordMid) <= tol;
					}
					points.Add(p);
					previous = p;
				}
				if (within)
					break;
			}
			return new Curve(1, points);
		}

		/// <summary>
		/// True when a curve, moved by transformation (when not null), is inside the frustum or
		/// crosses it: its tessellation, or 64 chords when it has none, is clipped by the planes.
		/// </summary>
		internal static bool SplineCurveIntersectFrustum(Plane[] frustum, Transformation transformation, Entity curve)
		{
			Point3D[] points = curve.Vertices;
			if (points == null || points.Length < 2)
			{
				ICurve c = (ICurve)curve;
				Interval domain = c.Domain;
				points = new Point3D[65];
				for (int i = 0; i <= 64; i++)
					points[i] = c.PointAt(domain.ParameterAt(i / 64.0));
			}
			Point3D previous = null;
			foreach (Point3D vertex in points)
			{
				Point3D p = transformation != null ? transformation * vertex : vertex;
				// A chord is tested as a triangle with two equal corners.
				if (previous != null && UtilityEx.InsideOrCrossingFrustum(previous, p, p, frustum))
					return true;
				previous = p;
			}
			return false;
		}
	}
}
