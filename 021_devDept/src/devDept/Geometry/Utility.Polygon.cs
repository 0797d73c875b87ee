using System.Collections.Generic;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>True when the profile has at least three points and its last point repeats its first.</summary>
		public static bool IsClosedProfile(IList<Point2D> points)
		{
			return points.Count > 2 && points[0].Equals(points[points.Count - 1]);
		}

		/// <summary>
		/// Tells whether a polygon, taken on the XY plane, is convex: every turn between consecutive
		/// edges goes the same way. A closing point equal to the first one is allowed.
		/// </summary>
		public static bool IsPolygonConvex<T>(IList<T> points) where T : Point2D
		{
			int n = points.Count;
			if (n > 1 && points[0].X == points[n - 1].X && points[0].Y == points[n - 1].Y)
				n--;
			if (n < 3)
				return false;

			int sign = 0;
			for (int i = 0; i < n; i++)
			{
				Point2D a = points[i], b = points[(i + 1) % n], c = points[(i + 2) % n];
				double cross = (b.X - a.X) * (c.Y - b.Y) - (b.Y - a.Y) * (c.X - b.X);
				if (cross == 0)
					continue;
				int s = cross > 0 ? 1 : -1;
				if (sign == 0)
					sign = s;
				else if (s != sign)
					return false;
			}
			return sign != 0;
		}
	}
}
