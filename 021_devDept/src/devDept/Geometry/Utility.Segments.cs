using System;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Number of straight segments that follow an arc of the given radius and angle within the chordal
		/// deviation, each spanning no more than maxAngle.
		/// </summary>
		public static int NumberOfSegments(double radius, double angle, double deviation, double maxAngle)
		{
			double step = maxAngle;
			if (radius > 0 && deviation > 0 && deviation < radius)
				step = Math.Min(step, 2 * Math.Acos(1 - deviation / radius));
			if (step <= 0)
				return 1;
			return Math.Max(1, (int)Math.Ceiling(Math.Abs(angle) / step));
		}
	}
}
