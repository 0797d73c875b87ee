using System;

/// <summary>
/// Point tests shared by the planar polygon and mesh helpers.
/// </summary>
internal static class NodeFactory
{
	/// <summary>
	/// True when point lies within tolerance of the segment from start to end (ends included).
	/// </summary>
	public static bool IsOnSegment(PlanePoint start, PlanePoint end, PlanePoint point, double tolerance)
	{
		double dx = end.X - start.X, dy = end.Y - start.Y;
		double lengthSquared = dx * dx + dy * dy;
		double t = 0.0;
		if (lengthSquared > 0.0)
		{
			t = Math.Max(0.0, Math.Min(1.0, ((point.X - start.X) * dx + (point.Y - start.Y) * dy) / lengthSquared));
		}
		double ex = start.X + t * dx - point.X, ey = start.Y + t * dy - point.Y;
		return ex * ex + ey * ey <= tolerance * tolerance;
	}
}
