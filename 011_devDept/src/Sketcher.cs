/*
 * A binary subdivision tree over a rectangle in a two-parameter domain, with FirstInterval along U
 * and SecondInterval along V. Each region holds four GridEdge sides. Split cuts a region at one
 * coordinate, splits the two sides it crosses and creates a middle edge that becomes a side of
 * both children, so neighbouring regions share edge objects. The query methods walk the tree
 * recursively, left child first.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

#region SplitRegion
internal sealed class SplitRegion {
	public SplitRegion Left;
	public SplitRegion Right;
	public Interval FirstInterval;
	public Interval SecondInterval;
	public GridEdge BottomEdge;
	public GridEdge RightEdge;
	public GridEdge TopEdge;
	public GridEdge LeftEdge;
	public AxisKind SplitDirection;
	/// <summary>
	/// Split copies this flag to both children, so it must be set before splitting for the children
	/// to inherit it.
	/// </summary>
	public bool? TrimFlag;

	protected SplitRegion(Interval first, Interval second, GridEdge bottom, GridEdge right, GridEdge top, GridEdge left) {
		if (first.IsDecreasing || second.IsDecreasing)
			throw new Exception(StringResources.Resolve(922909398));
		FirstInterval = first;
		SecondInterval = second;
		BottomEdge = bottom;
		RightEdge = right;
		TopEdge = top;
		LeftEdge = left;
	}

	public SplitRegion(Interval first, Interval second) {
		if (first.IsDecreasing || second.IsDecreasing)
			throw new Exception();
		FirstInterval = first;
		SecondInterval = second;
		// BottomEdge lies at second.High and TopEdge at second.Low. Each later edge receives
		// endpoints from edges built before it, so the order of these four lines matters.
		BottomEdge = new GridEdge(first, second.High, AxisKind.U, null, null);
		RightEdge = new GridEdge(second, first.High, AxisKind.V, null, BottomEdge.EndEndpoint);
		TopEdge = new GridEdge(first, second.Low, AxisKind.U, null, RightEdge.StartEndpoint);
		LeftEdge = new GridEdge(second, first.Low, AxisKind.V, TopEdge.StartEndpoint, BottomEdge.StartEndpoint);
	}

	public bool IsLeaf() {
		return Left == null;
	}

	public double GetSplitCoordinate() {
		// Left's interval ends at the value that was passed to Split. On a leaf this throws,
		// because Left is null.
		return (SplitDirection != AxisKind.U) ? Left.SecondInterval.High : Left.FirstInterval.High;
	}

	public void Split(AxisKind direction, double value) {
		double eps = 1e-12;

		SplitDirection = direction;
		if (SplitDirection == AxisKind.U) {
			// Cuts within 1e-12 of either end are rejected. For example, splitting FirstInterval
			// [0, 1] at 0.25 gives children [0, 0.25] and [0.25, 1].
			if (Math.Abs(value - FirstInterval.Low) <= eps || Math.Abs(FirstInterval.High - value) <= eps)
				throw new ArgumentException(StringResources.Resolve(922909352));

			GridEdge bottomLeft, bottomRight;
			BottomEdge.Split(value, out bottomLeft, out bottomRight);

			GridEdge topLeft, topRight;
			TopEdge.Split(value, out topLeft, out topRight);

			GridEdge middle;
			// The middle edge spans LeftEdge's range. It is the right side of the left child and
			// the left side of the right child.
			middle = new GridEdge(LeftEdge.Span, value, AxisKind.V, topLeft.EndEndpoint, bottomLeft.EndEndpoint);
			Left = new SplitRegion(new Interval(FirstInterval.Low, value), SecondInterval, bottomLeft, middle, topLeft, LeftEdge);
			Right = new SplitRegion(new Interval(value, FirstInterval.High), SecondInterval, bottomRight, RightEdge, topRight, middle);
		} else {
			if (Math.Abs(value - SecondInterval.Low) <= eps || Math.Abs(SecondInterval.High - value) <= eps)
				throw new ArgumentException(StringResources.Resolve(922909352));

			GridEdge leftLower, leftUpper;
			LeftEdge.Split(value, out leftLower, out leftUpper);

			GridEdge rightLower, rightUpper;
			RightEdge.Split(value, out rightLower, out rightUpper);

			GridEdge middle;
			// Along V, the left child takes the low part of SecondInterval. The middle edge is its
			// BottomEdge and also the right child's TopEdge.
			middle = new GridEdge(TopEdge.Span, value, AxisKind.U, leftLower.EndEndpoint, rightLower.EndEndpoint);
			Left = new SplitRegion(FirstInterval, new Interval(SecondInterval.Low, value), middle, rightLower, TopEdge, leftLower);
			Right = new SplitRegion(FirstInterval, new Interval(value, SecondInterval.High), BottomEdge, rightUpper, middle, leftUpper);
		}
		Left.TrimFlag = TrimFlag;
		Right.TrimFlag = TrimFlag;
	}

	void GetLeaves(SplitRegion region, List<SplitRegion> leaves) {
		if (region.IsLeaf()) {
			leaves.Add(region);
			return;
		}

		GetLeaves(region.Left, leaves);
		GetLeaves(region.Right, leaves);
	}

	public SplitRegion[] GetLeaves() {
		List<SplitRegion> list = new List<SplitRegion>();

		GetLeaves(this, list);

		return list.ToArray();
	}

	public int CountLeaves() {
		if (IsLeaf()) return 1;
		return Left.CountLeaves() + Right.CountLeaves();
	}

	/// <summary>
	/// Collects endpoints in the order bottom, right, top, left, using a different CollectEndpoints
	/// flag pair for each side.
	/// </summary>
	public QuadNode2[] GetBoundarySegments() {
		List<QuadNode2> list = new List<QuadNode2>();
		list.AddRange(BottomEdge.CollectEndpoints(false, false));
		list.AddRange(RightEdge.CollectEndpoints(true, true));
		list.AddRange(TopEdge.CollectEndpoints(true, true));
		list.AddRange(LeftEdge.CollectEndpoints(true, false));

		return list.ToArray();
	}

	/// <summary>
	/// An in-order walk. Each node's split line is the middle edge made by its Split, reached as
	/// Left.RightEdge after a U split or Left.BottomEdge after a V split.
	/// </summary>
	static void GetLines(SplitRegion region, List<Line> lines) {
		if (region.IsLeaf())
			return;

		if (region.SplitDirection == AxisKind.U) {
			GetLines(region.Left, lines);
			lines.Add(region.Left.RightEdge.ToLine());
			GetLines(region.Right, lines);
		} else {
			GetLines(region.Left, lines);
			lines.Add(region.Left.BottomEdge.ToLine());
			GetLines(region.Right, lines);
		}
	}

	/// <summary>
	/// The outer left and top sides come first, then the interior split lines, then the right and
	/// bottom sides.
	/// </summary>
	public Line[] GetLines() {
		List<Line> list = new List<Line>();
		list.Add(LeftEdge.ToLine());
		list.Add(TopEdge.ToLine());
		GetLines(this, list);
		list.Add(RightEdge.ToLine());
		list.Add(BottomEdge.ToLine());

		return list.ToArray();
	}

	static void GetEdgeVertices(SplitRegion region, List<GridEdge> edges) {
		if (region.IsLeaf())
			return;

		if (region.SplitDirection == AxisKind.U) {
			GetEdgeVertices(region.Left, edges);
			// Follows the same walk as GetLines, but adds the GridEdge.GetLeaves result of each
			// split line.
			edges.AddRange(region.Left.RightEdge.GetLeaves());
			GetEdgeVertices(region.Right, edges);
		} else {
			GetEdgeVertices(region.Left, edges);
			edges.AddRange(region.Left.BottomEdge.GetLeaves());
			GetEdgeVertices(region.Right, edges);
		}
	}

	public GridEdge[] GetEdgeVertices() {
		List<GridEdge> list = new List<GridEdge>();
		list.AddRange(LeftEdge.GetLeaves());
		list.AddRange(TopEdge.GetLeaves());
		GetEdgeVertices(this, list);
		list.AddRange(RightEdge.GetLeaves());
		list.AddRange(BottomEdge.GetLeaves());

		return list.ToArray();
	}

	static void GetTrimmedSegments(SplitRegion region, List<QuadNode2> points) {
		if (region.IsLeaf())
			return;

		QuadNode2[] pts = (region.SplitDirection == AxisKind.V) ? region.Left.BottomEdge.CollectEndpoints(true, false) : region.Left.RightEdge.CollectEndpoints(true, false);

		// Drops the last endpoint of each split line; when no endpoints are returned, Take(-1)
		// yields nothing.
		points.AddRange(pts.Take(pts.Length - 1));

		GetTrimmedSegments(region.Left, points);
		GetTrimmedSegments(region.Right, points);
	}

	public QuadNode2[] GetTrimmedSegments() {
		List<QuadNode2> list = new List<QuadNode2>();
		list.AddRange(BottomEdge.CollectEndpoints(false, false));
		list.AddRange(RightEdge.CollectEndpoints(true, true));
		list.AddRange(TopEdge.CollectEndpoints(true, true));
		list.AddRange(LeftEdge.CollectEndpoints(true, false));
		// Drops the final boundary endpoint before split-line endpoints are appended in pre-order.
		list.RemoveAt(list.Count - 1);

		GetTrimmedSegments(this, list);

		return list.ToArray();
	}

	static void GetParameterSamples(SplitRegion region, AxisKind direction, List<double> samples, double tolerance) {
		if (region.IsLeaf())
			return;

		if (region.SplitDirection == direction) {
			double coordinate = region.GetSplitCoordinate();

			int index = samples.BinarySearch(coordinate);

			if (index < 0) {
				index = ~index;

				// A coordinate already in the list makes BinarySearch non-negative and is skipped.
				// Otherwise the entries at index-1 and index+1, where their bounds tests pass, are
				// compared within tolerance before the coordinate is inserted.
				if (!((index > 1) && (Math.Abs(samples[index - 1] - coordinate) < tolerance)) &&
						!((index < samples.Count - 1) && (Math.Abs(samples[index + 1] - coordinate) < tolerance)))
					samples.Insert(index, coordinate);
			}
		}

		GetParameterSamples(region.Left, direction, samples, tolerance);
		GetParameterSamples(region.Right, direction, samples, tolerance);
	}

	public double[] GetParameterSamples(AxisKind direction) {
		Interval interval = (direction == AxisKind.U) ? FirstInterval : SecondInterval;

		List<double> samples = new List<double>();
		samples.Add(interval.Low);
		// Example: [0, 1] is split along U at 0.5, and then its left child at 0.25. Samples grow
		// from [0] to [0, 0.5], then to [0, 0.25, 0.5], and High makes them [0, 0.25, 0.5, 1].
		GetParameterSamples(this, direction, samples, 1e-12);
		samples.Add(interval.High);
		return samples.ToArray();
	}

}
#endregion //SplitRegion

#region ElementRecord3
#endregion //ElementRecord3
