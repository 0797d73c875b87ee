/*
 * Treats two points on a circle as equal when their angles differ by less than a tolerance scaled
 * by the radius given at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;

internal sealed class PointOnCircleAngleComparer : IEqualityComparer<PointOnCircle>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double radius;

	public PointOnCircleAngleComparer(double radius)
	{
		this.radius = radius;
	}

	public bool Equals(PointOnCircle first, PointOnCircle second)
	{
		double difference = Math.Abs(first.Angle - second.Angle);
		// Since arc length is radius times angle, this requires an arc gap under 1E-06. For radius
		// 10 the angle tolerance is 1E-07.
		if (difference < 1E-06 / radius)
		{
			return true;
		}
		// Angles a full turn apart, such as 0 and 2π, also count as equal.
		return Math.Abs(difference - 6.2831853071795862) < 1E-12;
	}

	public int GetHashCode(PointOnCircle point)
	{
		// The constant hash sends every lookup through Equals.
		return 0;
	}
}
