using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>The side at v low when it shrinks to one point (a pole); null otherwise.</summary>
		internal Point3D bottomEdge => PoleSide(false, false);

		/// <summary>The side at v high when it shrinks to one point (a pole); null otherwise.</summary>
		internal Point3D topEdge => PoleSide(false, true);

		/// <summary>The side at u low when it shrinks to one point (a pole); null otherwise.</summary>
		internal Point3D leftEdge => PoleSide(true, false);

		/// <summary>The side at u high when it shrinks to one point (a pole); null otherwise.</summary>
		internal Point3D rightEdge => PoleSide(true, true);

		/// <summary>
		/// The point a side of the domain shrinks to when all its control points coincide (a
		/// pole); null when the side is a true curve. alongV and high pick the side as in
		/// <see cref="BoundaryCurve"/>.
		/// </summary>
		private Point3D PoleSide(bool alongV, bool high)
		{
			int count = alongV ? CountV() : CountU();
			Point4D first = alongV ? aejc[high ? LastIndexU() : 0, 0] : aejc[0, high ? LastIndexV() : 0];
			for (int k = 1; k < count; k++)
			{
				if (!SamePoint(first, alongV ? aejc[high ? LastIndexU() : 0, k] : aejc[k, high ? LastIndexV() : 0]))
					return null;
			}
			return first.Euclid;
		}

		/// <summary>True when u is the U limit given, within a relative tolerance of the U domain.</summary>
		internal bool IsAtLimitU(double u, double limit)
		{
			return Utility.AreRelativelyEqual(u, limit, DomainU.Length);
		}

		/// <summary>True when v is the V limit given, within a relative tolerance of the V domain.</summary>
		internal bool IsAtLimitV(double v, double limit)
		{
			return Utility.AreRelativelyEqual(v, limit, DomainV.Length);
		}

		/// <summary>The size of the parameter domain: U length by V length.</summary>
		internal Size2D DomainSize()
		{
			return new Size2D(DomainU.Length, DomainV.Length);
		}

		/// <summary>
		/// The size of the box of the end points of the boundaries (in the parameter plane), and
		/// that box's area.
		/// </summary>
		internal static Size2D BoundariesBoxSize(IList<ICurve> boundaries, out double area)
		{
			List<Point2D> points = new List<Point2D>(2 * boundaries.Count);
			foreach (ICurve boundary in boundaries)
			{
				points.Add(boundary.StartPoint);
				points.Add(boundary.EndPoint);
			}
			Utility.ComputeBoundingRect(points, out Point2D min, out Point2D max);
			Size2D size = new Size2D(max.X - min.X, max.Y - min.Y);
			area = size.X * size.Y;
			return size;
		}

		/// <summary>
		/// True when point lies within tol of a side of the surface (the sides at v low, u high,
		/// v high, u low, in this order); uv is then its parameters on that side.
		/// </summary>
		internal bool LiesOnSide(Point3D point, double tol, out Point2D uv)
		{
			Interval du = DomainU, dv = DomainV;
			bool[] alongV = { false, true, false, true }, high = { false, true, true, false };
			for (int k = 0; k < 4; k++)
			{
				Curve side = BoundaryCurve(alongV[k], high[k]);
				if (!side.Project(point, out double t) || Point3D.Distance(side.PointAt(t), point) > tol)
					continue;
				double fixedParam = alongV[k] ? (high[k] ? du.High : du.Low) : (high[k] ? dv.High : dv.Low);
				uv = alongV[k] ? new Point2D(fixedParam, t) : new Point2D(t, fixedParam);
				return true;
			}
			uv = null;
			return false;
		}

		/// <summary>
		/// Newton steps (see <see cref="PointInversion(Point3D, double, out double, out double)"/>)
		/// from the parameters (u, v) given towards the surface point nearest to point; extend
		/// lets the steps leave the domain. offset goes from the point found to point; derivativeU
		/// and derivativeV are the first derivatives there, tangent as in
		/// <see cref="PointInversion(Point3D, double, out double, out double, out Vector2D)"/>.
		/// False when the steps stopped on a singular point.
		/// </summary>
		internal bool RefinePointInversion(Point3D point, ref double u, ref double v, bool extend, out Vector3D offset, out Vector3D derivativeU, out Vector3D derivativeV, out Vector2D tangent)
		{
			bool converged = RefineInversion(point, ref u, ref v, !extend);
			PointAt(u, v, out Point3D found, out derivativeU, out derivativeV, out Vector3D _);
			offset = new Vector3D(found, point);
			tangent = PoleTangent(u, v);
			return converged;
		}

		/// <summary>
		/// <see cref="PointInversion(Point3D, double, out double, out double)"/> that also gives,
		/// when the point found sits on a pole, the direction of that shrunk side in the parameter
		/// plane (along which the parameters all map to the pole); else tangent is null.
		/// </summary>
		public bool PointInversion(Point3D p, double tol, out double u, out double v, out Vector2D tangent)
		{
			bool found = PointInversion(p, tol, out u, out v);
			tangent = PoleTangent(u, v);
			return found;
		}

		/// <summary>
		/// The direction of the pole side that (u, v) lies on: (1, 0) at a shrunk v limit, (0, 1)
		/// at a shrunk u limit; null off the poles.
		/// </summary>
		private Vector2D PoleTangent(double u, double v)
		{
			Interval dv = DomainV, du = DomainU;
			if (IsAtLimitV(v, dv.Low) && bottomEdge != null || IsAtLimitV(v, dv.High) && topEdge != null)
				return new Vector2D(1, 0);
			if (IsAtLimitU(u, du.Low) && leftEdge != null || IsAtLimitU(u, du.High) && rightEdge != null)
				return new Vector2D(0, 1);
			return null;
		}

		/// <summary>The parameters (uv.X, uv.Y) of the surface point nearest to point; true when within tol.</summary>
		public bool Project(Point3D point, double tol, out Point2D uv)
		{
			return PointInversion(point, tol, out uv);
		}

		/// <summary>
		/// The whole domain as trimming region (see <see cref="Untrim"/>); the tolerances are
		/// those the sides would be tessellated with, unused by the exact sides.
		/// </summary>
		internal Region RectangleRegion(double chordalError, double angularTolerance)
		{
			return DomainRegion();
		}

		/// <summary>
		/// The rectangle (min, max) of the parameter plane as trimming region, run
		/// counter-clockwise, each side lifted onto the surface within chordalError.
		/// </summary>
		internal Region RectangleRegion(Point2D min, Point2D max, double chordalError, double angularTolerance)
		{
			Point3D[] corners = { new Point3D(min.X, min.Y, 0), new Point3D(max.X, min.Y, 0), new Point3D(max.X, max.Y, 0), new Point3D(min.X, max.Y, 0) };
			List<ICurve> sides = new List<ICurve>(4);
			for (int i = 0; i < 4; i++)
			{
				TrimCurve side = new Curve(1, corners[i], corners[(i + 1) % 4]).CreateTrimCurve(null, i);
				side.Edge = LiftCurve(side, chordalError);
				side.OwnerSurface = this;
				sides.Add(side);
			}
			return new Region(new ICurve[] { new CompositeCurve(sides) }, Plane.XY);
		}
	}
}
