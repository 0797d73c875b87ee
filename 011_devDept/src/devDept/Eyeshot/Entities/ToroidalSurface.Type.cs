using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class ToroidalSurface
	{
		/// <summary>
		/// The kind of torus the two radii make: Donut when the tube stays off the axis (major radius larger
		/// than the minor), Vortex when it just touches the axis, Apple when it crosses it (outer part), Lemon
		/// for a negative major radius (the inner part of a torus whose tube crosses the axis).
		/// </summary>
		public static torusType IdentifyType(double majorRadius, double minorRadius)
		{
			double tolerance = Utility.TOL6 * Math.Max(1, Math.Abs(minorRadius));

			if (majorRadius < 0)
				return torusType.Lemon;

			if (Math.Abs(majorRadius - minorRadius) <= tolerance)
				return torusType.Vortex;

			return majorRadius > minorRadius ? torusType.Donut : torusType.Apple;
		}
	}
}
