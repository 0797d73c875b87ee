/*
 * Tracks a range of double values together with the TaggedPoint at which the current Min and the
 * current Max were seen, and compares such ranges. Include feeds one value to UpdateMax and then
 * UpdateMin. TryInclude does the same only when enabled and when the point projects onto the given
 * segment. A Tag of 0 on the stored point marks the range as not yet seeded, so the first value
 * sets Min and Max together.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;

internal sealed class Edge2 : IDisposable
{
	public Edge2()
	{
		this.Max = 0.0;
		this.Min = 0.0;
		this.maxPoints = new TaggedPoint();
		this.minPoints = new TaggedPoint();
		this.IsSet = false;
	}

	public Edge2(double min, double max)
	{
		this.Min = min;
		this.Max = max;
		this.IsSet = false;
	}

	public void Dispose()
	{
	}

	public void UpdateMax(double value, TaggedPoint point)
	{
		// A zero Tag means nothing has been recorded, so the first value seeds both bounds and
		// both points; the comparison below then changes nothing for that value.
		if (this.maxPoints.Tag == 0)
		{
			this.Max = value;
			this.Min = value;
			TaggedPoint first = new TaggedPoint(point);
			this.maxPoints.CopyFrom(first);
			this.minPoints.CopyFrom(first);
		}
		if (value > this.Max)
		{
			this.Max = value;
			TaggedPoint larger = new TaggedPoint(point);
			this.maxPoints.CopyFrom(larger);
		}
	}

	public void UpdateMin(double value, TaggedPoint point)
	{
		if (this.minPoints.Tag == 0)
		{
			this.Min = value;
			this.Max = value;
			TaggedPoint first = new TaggedPoint(point);
			this.minPoints.CopyFrom(first);
			this.maxPoints.CopyFrom(first);
		}
		if (value < this.Min)
		{
			this.Min = value;
			TaggedPoint smaller = new TaggedPoint(point);
			this.minPoints.CopyFrom(smaller);
		}
	}

	public void Include(double value, TaggedPoint point)
	{
		this.UpdateMax(value, point);
		this.UpdateMin(value, point);
	}

	public bool TryInclude(double value, TaggedPoint point, Vector32 segmentStart, Vector32 segmentEnd, bool enabled)
	{
		if (!enabled)
		{
			return false;
		}
		if (!point.IsProjectedOnSegment(segmentStart, segmentEnd))
		{
			return false;
		}
		this.Include(value, point);
		return true;
	}

	/// <summary>
	/// Comparisons are strict, so ranges that only touch, such as [0, 1] and [1, 2], are not
	/// disjoint.
	/// </summary>
	public bool IsDisjoint(Edge2 other)
	{
		return this.Min > other.Max || this.Max < other.Min;
	}

	/// <summary>
	/// Equal bounds fail the test: [0, 2] is not strictly inside [0, 3].
	/// </summary>
	public bool IsStrictlyInside(Edge2 other)
	{
		return this.Min > other.Min && this.Max < other.Max;
	}

	public bool IsZero()
	{
		// Exact comparison, so a range of [0, 1e-300] is not zero.
		return this.Min == 0.0 && this.Max == 0.0;
	}

	public override string ToString()
	{
		return StringResources.GetString(922952886) + this.Min.ToString() + StringResources.GetString(922952876) + this.Max.ToString() + StringResources.GetString(922947943);
	}

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double Max;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double Min;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public bool IsSet;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public TaggedPoint minPoints = new TaggedPoint();

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public TaggedPoint maxPoints = new TaggedPoint();

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public List<List<SegmentChain>.Enumerator> Enumerators = new List<List<SegmentChain>.Enumerator>();

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public SortedSet<Tuple<PortLists, double>> SortedEntries = new SortedSet<Tuple<PortLists, double>>(new Edge2.ValueComparer());

	internal sealed class ValueComparer : IComparer<Tuple<PortLists, double>>
	{
		public ValueComparer()
		{
		}

		/// <summary>
		/// Only Item2 is compared, so SortedEntries treats two entries with the same value as
		/// duplicates and keeps the first one. A NaN value compares as less than anything,
		/// including another NaN.
		/// </summary>
		public int Compare(Tuple<PortLists, double> x, Tuple<PortLists, double> y)
		{
			if (x.Item2 == y.Item2)
			{
				return 0;
			}
			if (x.Item2 > y.Item2)
			{
				return 1;
			}
			return -1;
		}
	}
}
