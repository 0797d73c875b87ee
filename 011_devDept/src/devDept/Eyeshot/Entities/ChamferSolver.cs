using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// The plane geometry of fillets between two lines.
	/// </summary>
	internal static class ChamferSolver
	{
		/// <summary>
		/// Where the line through (ax, ay), (bx, by) meets the line through (cx, cy), (dx, dy):
		/// result[1] and result[2] get the crossing point and result[0] is 1; parallel lines leave
		/// the point alone and set result[0] to 0.
		/// </summary>
		internal static void IntersectLines(double ax, double ay, double bx, double by, double cx, double cy, double dx, double dy, ref double[] result)
		{
			if (Segment2D.IntersectionLine(new Segment2D(ax, ay, bx, by), new Segment2D(cx, cy, dx, dy), out Point2D p))
			{
				result[0] = 1;
				result[1] = p.X;
				result[2] = p.Y;
			}
			else
			{
				result[0] = 0;
			}
		}
	}
}
