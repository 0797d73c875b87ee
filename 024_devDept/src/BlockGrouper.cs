/*
 * Splits line annotations into DataItem groups in one lazy pass. Records are sorted top to bottom
 * by start Y, then left to right by start X, and each one is compared with the record before it. A
 * group closes when the next record drops to a lower line or when any separation test fires. Blank
 * labels close a group but are never kept in one. A per-size tally of observed gaps is shared
 * across the whole call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Groups line annotations into items. A new item starts at a line break, or where a wide or unusual gap or a change of size, direction or decoration separates two annotations.
/// </summary>
internal sealed class BlockGrouper : IRecordMapper
{
	/// <summary>
	/// Single shared instance; all working state lives inside MapRecords, so nothing carries over
	/// between calls.
	/// </summary>
	private static readonly IRecordMapper Instance = new BlockGrouper();

	private BlockGrouper()
	{
	}

	public static IRecordMapper GetInstance()
	{
		return Instance;
	}

	public IEnumerable<DataItem> MapRecords(IReadOnlyList<LineAnnotation> records)
	{
		// Descending Y puts higher lines first; within a line, ascending X gives reading order.
		var ordered = records
			.OrderByDescending(r => r.GetStartPoint().GetY())
			.ThenBy(r => r.GetStartPoint().GetX());

		var current = new List<LineAnnotation>(10);
		// Keyed by rounded end width, then by gap rounded to two places, this counts how often
		// each gap occurs across every line of the call.
		var gapCounts = new Dictionary<double, Dictionary<double, int>>();
		double? lineY = null;
		double? lineX = null;
		LineAnnotation previous = null;

		foreach (var item in ordered)
		{
			if (!lineY.HasValue)
				lineY = item.GetStartPoint().GetY();
			if (!lineX.HasValue)
				lineX = item.GetStartPoint().GetX();

			// Leading blank labels are skipped until the first non-blank one opens the first
			// group.
			if (previous == null)
			{
				if (string.IsNullOrWhiteSpace(item.GetLabel()))
					continue;

				current.Add(item);
				previous = item;
				lineY = item.GetStartPoint().GetY();
				lineX = item.GetStartPoint().GetX();
				continue;
			}

			// A start more than 0.5 below the current line's Y begins a new line, so the open
			// group is emitted first.
			if (item.GetStartPoint().GetY() < lineY.Value - 0.5)
			{
				if (current.Count > 0)
				{
					// CreateItem copies the list, so clearing it afterwards leaves the yielded
					// item intact.
					yield return CreateItem(current);
					current.Clear();
				}

				if (!string.IsNullOrWhiteSpace(item.GetLabel()))
					current.Add(item);

				lineY = item.GetStartPoint().GetY();
				lineX = item.GetStartPoint().GetX();
				previous = item;
				continue;
			}

			double height = Math.Max(previous.GetColor().Height(), item.GetColor().Height());
			// Distance from the previous annotation's start plus its start width to this start;
			// negative when they overlap.
			double gap = item.GetStartPoint().GetX() - (previous.GetStartPoint().GetX() + previous.GetStartWidth());

			// lineX holds the previous item's X here, so this fires when X moves left by more than
			// 1.
			bool wentBack = item.GetStartPoint().GetX() < lineX.Value - 1d;
			// With a height of 10, any gap over 3.9 splits.
			bool wideGap = gap > height * 0.39;
			bool blank = string.IsNullOrWhiteSpace(item.GetLabel());
			// Names are compared ignoring case, and a different name splits only when the gap
			// exceeds a tenth of this item's start width.
			bool decorationChanged = string.Equals(item.GetDecorationName(), previous.GetDecorationName(), StringComparison.OrdinalIgnoreCase)
				? false
				: gap > item.GetStartWidth() * 0.1;
			bool sizeChanged = Math.Abs(item.GetEndWidth() - previous.GetEndWidth()) > 0.1;
			bool directionChanged = !(item.GetDirection() == previous.GetDirection());
			bool unusualGap = false;

			// Only same-size pairs with a positive width and no overlap feed the tally, and the
			// current gap is counted before the test.
			if (!sizeChanged && item.GetEndWidth() > 0d && gap >= 0d)
			{
				double sizeKey = Math.Round(item.GetEndWidth());
				Dictionary<double, int> counts;
				if (!gapCounts.TryGetValue(sizeKey, out counts))
				{
					counts = new Dictionary<double, int>();
					gapCounts[sizeKey] = counts;
				}

				double gapKey = Math.Round(gap, 2);
				if (!counts.ContainsKey(gapKey))
					counts[gapKey] = 0;
				counts[gapKey]++;

				// Example: gap 0.5 seen three times, then 3.0 arrives; 3.0 exceeds 0.5 × 5, so it
				// is unusual if it also exceeds 0.16 of the height.
				if (counts.Count > 1 && gap > height * 0.16)
				{
					var mostCommon = counts.OrderByDescending(p => p.Value).First();
					if (gap > mostCommon.Key * 5d && mostCommon.Value > 1)
						unusualGap = true;
				}
			}

			if ((wentBack || wideGap || blank || decorationChanged || sizeChanged || directionChanged || unusualGap) && current.Count > 0)
			{
				yield return CreateItem(current);
				current.Clear();
			}

			// A blank still becomes previous, so the next gap is measured from it.
			if (!string.IsNullOrWhiteSpace(item.GetLabel()))
				current.Add(item);

			previous = item;
			lineX = item.GetStartPoint().GetX();
		}

		if (current.Count > 0)
			yield return CreateItem(current);
	}

	private static DataItem CreateItem(List<LineAnnotation> lines)
	{
		return new DataItem(lines.ToList());
	}
}
