/*
 * Holds a two-node edge in the inherited wmd array and supplies geometry over node coordinates
 * fetched through Context2. Instance methods pass wmd with start 0 to static versions that take a
 * start index into any node array. ComputeClosestPoints works on the unbounded lines through two
 * segments. ComputeSegmentDistance and ComputeClippedIntersection clamp its parameters to the
 * segments by re-projecting endpoints with ComputeProjectionDistance, and ComputeIntersection and
 * Intersects add rules for shared nodes. Nested types compare, hash and order edges either with or
 * without regard to direction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Edge4 : PlaceholderCounter
{
	public Edge4()
	{
		wmd = new uint[2];
	}

	public Edge4(Edge4 other)
	{
		wmd = new uint[] { other.GetNode(0u), other.GetNode(1u) };
	}

	/// <summary>
	/// Both slots hold the same node, so HasDistinctNodes returns false for such an edge.
	/// </summary>
	public Edge4(uint node)
	{
		wmd = new uint[] { node, node };
	}

	public Edge4(uint first, uint second)
	{
		wmd = new uint[] { first, second };
	}

	public Edge4(uint[] nodes)
	{
		wmd = new uint[0];
	}

	public Edge4(uint index, IndexedSequence sequence)
	{
		wmd = bti.zsp(index, sequence, 2u);
	}

	public override uint __n0719dec3745e463971945481()
	{
		return (uint)EdgeCounts.NBR_NODES;
	}

	public override uint __n104cabbb3bb0cac1f787e9f9()
	{
		return (uint)EdgeCounts.NBR_NODES;
	}

	public uint FirstNode()
	{
		return wmd[0];
	}

	public uint SecondNode()
	{
		return wmd[1];
	}

	public uint GetNode(uint index)
	{
		return wmd[index];
	}

	public void SetNode(uint index, uint node)
	{
		wmd[index] = node;
	}

	public void GetNodes(ref uint first, ref uint second)
	{
		first = wmd[0];
		second = wmd[1];
	}

	public uint IndexOfNode(uint node)
	{
		// Returns 0 or 1 for the matching slot, or uint.MaxValue when the node is not on the edge.
		return IndexOfNode(node, 0u, wmd);
	}

	public void SortNodes()
	{
		bdz.uvd(0u, 1u, wmd);
	}

	public bool HasDistinctNodes()
	{
		return HasDistinctNodes(0u, wmd);
	}

	public double ComputeSquaredLength(Context2 context)
	{
		return ComputeSquaredLength(context, wmd[0], wmd[1]);
	}

	public double ComputeLength(Context2 context)
	{
		uint first = wmd[0];
		uint second = wmd[1];
		return ComputeLength(context, first, second);
	}

	public void Project(Context2 context, double[] result)
	{
		Project(context, wmd[0], wmd[1], result);
	}

	public void ProjectAuto(Context2 context, double[] result)
	{
		// The result length picks the variant: length 2 uses ProjectHalfLinear, and any other
		// length uses ProjectHalfCubic, both at 0.5.
		if (result.Length == 2)
		{
			ProjectHalfLinear(context, 0u, wmd, result);
			return;
		}
		ProjectHalfCubic(context, 0u, wmd, result);
	}

	public double ComputeRatio(Context2 context, double[] point)
	{
		return ComputeRatio(context, 0u, wmd, point);
	}

	public bool Intersects(Context2 context, Edge4 other, double tolerance, bool relative)
	{
		return Intersects(context, 0u, wmd, other, tolerance, relative);
	}

	public double ComputeDistance(Context2 context, double[] point)
	{
		double parameter = 0d;
		// The parameter along the edge is computed but discarded here.
		return ComputeDistance(context, 0u, wmd, point, ref parameter);
	}

	public double ComputeSegmentDistance(Context2 context, Edge4 other, double[] closest)
	{
		double firstParameter = 0d;
		double secondParameter = 0d;
		return ComputeSegmentDistance(context, 0u, wmd, 0u, other.wmd, ref firstParameter, ref secondParameter, closest);
	}

	public uint NodeCountOf(uint index)
	{
		return (uint)EdgeCounts.NBR_NODES;
	}

	public static bool HasDistinctNodes(uint start, uint[] nodes)
	{
		return nodes[start] != nodes[start + 1u];
	}

	public static uint IndexOfNode(uint node, uint start, uint[] nodes)
	{
		uint index = uint.MaxValue;
		// When both slots hold the node, slot 0 wins.
		if (node == nodes[start])
		{
			index = 0u;
		}
		else if (node == nodes[start + 1u])
		{
			index = 1u;
		}
		return index;
	}

	public static uint FillNodes(uint count, uint row, DenseMatrix matrix, uint position, uint[] nodes)
	{
		// Two entries are written and the advanced position is returned, so calls can chain:
		// position 4 fills 4 and 5 and returns 6.
		nodes[position] = matrix.GetAt(row);
		position++;
		nodes[position] = matrix.GetAt(row + 1u);
		position++;
		return position;
	}

	public static double ComputeSquaredLength(Context2 context, uint first, uint second)
	{
		uint firstIndex = context.aenl(first);
		uint secondIndex = context.aenl(second);
		double result = 0d;
		// The dimension from aeno selects lmk or lml; any other dimension leaves the result at 0.
		if (context.aeno() == 2u)
		{
			result = ContourOps.lmk(secondIndex, context, firstIndex, context);
		}
		else if (context.aeno() == 3u)
		{
			result = ContourOps.lml(secondIndex, context, firstIndex, context);
		}
		return result;
	}

	public static double ComputeLength(Context2 context, uint first, uint second)
	{
		return Math.Sqrt(ComputeSquaredLength(context, first, second));
	}

	public static void Project(Context2 context, uint first, uint second, double[] result)
	{
		uint firstIndex = context.aenl(first);
		ContourOps.llp(context.aenl(second), context, firstIndex, context, 0u, result);
	}

	public static void ProjectHalfLinear(Context2 context, uint start, uint[] nodes, double[] result)
	{
		uint firstIndex = context.aenl(nodes[start]);
		uint secondIndex = context.aenl(nodes[start + 1u]);
		ContourOps.llu(0.5, firstIndex, context, secondIndex, context, 0u, result);
	}

	public static void ProjectHalfCubic(Context2 context, uint start, uint[] nodes, double[] result)
	{
		uint firstIndex = context.aenl(nodes[start]);
		uint secondIndex = context.aenl(nodes[start + 1u]);
		ContourOps.llv(0.5, firstIndex, context, secondIndex, context, 0u, result);
	}

	public static void InterpolateEdge(double parameter, double[] start, double[] end, double[] result)
	{
		// The end nearer to the parameter is passed first, so lmx always receives a value of at
		// most 0.5: parameter 0.8 becomes lmx(0.2, end, start).
		if (parameter < 0.5)
		{
			ContourOps.lmx(parameter, start, end, result);
			return;
		}
		ContourOps.lmx(1d - parameter, end, start, result);
	}

	public static double ComputeRatio(double[] start, double[] end, double[] point)
	{
		double[] direction = new double[start.Length];
		double ratio = double.MaxValue;
		ContourOps.llt(end, start, direction);
		double squaredLength = ArrayCopier.aavs(direction);
		// A zero-length edge yields double.MaxValue instead of dividing by zero.
		if (squaredLength == 0d)
		{
			return ratio;
		}
		// The ratio is measured from whichever end gives the smaller lmz value; measured from the
		// end, 1 is added, so both branches share one scale along the edge.
		if (ContourOps.lmz(start, point) <= ContourOps.lmz(end, point))
		{
			ratio = ContourOps.lnb(point, start, direction) / squaredLength;
		}
		else
		{
			ratio = 1d + ContourOps.lnb(point, end, direction) / squaredLength;
		}
		return ratio;
	}

	public static double ComputeRatio(Context2 context, uint start, uint[] nodes, double[] point)
	{
		double[] startPoint = BufferPool.adim(context.aenl(nodes[start]), (Bounds2)context, 3u);
		double[] endPoint = BufferPool.adim(context.aenl(nodes[start + 1u]), (Bounds2)context, 3u);
		return ComputeRatio(startPoint, endPoint, point);
	}

	public static double ComputeClosestPoints(double[] start1, double[] end1, double[] start2, double[] end2, ref bool parallel, ref double firstParameter, ref double secondParameter)
	{
		double result;
		double[] firstDirection = new double[3];
		double[] secondDirection = new double[3];
		double[] difference = new double[3];
		bool fromFirstEnd = false;
		bool fromSecondEnd = false;
		ContourOps.llt(end1, start1, firstDirection);
		ContourOps.llt(end2, start2, secondDirection);
		ContourOps.llt(secondDirection, firstDirection, difference);
		double firstSquared = ArrayCopier.aavs(firstDirection);
		double secondSquared = ArrayCopier.aavs(secondDirection);
		double differenceSquared = ArrayCopier.aavs(difference);
		// The vectors passed to lnf depend on the direction difference: if it exceeds the shorter
		// direction, the two directions are used; otherwise the longer direction is replaced by
		// the difference. The parallel test scales 1e-24 by the matching squared lengths.
		if (differenceSquared > Math.Min(firstSquared, secondSquared))
		{
			result = ContourOps.lnf(firstDirection, secondDirection);
			parallel = result <= 1e-24 * (firstSquared * secondSquared);
		}
		else if (secondSquared > firstSquared)
		{
			result = ContourOps.lnf(firstDirection, difference);
			parallel = result <= 1e-24 * (firstSquared * differenceSquared);
		}
		else
		{
			result = ContourOps.lnf(secondDirection, difference);
			parallel = result <= 1e-24 * (secondSquared * differenceSquared);
		}
		double startStart = ContourOps.lmz(start1, start2);
		double startEnd = ContourOps.lmz(start1, end2);
		double endStart = ContourOps.lmz(end1, start2);
		double endEnd = ContourOps.lmz(end1, end2);
		// The endpoint pair with the strictly smallest lmz value becomes the origin of difference;
		// any tie falls through to the end-to-end case, and the flags record which segments are
		// measured from their ends.
		if (startStart < startEnd && startStart < endStart && startStart < endEnd)
		{
			ContourOps.llt(start2, start1, difference);
		}
		else if (startEnd < startStart && startEnd < endStart && startEnd < endEnd)
		{
			ContourOps.llt(end2, start1, difference);
			fromSecondEnd = true;
		}
		else if (endStart < startStart && endStart < startEnd && endStart < endEnd)
		{
			ContourOps.llt(start2, end1, difference);
			fromFirstEnd = true;
		}
		else
		{
			ContourOps.llt(end2, end1, difference);
			fromFirstEnd = fromSecondEnd = true;
		}
		if (!parallel)
		{
			// The reciprocal is taken once and serves as the shared denominator for both parameter
			// numerators.
			result = 1d / result;
			double directionsDot = ContourOps.lmw(firstDirection, secondDirection);
			double firstDot = ContourOps.lmw(firstDirection, difference);
			double secondDot = ContourOps.lmw(secondDirection, difference);
			double firstNumerator = secondSquared * firstDot - directionsDot * secondDot;
			double secondNumerator = directionsDot * firstDot - firstSquared * secondDot;
			firstParameter = firstNumerator * result;
			secondParameter = secondNumerator * result;
			// Whichever term has the smaller scaled magnitude is accumulated into difference
			// first.
			if (Math.Abs(firstParameter * firstSquared) <= Math.Abs(secondParameter * secondSquared))
			{
				ContourOps.lma(-firstParameter, 0u, firstDirection, 0u, difference);
				ContourOps.lma(secondParameter, 0u, secondDirection, 0u, difference);
			}
			else
			{
				ContourOps.lma(secondParameter, 0u, secondDirection, 0u, difference);
				ContourOps.lma(-firstParameter, 0u, firstDirection, 0u, difference);
			}
			result = ArrayCopier.aavs(difference);
			// Parameters measured from an end origin are shifted by 1 so that they use the same
			// scale as the start-origin case.
			if (fromFirstEnd)
			{
				firstParameter = firstParameter + 1d;
			}
			if (fromSecondEnd)
			{
				secondParameter = secondParameter + 1d;
			}
		}
		else
		{
			// In the parallel case both parameters become double.MaxValue; the result stays 0 when
			// the two squared lengths are equal, and otherwise is computed against the longer
			// direction.
			firstParameter = secondParameter = double.MaxValue;
			result = 0d;
			if (firstSquared > secondSquared)
			{
				result = ContourOps.lnf(difference, firstDirection) / firstSquared;
			}
			if (secondSquared > firstSquared)
			{
				result = ContourOps.lnf(difference, secondDirection) / secondSquared;
			}
		}
		return result;
	}

	public static double ComputeSegmentDistance(double[] start1, double[] end1, double[] start2, double[] end2, ref double firstParameter, ref double secondParameter, double[] closest)
	{
		bool parallel = false;
		double distance = ComputeClosestPoints(start1, end1, start2, end2, ref parallel, ref firstParameter, ref secondParameter);
		// A first parameter outside [0,1] is clamped, and the matching end of the first segment is
		// re-projected onto the second; a parallel result (MaxValue) clamps to 1.
		if (firstParameter < 0d)
		{
			firstParameter = 0d;
			distance = ComputeProjectionDistance(start2, end2, start1, ref secondParameter);
		}
		else if (firstParameter > 1d)
		{
			firstParameter = 1d;
			distance = ComputeProjectionDistance(start2, end2, end1, ref secondParameter);
		}
		// This check uses <= and >=, so it also runs at exactly 0 or 1, and its re-projection
		// overrides the distance and the first parameter chosen above.
		if (secondParameter <= 0d)
		{
			secondParameter = 0d;
			distance = ComputeProjectionDistance(start1, end1, start2, ref firstParameter);
		}
		else if (secondParameter >= 1d)
		{
			secondParameter = 1d;
			distance = ComputeProjectionDistance(start1, end1, end2, ref firstParameter);
		}
		// closest is filled from the final first parameter, after both clamps.
		InterpolateEdge(firstParameter, start1, end1, closest);
		return distance;
	}

	public static double ComputeSegmentDistance(Context2 context, uint firstStart, uint[] firstNodes, uint secondStart, uint[] secondNodes, ref double firstParameter, ref double secondParameter, double[] closest)
	{
		double[] start1 = BufferPool.adim(context.aenl(firstNodes[firstStart]), (Bounds2)context, 3u);
		double[] end1 = BufferPool.adim(context.aenl(firstNodes[firstStart + 1u]), (Bounds2)context, 3u);
		double[] start2 = BufferPool.adim(context.aenl(secondNodes[secondStart]), (Bounds2)context, 3u);
		double[] end2 = BufferPool.adim(context.aenl(secondNodes[secondStart + 1u]), (Bounds2)context, 3u);
		return ComputeSegmentDistance(start1, end1, start2, end2, ref firstParameter, ref secondParameter, closest);
	}

	public static void ComputeClippedIntersection(double[] start1, double[] end1, double[] start2, double[] end2, ref double firstParameter, ref double secondParameter, double[] point, double tolerance, bool relative, ref double distance, ref bool onFirst, ref bool onSecond, ref bool overlapping)
	{
		double squaredTolerance = tolerance * tolerance;
		double firstTolerance = tolerance;
		double secondTolerance = tolerance;
		bool parallel = false;
		distance = double.MaxValue;
		onFirst = onSecond = overlapping = false;
		double firstLimit = ContourOps.lmz(start1, end1);
		double secondLimit = ContourOps.lmz(start2, end2);
		// In relative mode the limits are each segment's endpoint lmz value times tolerance
		// squared; in absolute mode the limits become tolerance squared, and the parameter
		// tolerances are divided by the square root of lmz, so tolerance 0.1 with lmz 4 gives
		// 0.05.
		if (relative)
		{
			firstLimit *= squaredTolerance;
			secondLimit *= squaredTolerance;
		}
		else
		{
			if (firstLimit == 0d || secondLimit == 0d)
			{
				// In absolute mode a zero-length segment ends the call with both parameters and
				// the distance at double.MaxValue and every flag false.
				firstParameter = secondParameter = double.MaxValue;
				return;
			}
			firstTolerance /= Math.Sqrt(firstLimit);
			secondTolerance /= Math.Sqrt(secondLimit);
			firstLimit = secondLimit = squaredTolerance;
		}
		distance = ComputeClosestPoints(start1, end1, start2, end2, ref parallel, ref firstParameter, ref secondParameter);
		if (firstParameter < 0d)
		{
			firstParameter = 0d;
			distance = ComputeProjectionDistance(start2, end2, start1, ref secondParameter);
		}
		if (firstParameter > 1d)
		{
			firstParameter = 1d;
			distance = ComputeProjectionDistance(start2, end2, end1, ref secondParameter);
		}
		if (secondParameter <= 0d)
		{
			secondParameter = 0d;
			distance = ComputeProjectionDistance(start1, end1, start2, ref firstParameter);
		}
		if (secondParameter >= 1d)
		{
			secondParameter = 1d;
			distance = ComputeProjectionDistance(start1, end1, end2, ref firstParameter);
		}
		InterpolateEdge(firstParameter, start1, end1, point);
		// Each segment is hit when the distance is within its limit and the parameter lies within
		// its tolerance-widened [0,1] window.
		onFirst = distance <= firstLimit && firstParameter >= -firstTolerance && firstParameter <= 1d + firstTolerance;
		onSecond = distance <= secondLimit && secondParameter >= -secondTolerance && secondParameter <= 1d + secondTolerance;
		overlapping = onFirst & onSecond & parallel;
		if (overlapping)
		{
			// For parallel hits, both ends of the second segment are re-projected onto the first,
			// and the two parameters go through bdz.uvd when they are out of order.
			ComputeProjectionDistance(start1, end1, start2, ref firstParameter);
			ComputeProjectionDistance(start1, end1, end2, ref secondParameter);
			if (firstParameter > secondParameter)
			{
				bdz.uvd<double>(ref firstParameter, ref secondParameter);
			}
			// Overlap survives only if the interval reaches more than firstTolerance inside the
			// first edge and is longer than it; with tolerance 0.05, an interval from 0.97 to 1.3
			// fails because 0.97 is not below 0.95.
			overlapping = firstParameter < 1d - firstTolerance && secondParameter > firstTolerance && secondParameter - firstParameter > firstTolerance;
			// The point moves to the start of the overlap, and secondParameter becomes that
			// point's parameter on the second edge.
			InterpolateEdge(firstParameter, start1, end1, point);
			ComputeProjectionDistance(start2, end2, point, ref secondParameter);
		}
	}

	public static void ComputeIntersection(Context2 context, uint start, uint[] nodes, Edge4 other, ref double firstParameter, ref double secondParameter, ref double[] point, double tolerance, bool relative, ref double distance, ref bool onFirst, ref bool onSecond, ref bool overlapping)
	{
		double[] start1 = BufferPool.adim(context.aenl(nodes[start]), (Bounds2)context, 3u);
		double[] end1 = BufferPool.adim(context.aenl(nodes[start + 1u]), (Bounds2)context, 3u);
		double[] start2 = BufferPool.adim(context.aenl(other.GetNode(0u)), (Bounds2)context, 3u);
		double[] end2 = BufferPool.adim(context.aenl(other.GetNode(1u)), (Bounds2)context, 3u);
		// Edges that share both nodes, in either direction, count as no hit; all values are zeroed
		// and point is set to the start1 buffer.
		if (other.IndexOfNode(nodes[start]) != uint.MaxValue && other.IndexOfNode(nodes[start + 1u]) != uint.MaxValue)
		{
			onFirst = onSecond = false;
			firstParameter = secondParameter = distance = 0d;
			point = start1;
			return;
		}
		ComputeClippedIntersection(start1, end1, start2, end2, ref firstParameter, ref secondParameter, point, tolerance, relative, ref distance, ref onFirst, ref onSecond, ref overlapping);
		// A crossing that is not an overlap is dropped when the edges share one node, so edges
		// that only meet at a common vertex do not count, while overlapping edges that share a
		// node still do.
		if (onFirst & onSecond && !overlapping)
		{
			if (other.IndexOfNode(nodes[start]) != uint.MaxValue || other.IndexOfNode(nodes[start + 1u]) != uint.MaxValue)
			{
				onFirst = onSecond = false;
			}
		}
	}

	public static bool Intersects(Context2 context, uint start, uint[] nodes, Edge4 other, double tolerance, bool relative)
	{
		double firstParameter = 0d;
		double secondParameter = 0d;
		double distance = 0d;
		bool onFirst = false;
		bool onSecond = false;
		bool overlapping = false;
		// The point buffer is sized 2 or 3 from aeno, and ComputeIntersection may replace it.
		if (context.aeno() == 2u)
		{
			double[] point = new double[2];
			ComputeIntersection(context, start, nodes, other, ref firstParameter, ref secondParameter, ref point, tolerance, relative, ref distance, ref onFirst, ref onSecond, ref overlapping);
		}
		else
		{
			double[] point = new double[3];
			ComputeIntersection(context, start, nodes, other, ref firstParameter, ref secondParameter, ref point, tolerance, relative, ref distance, ref onFirst, ref onSecond, ref overlapping);
		}
		return onFirst & onSecond;
	}

	public static double ComputeProjectionDistance(double[] start, double[] end, double[] point, ref double parameter)
	{
		double distance;
		double startDistance = ContourOps.lmz(start, point);
		double endDistance = ContourOps.lmz(end, point);
		double[] direction = new double[3];
		double[] offset = new double[3];
		ContourOps.llt(end, start, direction);
		double squaredLength = ArrayCopier.aavs(direction);
		// The offset is taken from the nearer end; from the end it runs end minus point, which is
		// why the normalized parameter is later flipped.
		if (startDistance <= endDistance)
		{
			ContourOps.llt(point, start, offset);
		}
		else
		{
			ContourOps.llt(end, point, offset);
		}
		parameter = ContourOps.lmw(direction, offset);
		// Only a projection strictly inside the segment uses lnf over the squared length;
		// otherwise the nearer endpoint's lmz value is returned with parameter 0 or 1.
		if (parameter > 0d && parameter < squaredLength)
		{
			distance = ContourOps.lnf(direction, offset);
			squaredLength = 1d / squaredLength;
			distance *= squaredLength;
			parameter = parameter * squaredLength;
			if (startDistance > endDistance)
			{
				// A parameter of 0.3 measured from the end becomes 0.7 from the start, and jls is
				// then applied to it with bounds 0 and 1.
				parameter = 1d - parameter;
			}
			MomentMath.jls(ref parameter, 0d, 1d);
		}
		else if (startDistance <= endDistance)
		{
			distance = startDistance;
			parameter = 0d;
		}
		else
		{
			distance = endDistance;
			parameter = 1d;
		}
		return distance;
	}

	public static double ComputeDistance(Context2 context, uint start, uint[] nodes, double[] point, ref double parameter)
	{
		double[] startPoint = BufferPool.adim(context.aenl(nodes[start]), (Bounds2)context, 3u);
		double[] endPoint = BufferPool.adim(context.aenl(nodes[start + 1u]), (Bounds2)context, 3u);
		return ComputeProjectionDistance(startPoint, endPoint, point, ref parameter);
	}

	internal sealed class EdgeOrderEquality
	{
		public EdgeOrderEquality()
		{
		}

		public static bool AreSameOrder(Edge4 first, Edge4 second)
		{
			// True only when both edges list their nodes in the same order.
			return EdgeMatcher.CompareEdges(first, second) == 1;
		}
	}

	internal sealed class EdgeEqualityComparer : IEqualityComparer<Edge4>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Mask;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Count;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Capacity;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Edge4 LastMatch;

		public EdgeEqualityComparer(int size = 8)
		{
			Mask = MomentMath.jmd(size);
			Capacity = Mask + 1;
			Count = 0;
		}

		public void Reset(int size)
		{
			Mask = MomentMath.jmd(size);
			Capacity = Mask + 1;
			Count = 0;
		}

		public bool Equals(Edge4 first, Edge4 second)
		{
			// Any nonzero result counts as equal, so (a,b) and (b,a) match; LastMatch gets the
			// first edge on a match and the second otherwise.
			if (EdgeMatcher.CompareEdges(first, second) != 0)
			{
				LastMatch = first;
				return true;
			}
			LastMatch = second;
			return false;
		}

		/// <summary>
		/// The hash uses the nodes in ascending order, so reversed edges hash to the same bucket,
		/// as Equals calls them equal.
		/// </summary>
		public int GetHashCode(Edge4 edge)
		{
			uint[] ordered = new uint[] { Math.Min(edge.wmd[0], edge.wmd[1]), Math.Max(edge.wmd[0], edge.wmd[1]) };
			return (int)MomentMath.jmc(0u, ordered, (uint)ordered.Length) & Mask;
		}

		public bool Grow()
		{
			// Growth happens once Count exceeds Capacity: capacity 64 becomes 512, and 512 becomes
			// 1024. Mask is updated with it, and Count is left unchanged.
			if (1d < (double)Count / (double)Capacity)
			{
				int size = Capacity;
				if (size < 512)
				{
					size *= 8;
				}
				else
				{
					size *= 2;
				}
				Mask = size - 1;
				Capacity = size;
				return true;
			}
			return false;
		}
	}

	internal sealed class EdgeMatcher
	{
		public EdgeMatcher()
		{
		}

		public static int CompareEdges(bjd first, bjd second)
		{
			uint[] firstNodes = first.wme();
			uint[] secondNodes = second.wme();
			// Returns 1 for the same order, -1 for a reversed match, and 0 otherwise; a degenerate
			// edge (a,a) matched against itself gives 1.
			if (firstNodes[0] == secondNodes[0] && firstNodes[1] == secondNodes[1])
			{
				return 1;
			}
			if (firstNodes[0] == secondNodes[1] && firstNodes[1] == secondNodes[0])
			{
				return -1;
			}
			return 0;
		}
	}

	internal sealed class EdgeLessComparer : IComparer<Edge4>
	{
		public EdgeLessComparer()
		{
		}

		public int CompareDefault(EdgeLessComparer other)
		{
			return 0;
		}

		int IComparer<Edge4>.Compare(Edge4 first, Edge4 second)
		{
			// Equal edges yield 1, as greater ones do, because only IsLess is consulted.
			if (IsLess(first, second))
			{
				return -1;
			}
			return 1;
		}

		public static bool IsLess(Edge4 first, Edge4 second)
		{
			return IsLess(first.wmd, second.wmd);
		}

		public static bool IsLess(uint[] first, uint[] second)
		{
			// Lexicographic order on the first node, then the second; direction matters, so (2,5)
			// and (5,2) differ.
			return first[0] < second[0] || first[0] == second[0] && first[1] < second[1];
		}
	}

	internal sealed class EdgeNormalizedComparer : IComparer<Edge4>
	{
		public EdgeNormalizedComparer()
		{
		}

		public int Compare(Edge4 first, Edge4 second)
		{
			return CompareNormalized(first.wmd, second.wmd);
		}

		public static int CompareNormalized(uint[] first, uint[] second)
		{
			uint firstLow = first[0];
			uint firstHigh = first[1];
			uint secondLow = second[0];
			uint secondHigh = second[1];
			// Each pair is put low-high before comparing; (5,2) against (3,4) compares (2,5) with
			// (3,4) and returns 1 because 2 < 3. Every other case returns -1.
			if (firstLow > firstHigh)
			{
				bdz.uvd<uint>(ref firstLow, ref firstHigh);
			}
			if (secondLow > secondHigh)
			{
				bdz.uvd<uint>(ref secondLow, ref secondHigh);
			}
			if (firstLow < secondLow || firstLow == secondLow && firstHigh < secondHigh)
			{
				return 1;
			}
			return -1;
		}
	}

	public enum EdgeCounts : int
	{
		/// <summary>
		/// NBR_NODES is the value the node-count methods return.
		/// </summary>
		NBR_NODES = 2,
		NBR_BOUNDARIES = 2,
		NBR_EDGES = 1,
	}
}
