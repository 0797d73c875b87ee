using System.Collections.Generic;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// The points without those equal (within the tolerance) to the one before, with the
		/// indices the points kept have in <paramref name="points"/>.
		/// </summary>
		public static T[] RemoveDuplicates<T>(IList<T> points, out IList<int> indices, double tolerance = 0) where T : Point2D
		{
			List<T> result = new List<T>(points.Count);
			List<int> kept = new List<int>(points.Count);
			for (int i = 0; i < points.Count; i++)
			{
				T p = points[i];
				if (result.Count > 0)
				{
					T last = result[result.Count - 1];
					bool same = last is Point3D a && p is Point3D b ? Point3D.AreEqual(a, b, tolerance) : Point2D.AreEqual(last, p, tolerance);
					if (same)
						continue;
				}
				result.Add(p);
				kept.Add(i);
			}
			indices = kept;
			return result.ToArray();
		}
	}
}
