using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Stacked profile in which child i covers the radial band from breakpointsX[i-1] (0 for the first
/// child) to breakpointsX[i] and is raised by offsets[i]. AddChild keeps the four lists parallel.
/// </summary>
internal class LayoutBase : Cutter
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<double> breakpointsX = new List<double>();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<double> breakpointsY = new List<double>();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<double> offsets = new List<double>();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected List<Cutter> children = new List<Cutter>();

	public LayoutBase()
	{
		this.breakpointsX = new List<double>();
		this.children = new List<Cutter>();
		this.radius = 0.0;
		this.diameter = 0.0;
	}

	/// <summary>
	/// Children must be added in increasing limitX and limitY order, because each band's lower edge
	/// is the previous child's limit. radius follows the largest limitX, e.g. limits 2 then 5 give
	/// radius 5 and diameter 10.
	/// </summary>
	public void AddChild(Cutter child, double limitX, double limitY, double offset)
	{
		this.breakpointsX.Add(limitX);
		this.breakpointsY.Add(limitY);
		this.children.Add(child);
		this.offsets.Add(offset);

		if (limitX > this.radius)
		{
			this.radius = limitX;
			this.diameter = 2.0 * limitX;
		}
	}

	/// <summary>
	/// Always returns a new Cylinder, whatever value is.
	/// </summary>
	public override Cutter CreateCutter(double value)
	{
		return new Cylinder();
	}

	/// <summary>
	/// Each child is tested with the hit raised by its offset. A child counts only if its contact
	/// lies in its own radial band, and the bound is raised with the offset subtracted again.
	/// Returns true if any child raised it.
	/// </summary>
	public override bool IntersectFacet(IncumbentPoint hit, LevelTriangle triangle, Point3D[] vertices)
	{
		bool flag = false;

		for (int i = 0; i < this.children.Count; i++)
		{
			IncumbentPoint shifted = hit + new Vector32(0.0, 0.0, this.offsets[i]);

			if (this.children[i].IntersectFacet(shifted, triangle, vertices) && this.IsHitInSegment(i, shifted))
			{
				TaggedPoint tagged = new TaggedPoint(shifted.Witness);

				if (hit.TryRaiseBound(shifted.Z - this.offsets[i]))
				{
					tagged.Tag = FeatureKind.FACET;

					hit.Witness = tagged;

					flag = true;
				}
			}
		}

		return flag;
	}

	/// <summary>
	/// Same scheme as IntersectFacet, tagging EDGE.
	/// </summary>
	public override bool IntersectEdge(IncumbentPoint hit, LevelTriangle triangle, Point3D[] vertices)
	{
		bool flag = false;

		for (int i = 0; i < this.children.Count; i++)
		{
			IncumbentPoint shifted = hit + new Vector32(0.0, 0.0, this.offsets[i]);

			if (this.children[i].IntersectEdge(shifted, triangle, vertices) && this.IsHitInSegment(i, shifted))
			{
				TaggedPoint tagged = new TaggedPoint(shifted.Witness);

				if (hit.TryRaiseBound(shifted.Z - this.offsets[i]))
				{
					tagged.Tag = FeatureKind.EDGE;

					hit.Witness = tagged;

					flag = true;
				}
			}
		}

		return flag;
	}

	public override string ToString()
	{
		return string.Empty;
	}

	/// <summary>
	/// Each child traces the segment lifted by its offset into its own fresh Edge2. Its max and min
	/// points are kept only when their height falls in that child's Y band, and then all kept
	/// points are merged into bounds. Returns true if at least one point was kept.
	/// </summary>
	public override bool TraceRay(SegmentChain segment, Edge2 bounds, LevelTriangle triangle, Point3D[] vertices)
	{
		int i = 0;

		bool flag = false;

		List<Tuple<double, TaggedPoint>> list = new List<Tuple<double, TaggedPoint>>();

		for (i = 0; i < children.Count; i++)
		{
			Edge2 childBounds = new Edge2();

			SegmentChain shiftedSegment = new SegmentChain(segment);

			shiftedSegment.Start.Z = segment.Start.Z + offsets[i];

			shiftedSegment.End.Z = segment.End.Z + offsets[i];

			if (children[i].TraceRay(shiftedSegment, childBounds, triangle, vertices))
			{
				if (IsOnSegment(i, childBounds.maxPoints, segment))
				{
					list.Add(new Tuple<double, TaggedPoint>(childBounds.Max, childBounds.maxPoints));
				}

				if (IsOnSegment(i, childBounds.minPoints, segment))
				{
					list.Add(new Tuple<double, TaggedPoint>(childBounds.Min, childBounds.minPoints));
				}
			}
		}

		for (int j = 0; j < list.Count; j++)
		{
			bounds.Include(list[j].Item1, list[j].Item2);

			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// from and to are not applied here; the full TraceRay runs.
	/// </summary>
	public override bool TraceRayWindow(SegmentChain segment, Edge2 bounds, LevelTriangle triangle, double from, double to, Point3D[] vertices)
	{
		return TraceRay(segment, bounds, triangle, vertices);
	}

	/// <summary>
	/// The range is not applied here either.
	/// </summary>
	public override bool TraceRayRange(SegmentChain segment, Edge2 bounds, LevelTriangle triangle, double from, double to, Point3D[] vertices)
	{
		return TraceRay(segment, bounds, triangle, vertices);
	}

	/// <summary>
	/// Same filtering as TraceRay, using each child's TraceRayFast.
	/// </summary>
	public override bool TraceRayFast(SegmentChain segment, Edge2 bounds, LevelTriangle triangle, Point3D[] vertices)
	{
		int i = 0;

		bool flag = false;

		List<Tuple<double, TaggedPoint>> list = new List<Tuple<double, TaggedPoint>>();

		for (i = 0; i < children.Count; i++)
		{
			Edge2 childBounds = new Edge2();

			SegmentChain shiftedSegment = new SegmentChain(segment);

			shiftedSegment.Start.Z = segment.Start.Z + offsets[i];

			shiftedSegment.End.Z = segment.End.Z + offsets[i];

			if (children[i].TraceRayFast(shiftedSegment, childBounds, triangle, vertices))
			{
				if (IsOnSegment(i, childBounds.maxPoints, segment))
				{
					list.Add(new Tuple<double, TaggedPoint>(childBounds.Max, childBounds.maxPoints));
				}

				if (IsOnSegment(i, childBounds.minPoints, segment))
				{
					list.Add(new Tuple<double, TaggedPoint>(childBounds.Min, childBounds.minPoints));
				}
			}
		}

		for (int j = 0; j < list.Count; j++)
		{
			bounds.Include(list[j].Item1, list[j].Item2);

			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// Same filtering as TraceRay, using each child's TraceRayNormal.
	/// </summary>
	public override bool TraceRayNormal(SegmentChain segment, Edge2 bounds, LevelTriangle triangle, Point3D[] vertices)
	{
		int i = 0;

		bool flag = false;

		List<Tuple<double, TaggedPoint>> list = new List<Tuple<double, TaggedPoint>>();

		for (i = 0; i < children.Count; i++)
		{
			Edge2 childBounds = new Edge2();

			SegmentChain shiftedSegment = new SegmentChain(segment);

			shiftedSegment.Start.Z = segment.Start.Z + offsets[i];

			shiftedSegment.End.Z = segment.End.Z + offsets[i];

			if (children[i].TraceRayNormal(shiftedSegment, childBounds, triangle, vertices))
			{
				if (IsOnSegment(i, childBounds.maxPoints, segment))
				{
					list.Add(new Tuple<double, TaggedPoint>(childBounds.Max, childBounds.maxPoints));
				}

				if (IsOnSegment(i, childBounds.minPoints, segment))
				{
					list.Add(new Tuple<double, TaggedPoint>(childBounds.Min, childBounds.minPoints));
				}
			}
		}

		for (int j = 0; j < list.Count; j++)
		{
			bounds.Include(list[j].Item1, list[j].Item2);

			flag = true;
		}

		return flag;
	}

	/// <summary>
	/// An x outside every band falls back to child 0. With no children, ValueAt then throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	protected int FindSegmentByX(double x)
	{
		for (int i = 0; i < children.Count; i++)
		{
			if (IsInRangeX(i, x))
			{
				return i;
			}
		}

		return 0;
	}

	/// <summary>
	/// A y outside every band, e.g. above the top limit, falls back to the last child. With no
	/// children this is -1 and InverseValueAt throws ArgumentOutOfRangeException.
	/// </summary>
	protected int FindSegmentByY(double y)
	{
		for (int i = 0; i < children.Count; i++)
		{
			if (IsInRangeY(i, y))
			{
				return i;
			}
		}

		return children.Count - 1;
	}

	/// <summary>
	/// Adjacent bands overlap by 2e-6 at each shared breakpoint, and the lookups return the lower
	/// index there.
	/// </summary>
	protected bool IsInRangeX(int index, double x)
	{
		double num;

		if (index == 0)
		{
			num = -1E-06;
		}
		else
		{
			num = breakpointsX[index - 1] - 1E-06;
		}

		double num2 = breakpointsX[index] + 1E-06;

		if (num <= x && x <= num2)
		{
			return true;
		}

		return false;
	}

	protected bool IsInRangeY(int index, double y)
	{
		double num;

		if (index == 0)
		{
			num = -1E-06;
		}
		else
		{
			num = breakpointsY[index - 1] - 1E-06;
		}

		double num2 = breakpointsY[index] + 1E-06;

		if (num <= y && y <= num2)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// The child's value in its own frame plus its vertical offset.
	/// </summary>
	public override double ValueAt(double x)
	{
		int num = this.FindSegmentByX(x);

		return this.children[num].ValueAt(x) + this.offsets[num];
	}

	/// <summary>
	/// The band is chosen with the stacked height, then the offset is removed before the child
	/// inverts it.
	/// </summary>
	public override double InverseValueAt(double y)
	{
		int num = this.FindSegmentByY(y);

		return this.children[num].InverseValueAt(y - this.offsets[num]);
	}

	/// <summary>
	/// A contact with no feature tag never counts. The radial distance from hit to witness must
	/// fall in the band widened by 1e-6 on each side, e.g. breakpoints 2 and 5 let child 1 accept
	/// 1.999999 to 5.000001.
	/// </summary>
	protected bool IsHitInSegment(int index, IncumbentPoint hit)
	{
		if (hit.Witness.Tag == FeatureKind.NONE)
		{
			return false;
		}

		double num = hit.DistanceTo(hit.Witness);

		double num2;

		if (index == 0)
		{
			num2 = -1E-06;
		}
		else
		{
			num2 = this.breakpointsX[index - 1] - 1E-06;
		}

		double num3 = this.breakpointsX[index] + 1E-06;

		if (num < num2)
		{
			return false;
		}

		if (num > num3)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Height is measured from the original segment's start and looked up in breakpointsY. The
	/// point counts only if that band is index.
	/// </summary>
	protected bool IsOnSegment(int index, TaggedPoint point, SegmentChain segment)
	{
		if (index == this.FindSegmentByY(point.Z - segment.Start.Z))
		{
			return true;
		}

		return false;
	}
}
