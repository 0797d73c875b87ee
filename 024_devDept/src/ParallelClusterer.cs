/*
 * Finds vertical lines where text items share a rounded left, center or right x level.
 * BuildClusters drops items whose text is blank and runs BuildLines once per alignment in
 * parallel. BuildLines groups the items by level and keeps groups that have at least minCount
 * items. It then splits a group wherever an item outside the group crosses that level.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

/// <summary>Groups text items into vertical lines that share the same left, center or right level.</summary>
internal static class ParallelClusterer
{
	/// <summary>
	/// Rounding to whole units merges levels that differ by a fraction. Math.Round rounds halves to
	/// even, so 10.5 gives 10 and 11.5 gives 12.
	/// </summary>
	private static readonly Tuple<LineAlignment, Func<RotatedRectangle, double>>[] LevelSelectors =
	{
		Tuple.Create<LineAlignment, Func<RotatedRectangle, double>>(LineAlignment.Left, bounds => Math.Round(bounds.MinX(), 0)),
		Tuple.Create<LineAlignment, Func<RotatedRectangle, double>>(LineAlignment.Center, bounds => Math.Round(bounds.MinX() + bounds.Width() / 2d, 0)),
		Tuple.Create<LineAlignment, Func<RotatedRectangle, double>>(LineAlignment.Right, bounds => Math.Round(bounds.MaxX(), 0))
	};

	public static IReadOnlyDictionary<LineAlignment, List<Line>> BuildClusters(IEnumerable<DataItem> items, int minCount, int degree)
	{
		// Zero or one keeps every level group. Degree goes to MaxDegreeOfParallelism, where -1
		// means no limit.
		if (minCount < 0)
			throw new ArgumentException(StringTable.GetString(873915904), StringTable.GetString(873916088));

		// This query is lazy, so each parallel branch enumerates and filters the items again, and
		// BuildLines does so more than once.
		IEnumerable<DataItem> validItems = items.Where(item => !string.IsNullOrWhiteSpace(item.GetText().Trim()));

		ConcurrentDictionary<LineAlignment, List<Line>> results = new ConcurrentDictionary<LineAlignment, List<Line>>();
		ParallelOptions options = new ParallelOptions { MaxDegreeOfParallelism = degree };

		Parallel.ForEach(LevelSelectors, options, selector =>
		{
			// Every alignment key is distinct, so each TryAdd succeeds.
			results.TryAdd(selector.Item1, BuildLines(validItems, selector.Item2, minCount));
		});

		return results.ToDictionary(pair => pair.Key, pair => pair.Value);
	}

	private static List<Line> BuildLines(IEnumerable<DataItem> items, Func<RotatedRectangle, double> measureLevel, int minCount)
	{
		Dictionary<double, List<DataItem>> groups = items
			.GroupBy(item => measureLevel(item.GetBounds()))
			.Where(group => group.Count() >= minCount)
			.ToDictionary(group => group.Key, group => group.ToList());

		Dictionary<double, List<List<DataItem>>> clusters = new Dictionary<double, List<List<DataItem>>>();

		foreach (KeyValuePair<double, List<DataItem>> group in groups)
		{
			// Sorting by MaxY lets each candidate cut off the lower part of what remains.
			List<DataItem> remaining = group.Value.OrderBy(item => item.GetBounds().MaxY()).ToList();

			clusters.Add(group.Key, new List<List<DataItem>>());

			// items of other groups that cross the level and lie within the vertical range of the group
			List<DataItem> candidates = items
				.Except(group.Value)
				.Where(item => item.GetBounds().MinX() < group.Key && item.GetBounds().MaxX() > group.Key)
				.Where(item => item.GetBounds().MaxY() > group.Value.Min(other => other.GetBounds().MaxY()) &&
				               item.GetBounds().MinY() < group.Value.Max(other => other.GetBounds().MinY()))
				.OrderBy(item => item.GetBounds().MaxY())
				.ToList();

			// For example, take minCount 2, group items spanning y 0–10, 20–30 and 40–50, and one
			// candidate with MaxY 35. The first two become one segment, and the third is dropped
			// as too few.
			if (candidates.Count > 0)
			{
				foreach (DataItem candidate in candidates)
				{
					// Items are taken out of remaining even when their segment is too small, so
					// they never join a later segment.
					List<DataItem> segment = remaining.Where(item => item.GetBounds().MinY() < candidate.GetBounds().MaxY()).ToList();

					if (segment.Count >= minCount)
						clusters[group.Key].Add(segment);

					remaining = remaining.Except(segment).ToList();
				}

				if (remaining.Count >= minCount)
					clusters[group.Key].Add(remaining);
			}
			else
			{
				// With no crossing items the whole group is kept, and the earlier filter ensures
				// it already has minCount items.
				clusters[group.Key].Add(remaining);
			}
		}

		// Each segment becomes a line at x equal to its level, running from the smallest MaxY to
		// the largest MinY of its items.
		return clusters
			.SelectMany(pair => pair.Value.Select(segment => new Line(
				pair.Key, segment.Min(item => item.GetBounds().MaxY()),
				pair.Key, segment.Max(item => item.GetBounds().MinY()))))
			.ToList();
	}
}
