/*
 * Maps an index to the value of the range that contains it. It uses a list of (start, value)
 * entries plus a total length that bounds the last range.
 */
using System;
using System.Collections.Generic;
internal sealed class RangeLookup : IIndexMapper
{
	internal struct RangeEntry
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private readonly int start;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private readonly int value;
		public RangeEntry(int start, int value)
		{
			this.start = start;
			this.value = value;
		}
		public readonly int GetStart()
		{
			return start;
		}
		public readonly int GetValue()
		{
			return value;
		}
		public override string ToString()
		{
			return string.Format(StringTable.lha(873873132), GetStart(), GetValue());
		}
	}

	private readonly RangeSource source;
	private readonly IReadOnlyList<RangeLookup.RangeEntry> ranges;
	private readonly int length;
	public RangeLookup(RangeSource source, IReadOnlyList<RangeLookup.RangeEntry> ranges, int length)
	{
		this.source = source ?? throw new ArgumentNullException(StringTable.lha(873873101));
		this.ranges = ranges ?? throw new ArgumentNullException(StringTable.lha(873873208));
		this.length = length;
	}
	public RangeSource GetSource()
	{
		return source;
	}
	public IReadOnlyList<RangeLookup.RangeEntry> GetRanges()
	{
		return ranges;
	}
	public int GetLength()
	{
		return length;
	}
	/// <summary>
	/// Entry i covers start(i) up to just before start(i+1), and the last entry covers up to
	/// length. With (0,5),(10,7) and length 20: 3 gives 5, 12 gives 7 and 25 gives -1. An index
	/// below the first start, or any index when there are no entries, gives 0.
	/// </summary>
	public int MapIndex(int index)
	{
		for (int i = 0; i < GetRanges().Count; i++)
		{
			if (GetRanges()[i].GetStart() <= index)
			{
				if (i + 1 < GetRanges().Count)
				{
					if (GetRanges()[i + 1].GetStart() > index)
					{
						return GetRanges()[i].GetValue();
					}
				}
				else
				{
					if (!(GetLength() > index))
						return -1;
					return GetRanges()[i].GetValue();
				}
			}
		}
		return 0;
	}
}
