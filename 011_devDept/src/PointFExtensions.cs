/*
 * Extension helpers for PointF: copying a point and checking neither coordinate is NaN.
 */
using System.Drawing;

internal static class PointFExtensions
{
	public static PointF Clone(this PointF point)
	{
		return new PointF(point.X, point.Y);
	}

	public static bool IsValid(this PointF point)
	{
		return !float.IsNaN(point.X) && !float.IsNaN(point.Y);
	}
}
