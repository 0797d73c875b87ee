/*
 * A two-node line segment element, plus static routines that read node coordinates from a
 * Geometry2 and compute squared length, midpoint, position along the segment, closest approach
 * between segments, and intersection. Each instance method forwards to a static overload that
 * takes an offset and a node array, so the same code also runs on packed arrays that hold many
 * segments. An intersection query flows from Intersects to ComputeIntersection. That solves the
 * infinite-line problem in SolveClosest, clamps the result to the segments with
 * ClosestPointOnSegment, and builds the point with Interpolate. Nested comparers order, hash and
 * match segments by their node ids.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

internal sealed class Segment2 : ElementBase
{
	public enum SegmentCounts
	{
		NBR_NODES = 2,
		NBR_BOUNDARIES = 2,
		NBR_EDGES = 1
	}

	public Segment2()
	{
		this.Nodes = new uint[2];
	}

	public Segment2(Segment2 other)
	{
		this.Nodes = new uint[]
		{
			other.NodeAt(0u),
			other.NodeAt(1u)
		};
	}

	/// <summary>
	/// Builds a degenerate segment whose two ends are the same node, so HasDistinctNodes returns
	/// false for it.
	/// </summary>
	public Segment2(uint node)
	{
		this.Nodes = new uint[]
		{
			node,
			node
		};
	}

	public Segment2(uint first, uint second)
	{
		this.Nodes = new uint[]
		{
			first,
			second
		};
	}

	public Segment2(uint[] nodes)
	{
		this.Nodes = new uint[0];
	}

	public Segment2(uint offset, UIntVector source)
	{
		// Copies two consecutive ids out of source, starting at offset.
		this.Nodes = ArrayHelpers.ReadUintArray(offset, source, 2u);
	}

	public override uint GetVertexCount()
	{
		return Convert.ToUInt32(Segment2.SegmentCounts.NBR_NODES);
	}

	public override uint NodeCountAlt()
	{
		return Convert.ToUInt32(Segment2.SegmentCounts.NBR_NODES);
	}

	public uint FirstNode()
	{
		return this.Nodes[0];
	}

	public uint SecondNode()
	{
		return this.Nodes[1];
	}

	public uint NodeAt(uint index)
	{
		return this.Nodes[(int)index];
	}

	public void SetNodeAt(uint index, uint value)
	{
		this.Nodes[(int)index] = value;
	}

	public void GetNodes(ref uint first, ref uint second)
	{
		first = this.Nodes[0];
		second = this.Nodes[1];
	}

	public uint IndexOf(uint node)
	{
		// Returns 0 or 1 for an endpoint, and uint.MaxValue when the node is not on this segment.
		// Callers test against uint.MaxValue.
		return Segment2.IndexOf(node, 0u, this.Nodes);
	}

	public void Sort()
	{
		ArrayFiller.Swap(0u, 1u, this.Nodes);
	}

	public bool HasDistinctNodes()
	{
		return Segment2.HasDistinctNodes(0u, this.Nodes);
	}

	/// <summary>
	/// Returns the squared length; Norm takes its square root.
	/// </summary>
	public double Measure(Geometry2 geometry)
	{
		return Segment2.Measure(geometry, this.Nodes[0], this.Nodes[1]);
	}

	public double Norm(Geometry2 geometry)
	{
		uint first = this.Nodes[0];
		uint second = this.Nodes[1];
		return Segment2.Norm(geometry, first, second);
	}

	public void Project(Geometry2 geometry, double[] result)
	{
		Segment2.Project(geometry, this.Nodes[0], this.Nodes[1], result);
	}

	public void Evaluate(Geometry2 geometry, double[] result)
	{
		// The buffer length selects the kernel: a two-element buffer gets the 2D midpoint, and any
		// other length gets the 3D one.
		if (result.Length == 2)
		{
			Segment2.ProjectLinear(geometry, 0u, this.Nodes, result);
			return;
		}
		Segment2.ProjectSmooth(geometry, 0u, this.Nodes, result);
	}

	public double Cost(Geometry2 geometry, double[] point)
	{
		return Segment2.Cost(geometry, 0u, this.Nodes, point);
	}

	public bool Intersects(Geometry2 geometry, Segment2 other, double tolerance, bool relative)
	{
		return Segment2.Intersects(geometry, 0u, this.Nodes, other, tolerance, relative);
	}

	public double ClosestPoint(Geometry2 geometry, double[] point)
	{
		double parameter = 0.0;
		return Segment2.ClosestPoint(geometry, 0u, this.Nodes, point, ref parameter);
	}

	public double Overlap(Geometry2 geometry, Segment2 other, double[] point)
	{
		double parameter1 = 0.0;
		double parameter2 = 0.0;
		return Segment2.Overlap(geometry, 0u, this.Nodes, 0u, other.Nodes, ref parameter1, ref parameter2, point);
	}

	public uint NodeLimit(uint index)
	{
		return Convert.ToUInt32(Segment2.SegmentCounts.NBR_NODES);
	}

	/// <summary>
	/// The offset lets this test run on packed arrays, where the segment k starts at index 2k.
	/// </summary>
	public static bool HasDistinctNodes(uint offset, uint[] nodes)
	{
		return nodes[(int)offset] != nodes[(int)offset + 1];
	}

	/// <summary>
	/// The first end is tested first, so a degenerate segment (7,7) gives 0 for node 7.
	/// </summary>
	public static uint IndexOf(uint node, uint offset, uint[] nodes)
	{
		uint index = uint.MaxValue;
		if (node == nodes[(int)offset])
		{
			index = 0u;
		}
		else if (node == nodes[(int)offset + 1])
		{
			index = 1u;
		}
		return index;
	}

	/// <summary>
	/// Writes two consecutive grid values and returns the next free slot. For example, position 4
	/// fills slots 4 and 5 and returns 6, ready for the next segment.
	/// </summary>
	public static uint WriteNodes(uint nodeCount, uint source, PixelGrid grid, uint position, uint[] target)
	{
		target[(int)position] = grid.GetValueAt(source);
		position += 1u;
		target[(int)position] = grid.GetValueAt(source + 1u);
		position += 1u;
		return position;
	}

	/// <summary>
	/// The row count of the geometry is taken as the dimension. Any count other than 2 or 3 returns
	/// 0.0.
	/// </summary>
	public static double Measure(Geometry2 geometry, uint first, uint second)
	{
		uint firstIndex = geometry.ToOffset(first);
		uint secondIndex = geometry.ToOffset(second);
		double result = 0.0;
		if (geometry.GetRows() == 2u)
		{
			result = VectorKernels.DistSquaredPair(secondIndex, geometry, firstIndex, geometry);
		}
		else if (geometry.GetRows() == 3u)
		{
			result = VectorKernels.DistSquaredTriple(secondIndex, geometry, firstIndex, geometry);
		}
		return result;
	}

	public static double Norm(Geometry2 geometry, uint first, uint second)
	{
		return Math.Sqrt(Segment2.Measure(geometry, first, second));
	}

	public static void Project(Geometry2 geometry, uint first, uint second, double[] result)
	{
		uint firstIndex = geometry.ToOffset(first);
		VectorKernels.DiffTriple(geometry.ToOffset(second), geometry, firstIndex, geometry, 0u, result);
	}

	public static void ProjectLinear(Geometry2 geometry, uint offset, uint[] nodes, double[] result)
	{
		uint firstIndex = geometry.ToOffset(nodes[(int)offset]);
		uint secondIndex = geometry.ToOffset(nodes[(int)offset + 1]);
		// A scale of 0.5 on the sum of the two node coordinates gives the segment midpoint.
		VectorKernels.ScaledAddPair(0.5, firstIndex, geometry, secondIndex, geometry, 0u, result);
	}

	public static void ProjectSmooth(Geometry2 geometry, uint offset, uint[] nodes, double[] result)
	{
		uint firstIndex = geometry.ToOffset(nodes[(int)offset]);
		uint secondIndex = geometry.ToOffset(nodes[(int)offset + 1]);
		VectorKernels.ScaledAddTriple(0.5, firstIndex, geometry, secondIndex, geometry, 0u, result);
	}

	public static void Interpolate(double parameter, double[] start, double[] end, double[] result)
	{
		// The point is taken from the endpoint nearer in parameter, with weight parameter or 1 -
		// parameter. For example, 0.8 is computed from the end with weight 0.2, which keeps the
		// factor small.
		if (parameter < 0.5)
		{
			VectorKernels.FmaAll(parameter, start, end, result);
			return;
		}
		VectorKernels.FmaAll(1.0 - parameter, end, start, result);
	}

	/// <summary>
	/// Returns the position of point along the segment as a parameter, measured from whichever
	/// endpoint is nearer. When the end is nearer, the offset from the end is added to 1.0, so both
	/// halves use the same scale where start is 0 and end is 1. A zero-length segment returns
	/// double.MaxValue.
	/// </summary>
	public static double Cost(double[] start, double[] end, double[] point)
	{
		double[] direction = new double[start.Length];
		double result = double.MaxValue;
		VectorKernels.DiffAll(end, start, direction);
		double lengthSquared = VectorMath.SquaredNorm(direction);
		if (lengthSquared == 0.0)
		{
			return result;
		}
		if (VectorKernels.DistSquaredAll(start, point) <= VectorKernels.DistSquaredAll(end, point))
		{
			result = VectorKernels.InterpolateAll(point, start, direction) / lengthSquared;
		}
		else
		{
			result = 1.0 + VectorKernels.InterpolateAll(point, end, direction) / lengthSquared;
		}
		return result;
	}

	public static double Cost(Geometry2 geometry, uint offset, uint[] nodes, double[] point)
	{
		// Three components are always read per node, so this overload expects 3D coordinates in
		// the geometry.
		double[] start = ArrayOps.ExtractSeries(geometry.ToOffset(nodes[(int)offset]), geometry, 3u);
		double[] end = ArrayOps.ExtractSeries(geometry.ToOffset(nodes[(int)offset + 1]), geometry, 3u);
		return Segment2.Cost(start, end, point);
	}

	/// <summary>
	/// Solves for the closest approach of the two infinite lines through the segments. The results
	/// are parameter1 and parameter2, where 0 is the start and 1 is the end, and the returned
	/// squared distance. It sets parallel when the cross measure is below 1e-24 times the product
	/// of the squared lengths. Both parameters come back as double.MaxValue in the parallel case.
	/// </summary>
	public static double SolveClosest(double[] start1, double[] end1, double[] start2, double[] end2, ref bool parallel, ref double parameter1, ref double parameter2)
	{
		double[] direction1 = new double[3];
		double[] direction2 = new double[3];
		double[] offset = new double[3];
		bool shiftFirst = false;
		bool shiftSecond = false;
		VectorKernels.DiffAll(end1, start1, direction1);
		VectorKernels.DiffAll(end2, start2, direction2);
		VectorKernels.DiffAll(direction2, direction1, offset);
		double length1 = VectorMath.SquaredNorm(direction1);
		double length2 = VectorMath.SquaredNorm(direction2);
		double lengthOffset = VectorMath.SquaredNorm(offset);
		double result;
		// Since d1 × (d2 - d1) equals d1 × d2, all three branches compute the same cross product.
		// The branch picks the operand pair with the smaller magnitudes when the directions are
		// nearly equal, which limits cancellation in near-parallel cases.
		if (lengthOffset > System.Math.Min(length1, length2))
		{
			result = VectorKernels.CrossAny(direction1, direction2);
			parallel = (result <= 1E-24 * (length1 * length2));
		}
		else if (length2 > length1)
		{
			result = VectorKernels.CrossAny(direction1, offset);
			parallel = (result <= 1E-24 * (length1 * lengthOffset));
		}
		else
		{
			result = VectorKernels.CrossAny(direction2, offset);
			parallel = (result <= 1E-24 * (length2 * lengthOffset));
		}
		double distance11 = VectorKernels.DistSquaredAll(start1, start2);
		double distance12 = VectorKernels.DistSquaredAll(start1, end2);
		double distance21 = VectorKernels.DistSquaredAll(end1, start2);
		double distance22 = VectorKernels.DistSquaredAll(end1, end2);
		// The offset is anchored at the closest pair of endpoints so the parameters come out
		// small, which aids precision. When an end is used as the anchor, its shift flag is set so
		// the parameter can be moved back to a start-based value later.
		if (distance11 < distance12 && distance11 < distance21 && distance11 < distance22)
		{
			VectorKernels.DiffAll(start2, start1, offset);
		}
		else if (distance12 < distance11 && distance12 < distance21 && distance12 < distance22)
		{
			VectorKernels.DiffAll(end2, start1, offset);
			shiftSecond = true;
		}
		else if (distance21 < distance11 && distance21 < distance12 && distance21 < distance22)
		{
			VectorKernels.DiffAll(start2, end1, offset);
			shiftFirst = true;
		}
		else
		{
			VectorKernels.DiffAll(end2, end1, offset);
			shiftFirst = (shiftSecond = true);
		}
		if (!parallel)
		{
			// The cross measure serves as the determinant of the 2x2 system for the two
			// parameters, and the numerators follow Cramer's rule.
			result = 1.0 / result;
			double dot12 = VectorKernels.DotAll(direction1, direction2);
			double dot1 = VectorKernels.DotAll(direction1, offset);
			double dot2 = VectorKernels.DotAll(direction2, offset);
			double numerator1 = length2 * dot1 - dot12 * dot2;
			double numerator2 = dot12 * dot1 - length1 * dot2;
			parameter1 = numerator1 * result;
			parameter2 = numerator2 * result;
			// Moving the offset by -parameter1·d1 and +parameter2·d2 leaves the gap vector between
			// the two closest points, and its squared norm is the result. The smaller step is
			// applied first to reduce rounding.
			if (Math.Abs(parameter1 * length1) <= Math.Abs(parameter2 * length2))
			{
				VectorKernels.ScaleAddAll(-parameter1, 0u, direction1, 0u, offset);
				VectorKernels.ScaleAddAll(parameter2, 0u, direction2, 0u, offset);
			}
			else
			{
				VectorKernels.ScaleAddAll(parameter2, 0u, direction2, 0u, offset);
				VectorKernels.ScaleAddAll(-parameter1, 0u, direction1, 0u, offset);
			}
			result = VectorMath.SquaredNorm(offset);
			// A parameter measured from an end is converted to one measured from the start by
			// adding 1. For example, -0.3 from end1 becomes 0.7 from start1.
			if (shiftFirst)
			{
				parameter1 += 1.0;
			}
			if (shiftSecond)
			{
				parameter2 += 1.0;
			}
		}
		else
		{
			// For parallel lines, the squared distance from the anchor offset to the longer
			// direction line is used. When both lengths are equal, result stays 0.0.
			parameter2 = (parameter1 = double.MaxValue);
			result = 0.0;
			if (length1 > length2)
			{
				result = VectorKernels.CrossAny(offset, direction1) / length1;
			}
			if (length2 > length1)
			{
				result = VectorKernels.CrossAny(offset, direction2) / length2;
			}
		}
		return result;
	}

	/// <summary>
	/// Clamps the line solution to the two segments. Each out-of-range parameter is pinned to 0 or
	/// 1, and the distance is recomputed from that endpoint to the other segment. For parallel
	/// input, parameter1 arrives as double.MaxValue and is clamped to 1. Projecting end1 then gives
	/// a real parameter2, and the checks on parameter2 follow. point receives the final position on
	/// the first segment.
	/// </summary>
	public static double Overlap(double[] start1, double[] end1, double[] start2, double[] end2, ref double parameter1, ref double parameter2, double[] point)
	{
		bool parallel = false;
		double result = Segment2.SolveClosest(start1, end1, start2, end2, ref parallel, ref parameter1, ref parameter2);
		if (parameter1 < 0.0)
		{
			parameter1 = 0.0;
			result = Segment2.ClosestPointOnSegment(start2, end2, start1, ref parameter2);
		}
		else if (parameter1 > 1.0)
		{
			parameter1 = 1.0;
			result = Segment2.ClosestPointOnSegment(start2, end2, end1, ref parameter2);
		}
		if (parameter2 <= 0.0)
		{
			parameter2 = 0.0;
			result = Segment2.ClosestPointOnSegment(start1, end1, start2, ref parameter1);
		}
		else if (parameter2 >= 1.0)
		{
			parameter2 = 1.0;
			result = Segment2.ClosestPointOnSegment(start1, end1, end2, ref parameter1);
		}
		Segment2.Interpolate(parameter1, start1, end1, point);
		return result;
	}

	public static double Overlap(Geometry2 geometry, uint offset1, uint[] nodes1, uint offset2, uint[] nodes2, ref double parameter1, ref double parameter2, double[] point)
	{
		double[] start1 = ArrayOps.ExtractSeries(geometry.ToOffset(nodes1[(int)offset1]), geometry, 3u);
		double[] end1 = ArrayOps.ExtractSeries(geometry.ToOffset(nodes1[(int)offset1 + 1]), geometry, 3u);
		double[] start2 = ArrayOps.ExtractSeries(geometry.ToOffset(nodes2[(int)offset2]), geometry, 3u);
		double[] end2 = ArrayOps.ExtractSeries(geometry.ToOffset(nodes2[(int)offset2 + 1]), geometry, 3u);
		return Segment2.Overlap(start1, end1, start2, end2, ref parameter1, ref parameter2, point);
	}

	/// <summary>
	/// Tolerance is read in one of two ways. With relative set, it scales each segment's squared
	/// length to give the distance threshold, and it is used directly as the parameter tolerance.
	/// For example, with tolerance 0.01 and squared length 4, the threshold is 4e-4. Otherwise it
	/// is an absolute distance. For example, with tolerance 0.01 and length 2, the threshold is
	/// 1e-4 and the parameter tolerance is 0.005. In absolute mode a zero-length segment returns at
	/// once: the distance and parameters are double.MaxValue and all flags are false.
	/// </summary>
	public static void ComputeIntersection(double[] start1, double[] end1, double[] start2, double[] end2, ref double parameter1, ref double parameter2, double[] point, double tolerance, bool relative, ref double distance, ref bool onFirst, ref bool onSecond, ref bool overlapping)
	{
		double toleranceSquared = tolerance * tolerance;
		double parameterTolerance1 = tolerance;
		double parameterTolerance2 = tolerance;
		bool parallel = false;
		distance = double.MaxValue;
		onFirst = (onSecond = (overlapping = false));
		double threshold1 = VectorKernels.DistSquaredAll(start1, end1);
		double threshold2 = VectorKernels.DistSquaredAll(start2, end2);
		if (relative)
		{
			threshold1 *= toleranceSquared;
			threshold2 *= toleranceSquared;
		}
		else
		{
			if (threshold1 == 0.0 || threshold2 == 0.0)
			{
				parameter1 = (parameter2 = double.MaxValue);
				return;
			}
			parameterTolerance1 /= Math.Sqrt(threshold1);
			parameterTolerance2 /= Math.Sqrt(threshold2);
			threshold1 = (threshold2 = toleranceSquared);
		}
		distance = Segment2.SolveClosest(start1, end1, start2, end2, ref parallel, ref parameter1, ref parameter2);
		// These tests are separate ifs rather than else-if. A clamp on parameter1 can therefore be
		// followed by a clamp on parameter2, and the last recomputed distance wins.
		if (parameter1 < 0.0)
		{
			parameter1 = 0.0;
			distance = Segment2.ClosestPointOnSegment(start2, end2, start1, ref parameter2);
		}
		if (parameter1 > 1.0)
		{
			parameter1 = 1.0;
			distance = Segment2.ClosestPointOnSegment(start2, end2, end1, ref parameter2);
		}
		if (parameter2 <= 0.0)
		{
			parameter2 = 0.0;
			distance = Segment2.ClosestPointOnSegment(start1, end1, start2, ref parameter1);
		}
		if (parameter2 >= 1.0)
		{
			parameter2 = 1.0;
			distance = Segment2.ClosestPointOnSegment(start1, end1, end2, ref parameter1);
		}
		Segment2.Interpolate(parameter1, start1, end1, point);
		onFirst = (distance <= threshold1 && parameter1 >= -parameterTolerance1 && parameter1 <= 1.0 + parameterTolerance1);
		onSecond = (distance <= threshold2 && parameter2 >= -parameterTolerance2 && parameter2 <= 1.0 + parameterTolerance2);
		// Overlap is considered only for parallel segments that are both within tolerance. For
		// these, the parameters are replaced by the projections of start2 and end2 onto the first
		// segment, then sorted. Overlap holds only if that interval overlaps (0, 1) by more than
		// the first segment's parameter tolerance. point becomes the start of the shared part, and
		// parameter2 is its position on the second segment.
		overlapping = (onFirst && onSecond && parallel);
		if (overlapping)
		{
			Segment2.ClosestPointOnSegment(start1, end1, start2, ref parameter1);
			Segment2.ClosestPointOnSegment(start1, end1, end2, ref parameter2);
			if (parameter1 > parameter2)
			{
				ArrayFiller.Swap<double>(ref parameter1, ref parameter2);
			}
			overlapping = (parameter1 < 1.0 - parameterTolerance1 && parameter2 > parameterTolerance1 && parameter2 - parameter1 > parameterTolerance1);
			Segment2.Interpolate(parameter1, start1, end1, point);
			Segment2.ClosestPointOnSegment(start2, end2, point, ref parameter2);
		}
	}

	/// <summary>
	/// Segments that share both nodes are reported as not crossing: the distance and parameters are
	/// zeroed, and point is replaced by the start1 array itself. A hit at a single shared node is
	/// also cleared unless the segments overlap. This way, neighbours meeting at a common node do
	/// not count as intersecting.
	/// </summary>
	public static void Intersects(Geometry2 geometry, uint offset, uint[] nodes, Segment2 other, ref double parameter1, ref double parameter2, ref double[] point, double tolerance, bool relative, ref double distance, ref bool onFirst, ref bool onSecond, ref bool overlapping)
	{
		double[] start1 = ArrayOps.ExtractSeries(geometry.ToOffset(nodes[(int)offset]), geometry, 3u);
		double[] end1 = ArrayOps.ExtractSeries(geometry.ToOffset(nodes[(int)offset + 1]), geometry, 3u);
		double[] start2 = ArrayOps.ExtractSeries(geometry.ToOffset(other.NodeAt(0u)), geometry, 3u);
		double[] end2 = ArrayOps.ExtractSeries(geometry.ToOffset(other.NodeAt(1u)), geometry, 3u);
		if (other.IndexOf(nodes[(int)offset]) != uint.MaxValue && other.IndexOf(nodes[(int)offset + 1]) != uint.MaxValue)
		{
			parameter2 = (parameter1 = (distance = 0.0));
			onFirst = (onSecond = false);
			point = start1;
			return;
		}
		Segment2.ComputeIntersection(start1, end1, start2, end2, ref parameter1, ref parameter2, point, tolerance, relative, ref distance, ref onFirst, ref onSecond, ref overlapping);
		if (onFirst && onSecond && !overlapping && (other.IndexOf(nodes[(int)offset]) != uint.MaxValue || other.IndexOf(nodes[(int)offset + 1]) != uint.MaxValue))
		{
			onFirst = (onSecond = false);
		}
	}

	public static bool Intersects(Geometry2 geometry, uint offset, uint[] nodes, Segment2 other, double tolerance, bool relative)
	{
		bool onSecond = false;
		bool onFirst = false;
		double parameter1 = 0.0;
		double parameter2 = 0.0;
		double distance = 0.0;
		onFirst = (onSecond = false);
		bool overlapping = false;
		if (geometry.GetRows() == 2u)
		{
			double[] point2d = new double[2];
			Segment2.Intersects(geometry, offset, nodes, other, ref parameter1, ref parameter2, ref point2d, tolerance, relative, ref distance, ref onFirst, ref onSecond, ref overlapping);
		}
		else
		{
			double[] point3d = new double[3];
			Segment2.Intersects(geometry, offset, nodes, other, ref parameter1, ref parameter2, ref point3d, tolerance, relative, ref distance, ref onFirst, ref onSecond, ref overlapping);
		}
		// Overlapping segments also count as intersecting, since both flags are set for them. The
		// point buffer size follows the geometry dimension.
		return onFirst && onSecond;
	}

	/// <summary>
	/// Measures from the nearer endpoint, as Cost does. For an interior foot point, the returned
	/// value is the cross measure divided by the squared length. Otherwise it is the squared
	/// distance to the nearer endpoint, with parameter 0 or 1. For example, with start (0,0,0), end
	/// (4,0,0) and point (3,1,0), the end is nearer. The dot product is 4 against a squared length
	/// of 16, giving 0.25 from the end and a parameter of 0.75.
	/// </summary>
	public static double ClosestPointOnSegment(double[] start, double[] end, double[] point, ref double parameter)
	{
		double distanceStart = VectorKernels.DistSquaredAll(start, point);
		double distanceEnd = VectorKernels.DistSquaredAll(end, point);
		double[] direction = new double[3];
		double[] offset = new double[3];
		VectorKernels.DiffAll(end, start, direction);
		double lengthSquared = VectorMath.SquaredNorm(direction);
		double result;
		if (distanceStart <= distanceEnd)
		{
			VectorKernels.DiffAll(point, start, offset);
		}
		else
		{
			VectorKernels.DiffAll(end, point, offset);
		}
		parameter = VectorKernels.DotAll(direction, offset);
		if (parameter > 0.0 && parameter < lengthSquared)
		{
			result = VectorKernels.CrossAny(direction, offset);
			lengthSquared = 1.0 / lengthSquared;
			result *= lengthSquared;
			parameter = parameter * lengthSquared;
			if (distanceStart > distanceEnd)
			{
				parameter = 1.0 - parameter;
			}
			// Clamping keeps rounding from pushing an interior result just outside [0, 1].
			MeshUtilities2.ClampRange(ref parameter, 0.0, 1.0);
		}
		else if (distanceStart <= distanceEnd)
		{
			result = distanceStart;
			parameter = 0.0;
		}
		else
		{
			result = distanceEnd;
			parameter = 1.0;
		}
		return result;
	}

	public static double ClosestPoint(Geometry2 geometry, uint offset, uint[] nodes, double[] point, ref double parameter)
	{
		double[] start = ArrayOps.ExtractSeries(geometry.ToOffset(nodes[(int)offset]), geometry, 3u);
		double[] end = ArrayOps.ExtractSeries(geometry.ToOffset(nodes[(int)offset + 1]), geometry, 3u);
		return Segment2.ClosestPointOnSegment(start, end, point, ref parameter);
	}

	internal sealed class SegmentComparer : IComparer<Segment2>
	{
		public int Compare(Segment2 left, Segment2 right)
		{
			return Segment2.SegmentComparer.CompareEdges(left.Nodes, right.Nodes);
		}

		/// <summary>
		/// Each edge's nodes are taken in ascending order, and it never returns 0. Equal
		/// segments compare as -1 both ways, which breaks the IComparer contract for sorts that
		/// rely on it. The result is 1 when left is smaller, giving descending order.
		/// </summary>
		public static int CompareEdges(uint[] left, uint[] right)
		{
			uint leftFirst = left[0];
			uint leftSecond = left[1];
			uint rightFirst = right[0];
			uint rightSecond = right[1];
			if (leftFirst > leftSecond)
			{
				ArrayFiller.Swap<uint>(ref leftFirst, ref leftSecond);
			}
			if (rightFirst > rightSecond)
			{
				ArrayFiller.Swap<uint>(ref rightFirst, ref rightSecond);
			}
			if (leftFirst < rightFirst || (leftFirst == rightFirst && leftSecond < rightSecond))
			{
				return 1;
			}
			return -1;
		}
	}

	internal sealed class SegmentEqualityComparer : IEqualityComparer<Segment2>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Mask;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Count;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Capacity;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Segment2 LastItem;

		/// <summary>
		/// Capacity is always Mask + 1, so a hash masked with Mask falls in 0 to Capacity - 1.
		/// </summary>
		public SegmentEqualityComparer(int capacity = 8)
		{
			this.Mask = MeshUtilities2.NextPow2Minus1(capacity);
			this.Capacity = this.Mask + 1;
			this.Count = 0;
		}

		public void Reset(int capacity)
		{
			this.Mask = MeshUtilities2.NextPow2Minus1(capacity);
			this.Capacity = this.Mask + 1;
			this.Count = 0;
		}

		/// <summary>
		/// A segment matches in either orientation, so (3,5) equals (5,3). LastItem records left on
		/// a match and right otherwise.
		/// </summary>
		public bool Equals(Segment2 left, Segment2 right)
		{
			if (Segment2.SegmentMatcher.MatchSegments(left, right) != 0)
			{
				this.LastItem = left;
				return true;
			}
			this.LastItem = right;
			return false;
		}

		public int GetHashCode(Segment2 segment)
		{
			return (int)MeshUtilities2.SumHashes(0u, segment.Nodes, (uint)segment.Nodes.Length) & this.Mask;
		}

		/// <summary>
		/// Grows once Count exceeds Capacity: by a factor of 8 below 512, and by a factor of 2 from
		/// 512 up. For example, 8 becomes 64, and 512 becomes 1024. Count is only ever set to 0 in
		/// this class, so it must be maintained by the caller.
		/// </summary>
		public bool Grow()
		{
			if (1.0 < (double)this.Count / (double)this.Capacity)
			{
				int size = this.Capacity;
				if (size < 512)
				{
					size <<= 3;
				}
				else
				{
					size <<= 1;
				}
				this.Mask = size - 1;
				this.Capacity = size;
				return true;
			}
			return false;
		}
	}

	internal sealed class LessSegmentComparer : IComparer<Segment2>
	{
		public int CompareWith(Segment2.LessSegmentComparer other)
		{
			return 0;
		}

		/// <summary>
		/// Compares the stored node order lexicographically, without normalising it. Equal segments
		/// return 1, and (2,1) and (1,2) are ordered as different segments.
		/// </summary>
		int IComparer<Segment2>.Compare(Segment2 left, Segment2 right)
		{
			if (Segment2.LessSegmentComparer.IsLess(left, right))
			{
				return -1;
			}
			return 1;
		}

		public static bool IsLess(Segment2 left, Segment2 right)
		{
			return Segment2.LessSegmentComparer.IsLessArray(left.Nodes, right.Nodes);
		}

		public static bool IsLessArray(uint[] left, uint[] right)
		{
			return left[0] < right[0] || (left[0] == right[0] && left[1] < right[1]);
		}
	}

	internal sealed class SegmentMatcher
	{
		/// <summary>
		/// Only the first two indices are read. The result is 1 for the same order, -1 for reversed
		/// order, and 0 otherwise. A degenerate pair such as (4,4) and (4,4) returns 1, since the
		/// same-order test runs first.
		/// </summary>
		public static int MatchSegments(ElementBase first, ElementBase second)
		{
			uint[] firstNodes = first.GetIndices();
			uint[] secondNodes = second.GetIndices();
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

	internal sealed class SegmentEquality
	{
		/// <summary>
		/// Unlike SegmentEqualityComparer, this treats reversed segments as different.
		/// </summary>
		public static bool AreSame(Segment2 first, Segment2 second)
		{
			return Segment2.SegmentMatcher.MatchSegments(first, second) == 1;
		}
	}
}
