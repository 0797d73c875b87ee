/*
 * Static 2D vector helpers for perpendiculars, cross products, distances, angles, interpolation
 * and clamped segment projection. The orientation tests all take the sign of (b - a) × (c - a),
 * which is positive when c lies counterclockwise of the ray from a through b. The tolerant forms
 * accept values within 1e-08 of zero, or b and c coinciding. The wedge test combines two of them.
 */
using System;

internal sealed class PlanarOps : Vector2
{
	private PlanarOps(int value) : base(value)
	{
	}

	/// <summary>
	/// Returns (-y, x), which is v rotated a quarter turn counterclockwise.
	/// </summary>
	public static Vector2 Negate<Real>(Vector2 v)
	{
		return new Vector2(-v.GetY(), v.GetX());
	}

	/// <summary>
	/// Applies the same quarter-turn rotation, then passes the result to Vector2.Normalize before
	/// returning it.
	/// </summary>
	public static Vector2 NegatedCopy(Vector2 v)
	{
		Vector2 result = new Vector2(-v.GetY(), v.GetX());
		Vector2.Normalize(result);
		return result;
	}

	/// <summary>
	/// Z component of the 3D cross product. For example, (1,0) and (0,1) give 1, and swapping them
	/// gives -1.
	/// </summary>
	public static double CrossProduct(Vector2 a, Vector2 b)
	{
		return a.GetX() * b.GetY() - a.GetY() * b.GetX();
	}

	public static double SquaredDistance(Vector2 a, Vector2 b)
	{
		Vector2 delta = Vector2.Subtract(b, a);
		return Vector2.Dot(delta, delta);
	}

	/// <summary>
	/// Direction angle in radians from one point to the other, taken from Math.Atan2, in the range
	/// -π to π.
	/// </summary>
	public static double DirectionAngle(Vector2 from, Vector2 to)
	{
		return Math.Atan2(to.GetY() - from.GetY(), to.GetX() - from.GetX());
	}

	public static Vector2 Midpoint(Vector2 a, Vector2 b)
	{
		return new Vector2((a.GetX() + b.GetX()) / 2d, (a.GetY() + b.GetY()) / 2d);
	}

	public static Vector2 PolarOffset(double radius, Vector2 center, double angle)
	{
		return new Vector2(center.GetX() + radius * Math.Cos(angle), center.GetY() + radius * Math.Sin(angle));
	}

	public static Vector2 Interpolate(Vector2 a, Vector2 b, double t)
	{
		Vector2 step = Vector2.Scale(Vector2.Subtract(b, a), t);
		return Vector2.Add(a, step);
	}

	/// <summary>
	/// Clamps using the raw dot product instead of the parameter t, so no division happens until
	/// both ends are ruled out. A zero-length segment gives projection 0 and returns start.
	/// Example: start (0,0), end (2,0) and point (1,5) give projection 2, lengthSquared 4, t 0.5
	/// and result (1,0).
	/// </summary>
	public static Vector2 ProjectOntoSegment(Vector2 start, Vector2 end, Vector2 point)
	{
		Vector2 direction = Vector2.Subtract(end, start);
		double projection = Vector2.Dot(Vector2.Subtract(point, start), direction);
		if (projection < 1e-08)
		{
			return start;
		}
		double lengthSquared = Vector2.Dot(direction, direction);
		// Beyond the far end the end argument itself is returned, as start is before the near end.
		if (lengthSquared < projection + 1e-08)
		{
			return end;
		}
		double t = projection / lengthSquared;
		Vector2 offset = Vector2.Scale(direction, t);
		return Vector2.Add(start, offset);
	}

	public static bool IsLeftOf(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.GetX() - a.GetX()) * (c.GetY() - a.GetY()) - (b.GetY() - a.GetY()) * (c.GetX() - a.GetX()) > 0d;
	}

	public static bool IsLeftOrOn(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.GetX() - a.GetX()) * (c.GetY() - a.GetY()) - (b.GetY() - a.GetY()) * (c.GetX() - a.GetX()) >= 0d;
	}

	public static bool IsLeftOrOnEdge(Vector2 a, Vector2 b, Vector2 c)
	{
		// c counts as left of or on the line when the determinant exceeds -1e-08, or when b and c
		// coincide within 1e-08.
		return Vector2.AreEqualWithTolerance(b, c, 1e-08) || (b.GetX() - a.GetX()) * (c.GetY() - a.GetY()) - (b.GetY() - a.GetY()) * (c.GetX() - a.GetX()) > -1e-08;
	}

	public static bool IsRightOrOn(Vector2 a, Vector2 b, Vector2 c)
	{
		return Vector2.AreEqualWithTolerance(b, c, 1e-08) || (b.GetX() - a.GetX()) * (c.GetY() - a.GetY()) - (b.GetY() - a.GetY()) * (c.GetX() - a.GetX()) < 1e-08;
	}

	/// <summary>
	/// The wedge is bounded by rays from apex through first and second. The sign of orientation
	/// picks the side: when positive, point must be left of or on apex→first and right of or on
	/// apex→second.
	/// </summary>
	public static bool IsInsideWedge(Vector2 apex, Vector2 first, Vector2 second, double orientation, Vector2 point)
	{
		if (orientation > 0d)
		{
			return IsLeftOrOnEdge(apex, first, point) && IsRightOrOn(apex, second, point);
		}
		return IsRightOrOn(apex, first, point) && IsLeftOrOnEdge(apex, second, point);
	}
}
