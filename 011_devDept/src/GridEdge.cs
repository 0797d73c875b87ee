/*
 * Models an axis-aligned segment at a fixed Coordinate over Span, which can be split into a binary
 * tree of sub-edges that share QuadNode2 endpoints. Each new edge links its start and end nodes
 * through SouthEast and SouthWest for orientation U, and through NorthWest and NorthEast
 * otherwise. Split refines a leaf, and the collection methods walk the leaves forward or backward
 * to recover nodes and pieces in order.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

internal sealed class GridEdge
{
	public GridEdge(Interval span, double coordinate, AxisKind orientation, QuadNode2 start = null, QuadNode2 end = null)
	{
		this.Span = span;
		this.Orientation = orientation;
		this.Coordinate = coordinate;
		// Missing endpoints are created at (Span.Low, Coordinate) for U edges and at (Coordinate,
		// Span.Low) otherwise, and likewise with Span.High for the end.
		this.StartEndpoint = (start ?? ((this.Orientation == AxisKind.U) ? new QuadNode2(this.Span.Low, this.Coordinate) : new QuadNode2(this.Coordinate, this.Span.Low)));
		this.EndEndpoint = (end ?? ((this.Orientation == AxisKind.U) ? new QuadNode2(this.Span.High, this.Coordinate) : new QuadNode2(this.Coordinate, this.Span.High)));
		if (orientation == AxisKind.U)
		{
			this.StartEndpoint.SouthEast = this.EndEndpoint;
			this.EndEndpoint.SouthWest = this.StartEndpoint;
			return;
		}
		this.StartEndpoint.NorthWest = this.EndEndpoint;
		this.EndEndpoint.NorthEast = this.StartEndpoint;
	}

	public bool IsLeaf()
	{
		return this.LowerChild == null;
	}

	/// <summary>
	/// Splitting an already split edge must use the existing split value within 1e-12 and just
	/// returns the existing children; any other value throws.
	/// </summary>
	public void Split(double value, out GridEdge lower, out GridEdge upper)
	{
		if (!this.IsLeaf())
		{
			if (Math.Abs(value - this.LowerChild.Span.High) > 1E-12)
			{
				throw new Exception(StringResources.GetString(922909297));
			}
			lower = this.LowerChild;
			upper = this.UpperChild;
			return;
		}
		else
		{
			// The children share nodes: the lower reuses StartEndpoint, and the upper starts at
			// the lower child's new end and reuses EndEndpoint. Their constructors relink the
			// chain as Start, middle, End.
			this.LowerChild = new GridEdge(new Interval(this.Span.Low, value), this.Coordinate, this.Orientation, this.StartEndpoint, null);
			this.UpperChild = new GridEdge(new Interval(value, this.Span.High), this.Coordinate, this.Orientation, this.LowerChild.EndEndpoint, this.EndEndpoint);
			lower = this.LowerChild;
			upper = this.UpperChild;
			// Children inherit Marked, and the new middle node's left field takes the same value.
			this.LowerChild.Marked = this.Marked;
			this.UpperChild.Marked = this.Marked;
			this.LowerChild.EndEndpoint.left = this.Marked;
			return;
		}
	}

	private void CollectEndpoints(List<QuadNode2> endpoints, bool reverse)
	{
		if (this.IsLeaf())
		{
			endpoints.Add(reverse ? this.StartEndpoint : this.EndEndpoint);
			return;
		}
		if (reverse)
		{
			this.UpperChild.CollectEndpoints(endpoints, true);
			this.LowerChild.CollectEndpoints(endpoints, true);
			return;
		}
		this.LowerChild.CollectEndpoints(endpoints, false);
		this.UpperChild.CollectEndpoints(endpoints, false);
	}

	/// <summary>
	/// For one split, the forward order is StartEndpoint, middle node, EndEndpoint, and the reverse
	/// order is EndEndpoint, middle node, StartEndpoint; skipFirst drops the first of these.
	/// </summary>
	public QuadNode2[] CollectEndpoints(bool skipFirst, bool reverse)
	{
		List<QuadNode2> list = new List<QuadNode2>();
		if (!skipFirst)
		{
			list.Add(reverse ? this.EndEndpoint : this.StartEndpoint);
		}
		this.CollectEndpoints(list, reverse);
		return list.ToArray();
	}

	private void GetLeaves(GridEdge edge, List<GridEdge> leaves)
	{
		if (edge.IsLeaf())
		{
			leaves.Add(edge);
			return;
		}
		this.GetLeaves(edge.LowerChild, leaves);
		this.GetLeaves(edge.UpperChild, leaves);
	}

	/// <summary>
	/// Leaves come out from the low end of Span to the high end, since the lower child is always
	/// visited first.
	/// </summary>
	public GridEdge[] GetLeaves()
	{
		List<GridEdge> list = new List<GridEdge>();
		this.GetLeaves(this, list);
		return list.ToArray();
	}

	public Line ToLine()
	{
		if (this.Orientation != AxisKind.U)
		{
			return new Line(this.Coordinate, this.Span.Low, this.Coordinate, this.Span.High);
		}
		return new Line(this.Span.Low, this.Coordinate, this.Span.High, this.Coordinate);
	}

	public GridEdge LowerChild;

	public GridEdge UpperChild;

	public readonly AxisKind Orientation;

	public readonly Interval Span;

	public double Coordinate;

	public readonly QuadNode2 StartEndpoint;

	public readonly QuadNode2 EndEndpoint;

	/// <summary>
	/// Null until set; Split copies it to both children.
	/// </summary>
	public bool? Marked = null;
}
