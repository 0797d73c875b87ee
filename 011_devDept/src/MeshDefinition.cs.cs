/*
 * Sorts ParamHit values by how close their Buffer point lies to a fixed reference point, nearest
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
internal sealed class DistanceComparer : IComparer<ParamHit>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Vector2 reference;
	public DistanceComparer(Vector2 point)
	{
		reference = point;
	}
	public int ZeroOffset(DistanceComparer other)
	{
		return 0;
	}
	public double SquaredDistance(Vector2 from, Vector2 to)
	{
		Vector2 delta = Vector2.Subtract(to, from);
		// The squared length gives the same order as the true distance without a square root.
		return Vector2.Dot(delta, delta);
	}
	/// <summary>
	/// For example, with the reference at (0,0), buffers (3,4) and (1,1) give 25 and 2, so y sorts
	/// first. If either distance is NaN, both tests fail and the result is 0.
	/// </summary>
	public int Compare(ParamHit x, ParamHit y)
	{
		double first = SquaredDistance(x.Buffer, reference);
		double second = SquaredDistance(y.Buffer, reference);
		if (first < second)
		{
			return -1;
		}
		if (first > second)
		{
			return 1;
		}
		return 0;
	}
}
