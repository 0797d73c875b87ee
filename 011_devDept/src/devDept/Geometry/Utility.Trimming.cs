using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>Relative tolerance: a factor of a length, a size or a squared distance, as <see cref="alsn"/>.</summary>
		internal const double RelativeTolerance = alsn;

		/// <summary>True when value equals target within <see cref="alsn"/> of length (a domain length, say).</summary>
		internal static bool AreRelativelyEqual(double value, double target, double length)
		{
			return Math.Abs(value - target) <= length * alsn;
		}

		/// <summary>
		/// A plane through the points: the contour plane of <see cref="GetContourPlane"/> (Newell's
		/// normal, the last point joined to the first); for points on one line, a plane holding that
		/// line.
		/// </summary>
		internal static Plane FitPlane(IList<Point3D> points)
		{
			Plane plane = GetContourPlane(points);
			if (plane != null)
				return plane;
			Vector3D direction = new Vector3D(points[0], points[points.Count - 1]);
			Vector3D normal = Vector3D.Cross(direction, Math.Abs(direction.Z) < 0.9 * direction.Length ? Vector3D.AxisZ : Vector3D.AxisX);
			normal.Normalize();
			return new Plane(points[0], normal);
		}

		/// <summary>The curves that are not (the same objects as) any of excluded, in their order.</summary>
		internal static ICurve[] CurvesExcept(ICurve[] curves, IList<ICurve> excluded)
		{
			List<ICurve> kept = new List<ICurve>(curves.Length);
			foreach (ICurve curve in curves)
			{
				if (!excluded.Contains(curve))
					kept.Add(curve);
			}
			return kept.ToArray();
		}

		/// <summary>True when the angular domain spans a full turn, within <see cref="alsn"/> of it.</summary>
		internal static bool SpansFullTurn(Interval domain)
		{
			return Math.Abs(domain.Length - 2 * Math.PI) <= 2 * Math.PI * alsn;
		}
	}
}
