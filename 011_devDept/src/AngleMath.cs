using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Geometry;

internal sealed class AngleMath
{
	public AngleMath()
	{
	}
	public static double LinearTolerance = 1e-05;
	public static double GetPi()
	{
		return Math.PI;
	}
	public static double GetTwoPi()
	{
		return 2d * GetPi();
	}
	public static bool AreEqual(double first, double second)
	{
		return Math.Abs(first - second) < 1e-08;
	}
	public static bool AreWithin(double first, double second, double tolerance)
	{
		return Math.Abs(first - second) < tolerance;
	}
	/// <summary>
	/// Uses the root whose sign avoids cancellation, then gets the other from the product c / a.
	/// For example, a=1, b=-3, c=2, discriminant=1 gives 2 and then 1. A negative discriminant
	/// gives NaN, and a zero first root makes the second NaN or infinite.
	/// </summary>
	public static Tuple<double, double> SolveQuadratic(double a, double b, double c, double discriminant)
	{
		double root = Math.Sqrt(discriminant);
		double twoA = 2d * a;
		double first;
		if (b < 0d)
		{
			first = (-b + root) / twoA;
		}
		else
		{
			first = (-b - root) / twoA;
		}
		double second = c / a / first;
		return Tuple.Create(first, second);
	}
	/// <summary>
	/// An open contour returns uint.MaxValue past its last vertex, while a closed one wraps to 0.
	/// </summary>
	public static uint NextIndex(uint index, Contour contour)
	{
		if (!contour.IsClosed() && index == contour.VertexCount() - 1u)
		{
			return uint.MaxValue;
		}
		if (index == contour.VertexCount() - 1u)
		{
			return 0u;
		}
		return index + 1u;
	}
	/// <summary>
	/// Always wraps, with no open or closed test.
	/// </summary>
	public static uint NextIndex(uint index, List<BulgedSegment> segments)
	{
		if ((long)index == segments.Count - 1)
		{
			return 0u;
		}
		return index + 1u;
	}
	/// <summary>
	/// The index after index on the contour, wrapping past the last vertex to 0 whether the contour
	/// is closed or not: the start of the segment that ends there.
	/// </summary>
	public static uint WrapIndex(uint index, Contour contour)
	{
		if (index == contour.VertexCount() - 1u)
		{
			return 0u;
		}
		return index + 1u;
	}
	public static uint PreviousIndex(uint index, Contour contour)
	{
		if (!contour.IsClosed() && index == 0u)
		{
			return uint.MaxValue;
		}
		if (index == 0u)
		{
			return contour.VertexCount() - 1u;
		}
		return index - 1u;
	}
	public static bool IsInRange(double min, double value, double max)
	{
		// Both ends are widened by 1e-08.
		return value + 1e-08 > min && value < max + 1e-08;
	}
	public static Tuple<double, double> OrderPair(double first, double second)
	{
		return Tuple.Create(Math.Min(first, second), Math.Max(first, second));
	}
	internal static void SwapEndpoints(TriangulationSample sample)
	{
		double lower = sample.lower;
		sample.lower = sample.upper;
		sample.upper = lower;
	}
	internal static void SwapEndpoints(Arc2 arc)
	{
		Vector2 row = arc.RowBuffer;
		arc.RowBuffer = arc.ColumnBuffer;
		arc.ColumnBuffer = row;
	}
	public static void SwapAt(ref Contour contour, List<Contour> contours, int index)
	{
		Contour current = contour;
		contour = contours[index];
		contours[index] = current;
	}
	/// <summary>
	/// Values already in [0, 2π] are returned unchanged, so 2π stays 2π; others map into [0, 2π).
	/// For example, -π/2 gives 3π/2 and 7π gives π.
	/// </summary>
	public static double NormalizeAngle(double angle)
	{
		if (angle >= 0d && angle <= GetTwoPi())
		{
			return angle;
		}
		return angle - Math.Floor(angle / GetTwoPi()) * GetTwoPi();
	}
	/// <summary>
	/// A negative sweep is handled by swapping the ends so the arc is always read counterclockwise.
	/// </summary>
	public static bool IsAngleBetween(double start, double sweep, double angle)
	{
		double end = start + sweep;
		if (sweep < 0d)
		{
			return IsAngleInArc(end, start, angle);
		}
		return IsAngleInArc(start, end, angle);
	}
	/// <summary>
	/// The result lies in (-π, π]; going from 6.0 to 0.2 radians gives about 0.483, not -5.8.
	/// </summary>
	public static double AngleDelta(double from, double to)
	{
		double delta = NormalizeAngle(to - from);
		if (delta > GetPi())
		{
			delta -= GetTwoPi();
		}
		return delta;
	}
	/// <summary>
	/// Measures counterclockwise from start to end, with 1e-08 slack at end. When start and end
	/// coincide modulo 2π, only angles at start match.
	/// </summary>
	public static bool IsAngleInArc(double start, double end, double angle)
	{
		double span = NormalizeAngle(end - start);
		return NormalizeAngle(angle - start) < span + 1e-08;
	}
}
