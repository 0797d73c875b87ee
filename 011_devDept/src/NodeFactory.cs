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

	/// <summary>
	/// Where the ray from point along (dx, dy) leaves bounds; point is taken to lie inside bounds.
	/// </summary>
	public static PlanePoint CreateBoundaryPoint(BoundingBox2D bounds, PlanePoint point, double dx, double dy)
	{
		double tx = dx > 0.0 ? (bounds.GetMaxX() - point.X) / dx : dx < 0.0 ? (bounds.GetMinX() - point.X) / dx : double.PositiveInfinity;
		double ty = dy > 0.0 ? (bounds.GetMaxY() - point.Y) / dy : dy < 0.0 ? (bounds.GetMinY() - point.Y) / dy : double.PositiveInfinity;
		double t = Math.Min(tx, ty);
		return new PlanePoint(point.X + t * dx, point.Y + t * dy);
	}
}
