/*
 * Four independent numeric helpers that share no state. The first applies one plane rotation per
 * step to symmetric 2×2 matrices held in three strided arrays. The second runs one shifted sweep
 * over an array holding four interleaved values per index. The third orders objects by a selected
 * key, and the fourth is a recursive farthest-point polyline simplification over Eyeshot points.
 * Both array routines use 1-based positions made relative by their offset arguments, so an offset
 * names the array slot of the first element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Geometry;

internal sealed class Buffer2
{
	public Buffer2()
	{
	}
	/// <summary>
	/// For each step, treats (x, z, y) as the symmetric matrix [[x, z], [z, y]] and replaces it
	/// with R·A·Rᵀ, where R = [[c, s], [-s, c]] and c and s are read from the cosine and sine
	/// arrays. Matrix elements advance by stride and rotation values by rotationStride,
	/// independently of each other.
	/// </summary>
	public void ApplyRotations(int count, ref double[] x, int xOffset, ref double[] y, int yOffset, ref double[] z, int zOffset, int stride, double[] cosines, int cosOffset, double[] sines, int sinOffset, int rotationStride)
	{
		// The -1 makes position 1 land on the offset slot, so with xOffset = 0 and count = 1 the
		// method writes x[0].
		int xBase = -1 + xOffset;
		int yBase = -1 + yOffset;
		int zBase = -1 + zOffset;
		int cosBase = -1 + cosOffset;
		int sinBase = -1 + sinOffset;
		int index = 1;
		int rotationIndex = 1;
		for (int step = 1; step <= count; step++)
		{
			double xValue = x[index + xBase];
			double yValue = y[index + yBase];
			double zValue = z[index + zBase];
			double cos = cosines[rotationIndex + cosBase];
			double sin = sines[rotationIndex + sinBase];
			// Expanding the products gives x' = c²x + s²y + 2csz, y' = s²x + c²y − 2csz and z' =
			// (c² − s²)z + cs(y − x). For example, c = 0 and s = 1 swap x and y and negate z.
			double sinZ = sin * zValue;
			double cosZ = cos * zValue;
			double cosZMinusSinX = cosZ - sin * xValue;
			double cosZPlusSinY = cosZ + sin * yValue;
			double cosXPlusSinZ = cos * xValue + sinZ;
			double cosYMinusSinZ = cos * yValue - sinZ;
			x[index + xBase] = cos * cosXPlusSinZ + sin * cosZPlusSinY;
			y[index + yBase] = cos * cosYMinusSinZ - sin * cosZMinusSinX;
			z[index + zBase] = cos * cosZPlusSinY - sin * cosXPlusSinZ;
			index += stride;
			rotationIndex += rotationStride;
		}
	}
}



internal sealed class RandomFactory
{
	public RandomFactory()
	{
	}
	/// <summary>
	/// Transforms one run of an array with four interleaved values per index. pingPong (0 or 1)
	/// selects which interleaved pair is read and which is written. The method subtracts shift on
	/// each step and reports the smallest d seen and the last three d values through the ref
	/// outputs.
	/// </summary>
	public void SolveSweep(int first, int last, ref double[] z, int zOffset, int pingPong, double shift, ref double minD, ref double minD1, ref double minD2, ref double dN, ref double dN1, ref double dN2, bool ieee)
	{
		int zBase = -1 + zOffset;
		// With last − first ≤ 1 nothing is written, and none of the ref outputs are assigned.
		if (last - first - 1 <= 0)
		{
			return;
		}
		// j4 addresses the four-slot group for first. Adding pingPong shifts the reads to the
		// other interleaved pair.
		int j4 = 4 * first + pingPong - 3;
		int j4p2;
		double ratio;
		double minE = z[j4 + 4 + zBase];
		double d = z[j4 + zBase] - shift;
		minD = d;
		minD1 = -z[j4 + zBase];
		// The ieee branch divides without checking the sign of d. The other branch stops as soon
		// as d turns negative.
		if (ieee)
		{
			if (pingPong == 0)
			{
				// Each step writes a new value d + e and then scales d and e by ratio. For
				// example, with d = 2, e = 1, next value 3 and shift 0.5, the new value is 3,
				// ratio is 1, d becomes 1.5 and the new e is 1.
				for (j4 = 4 * first; j4 <= 4 * (last - 3); j4 += 4)
				{
					z[j4 - 2 + zBase] = d + z[j4 - 1 + zBase];
					ratio = z[j4 + 1 + zBase] / z[j4 - 2 + zBase];
					d = d * ratio - shift;
					minD = Math.Min(minD, d);
					z[j4 + zBase] = z[j4 - 1 + zBase] * ratio;
					minE = Math.Min(z[j4 + zBase], minE);
				}
			}
			else
			{
				for (j4 = 4 * first; j4 <= 4 * (last - 3); j4 += 4)
				{
					z[j4 - 3 + zBase] = d + z[j4 + zBase];
					ratio = z[j4 + 2 + zBase] / z[j4 - 3 + zBase];
					d = d * ratio - shift;
					minD = Math.Min(minD, d);
					z[j4 - 1 + zBase] = z[j4 + zBase] * ratio;
					minE = Math.Min(z[j4 - 1 + zBase], minE);
				}
			}
			// The last two steps are unrolled so that dN2, dN1 and dN, and the running minimums
			// minD2 and minD1, can be captured at those points.
			dN2 = d;
			minD2 = minD;
			j4 = 4 * (last - 2) - pingPong;
			j4p2 = j4 + 2 * pingPong - 1;
			z[j4 - 2 + zBase] = dN2 + z[j4p2 + zBase];
			z[j4 + zBase] = z[j4p2 + 2 + zBase] * (z[j4p2 + zBase] / z[j4 - 2 + zBase]);
			dN1 = z[j4p2 + 2 + zBase] * (dN2 / z[j4 - 2 + zBase]) - shift;
			minD = Math.Min(minD, dN1);
			minD1 = minD;
			j4 += 4;
			j4p2 = j4 + 2 * pingPong - 1;
			z[j4 - 2 + zBase] = dN1 + z[j4p2 + zBase];
			z[j4 + zBase] = z[j4p2 + 2 + zBase] * (z[j4p2 + zBase] / z[j4 - 2 + zBase]);
			dN = z[j4p2 + 2 + zBase] * (dN1 / z[j4 - 2 + zBase]) - shift;
			minD = Math.Min(minD, dN);
		}
		else
		{
			if (pingPong == 0)
			{
				for (j4 = 4 * first; j4 <= 4 * (last - 3); j4 += 4)
				{
					z[j4 - 2 + zBase] = d + z[j4 - 1 + zBase];
					// If d goes negative, the method returns after storing only the sum, so dN,
					// dN1 and dN2 keep whatever values they had on entry.
					if (d < 0d)
					{
						return;
					}
					z[j4 + zBase] = z[j4 + 1 + zBase] * (z[j4 - 1 + zBase] / z[j4 - 2 + zBase]);
					d = z[j4 + 1 + zBase] * (d / z[j4 - 2 + zBase]) - shift;
					minD = Math.Min(minD, d);
					minE = Math.Min(minE, z[j4 + zBase]);
				}
			}
			else
			{
				for (j4 = 4 * first; j4 <= 4 * (last - 3); j4 += 4)
				{
					z[j4 - 3 + zBase] = d + z[j4 + zBase];
					if (d < 0d)
					{
						return;
					}
					z[j4 - 1 + zBase] = z[j4 + 2 + zBase] * (z[j4 + zBase] / z[j4 - 3 + zBase]);
					d = z[j4 + 2 + zBase] * (d / z[j4 - 3 + zBase]) - shift;
					minD = Math.Min(minD, d);
					minE = Math.Min(minE, z[j4 - 1 + zBase]);
				}
			}
			dN2 = d;
			minD2 = minD;
			j4 = 4 * (last - 2) - pingPong;
			j4p2 = j4 + 2 * pingPong - 1;
			z[j4 - 2 + zBase] = dN2 + z[j4p2 + zBase];
			if (dN2 < 0d)
			{
				return;
			}
			z[j4 + zBase] = z[j4p2 + 2 + zBase] * (z[j4p2 + zBase] / z[j4 - 2 + zBase]);
			dN1 = z[j4p2 + 2 + zBase] * (dN2 / z[j4 - 2 + zBase]) - shift;
			minD = Math.Min(minD, dN1);
			minD1 = minD;
			j4 += 4;
			j4p2 = j4 + 2 * pingPong - 1;
			z[j4 - 2 + zBase] = dN1 + z[j4p2 + zBase];
			if (dN1 < 0d)
			{
				return;
			}
			z[j4 + zBase] = z[j4p2 + 2 + zBase] * (z[j4p2 + zBase] / z[j4 - 2 + zBase]);
			dN = z[j4p2 + 2 + zBase] * (dN1 / z[j4 - 2 + zBase]) - shift;
			minD = Math.Min(minD, dN);
		}
		// Stores the final d and the smallest e found in the slots just past the run.
		z[j4 + 2 + zBase] = dN;
		z[4 * last - pingPong + zBase] = minE;
	}
}

/// <summary>
/// Compares objects by the key the selector extracts, using Comparer&lt;T1&gt;.Default when no
/// comparer is given.
/// </summary>
internal sealed class LookupTable<T0, T1> : IComparer<T0>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Func<T0, T1> keySelector;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly IComparer<T1> keyComparer;
	public LookupTable(Func<T0, T1> selector) : this(selector, null)
	{
	}
	public LookupTable(Func<T0, T1> selector, IComparer<T1> comparer)
	{
		keyComparer = comparer ?? Comparer<T1>.Default;
		keySelector = selector;
	}
	public int Compare(T0 x, T0 y)
	{
		// Null sorts before any non-null value, and the selector is never called with null.
		if ((object)x == null && (object)y == null)
		{
			return 0;
		}
		if ((object)x == null)
		{
			return -1;
		}
		if ((object)y == null)
		{
			return 1;
		}
		return keyComparer.Compare(keySelector(x), keySelector(y));
	}
}

internal sealed class PolylineSimplifier
{
	public PolylineSimplifier()
	{
	}
	/// <summary>
	/// Finds the point in [start, end) farthest from the chord start–end. If that distance exceeds
	/// tolerance, it records the point and recurses on both halves. Indices are appended in the
	/// order they are found, not sorted, and start and end themselves are never added.
	/// </summary>
	private static void SimplifyRange<T>(IList<T> points, int start, int end, double tolerance, List<int> keptIndices) where T : Point2D
	{
		double maxDistance = 0d;
		int farthest = 0;
		// When T is a Point3D type the points are cast so that distance uses all three
		// coordinates.
		if (typeof(Point3D).IsAssignableFrom(typeof(T)))
		{
			for (int index = start; index < end; index++)
			{
				double distance = DistanceToSegment3D(points[start] as Point3D, points[end] as Point3D, points[index] as Point3D);
				if (distance > maxDistance)
				{
					maxDistance = distance;
					farthest = index;
				}
			}
		}
		else
		{
			for (int index = start; index < end; index++)
			{
				double distance = DistanceToSegment2D(points[start], points[end], points[index]);
				if (distance > maxDistance)
				{
					maxDistance = distance;
					farthest = index;
				}
			}
		}
		// farthest stays 0 unless some point lies strictly farther than 0 from the chord.
		if (maxDistance > tolerance && farthest != 0)
		{
			keptIndices.Add(farthest);
			SimplifyRange<T>(points, start, farthest, tolerance, keptIndices);
			SimplifyRange<T>(points, farthest, end, tolerance, keptIndices);
		}
	}
	/// <summary>
	/// Returns the distance from point to the position Segment3D.PointAt gives for the parameter
	/// that ClosestPointTo returns.
	/// </summary>
	private static double DistanceToSegment3D(Point3D start, Point3D end, Point3D point)
	{
		Segment3D segment = new Segment3D(start, end);
		double parameter = segment.ClosestPointTo(point);
		Point3D closest = segment.PointAt(parameter);
		return point.DistanceTo(closest);
	}
	private static double DistanceToSegment2D(Point2D start, Point2D end, Point2D point)
	{
		Segment2D segment = new Segment2D(start, end);
		double parameter = segment.ClosestPointTo(point);
		Point2D closest = segment.PointAt(parameter);
		return point.DistanceTo(closest);
	}
}


