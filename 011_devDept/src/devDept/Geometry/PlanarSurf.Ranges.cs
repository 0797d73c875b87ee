using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class PlanarSurf
	{
		// Points taken on each curve span when measuring boundaries.
		private const int RangeSamples = 16;

		/// <summary>
		/// Span of the boundary curves along the plane normal: the lowest and highest signed
		/// distance of their points from the plane.
		/// </summary>
		internal static void GetProjectionRange(Plane plane, IList<ICurve> boundaries, out Interval range)
		{
			GetSpan(boundaries, plane.Origin, plane.AxisZ, 1, out double low, out double high);

			range = low <= high ? new Interval(low, high) : new Interval(0, 0);
		}

		/// <summary>
		/// Extent of the boundary curves along an extrusion direction, in multiples of it, from the
		/// profile: a surface profile + s * direction with s in range holds every boundary point.
		/// The margin is the share of the length to add to keep the loops inside. False when there
		/// are no boundary points, the direction is zero or the span is empty.
		/// </summary>
		internal static bool GetExtrusionRange(IList<ICurve> boundaries, ICurve profile, Vector3D direction, out Interval range, out Vector3D projectionDirection, out double margin)
		{
			range = new Interval(0, 0);
			projectionDirection = new Vector3D();
			margin = 0.1;

			double lengthSquared = direction.LengthSquared;
			if (lengthSquared == 0 || profile == null)
				return false;

			projectionDirection = direction * (1 / Math.Sqrt(lengthSquared));
			Point3D reference = profile.StartPoint;

			GetSpan(boundaries, reference, direction, lengthSquared, out double boundaryLow, out double boundaryHigh);

			if (boundaryLow > boundaryHigh)
				return false;

			// A boundary point c(u) + s * direction measures s plus the profile's own spread along
			// the direction, so the span is widened by that spread.
			GetSpan(new ICurve[] { profile }, reference, direction, lengthSquared, out double profileLow, out double profileHigh);

			range = new Interval(boundaryLow - profileHigh, boundaryHigh - profileLow);

			return range.Length > 0;
		}

		/// <summary>
		/// Lowest and highest measure of the curves' sample points along the axis from the origin,
		/// divided by divisor; low above high when there are no points.
		/// </summary>
		private static void GetSpan(IList<ICurve> curves, Point3D origin, Vector3D axis, double divisor, out double low, out double high)
		{
			low = double.MaxValue;
			high = double.MinValue;
			foreach (Point3D p in SamplePoints(curves))
			{
				double t = Vector3D.Dot(new Vector3D(origin, p), axis) / divisor;
				low = Math.Min(low, t);
				high = Math.Max(high, t);
			}
		}

		private static IEnumerable<Point3D> SamplePoints(IList<ICurve> curves)
		{
			if (curves == null)
				yield break;

			foreach (ICurve curve in curves)
			{
				if (curve == null)
					continue;

				Interval domain = curve.Domain;
				for (int i = 0; i <= RangeSamples; i++)
					yield return curve.PointAt(domain.t0 + domain.Length * i / RangeSamples);
			}
		}
	}
}
