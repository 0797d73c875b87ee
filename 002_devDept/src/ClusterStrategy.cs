/*
 * Splits rows into clusters by position, alternating horizontal and vertical passes. Resolve drops
 * rows whose zti() is blank and wraps the rest in one ItemGroup. ClusterPrimary sorts by left
 * edge, merges rows into column spans and hands each span to ClusterSecondary. ClusterSecondary
 * sorts by bottom edge, merges rows into bands and hands each band back to ClusterPrimary. Gap
 * thresholds come from the ClusterOptions scorers, rows outside every span become single-row
 * groups, and the tree ends as one CompositeBounds per cluster.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

internal sealed class ClusterStrategy : IRecordResolver
{
	/// <summary>
	/// Closed interval from start to end that widens while sorted rows are swept.
	/// </summary>
	private struct ValueRange
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double end;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double start;

		public ValueRange(double start, double end)
		{
			this.end = end;
			this.start = start;
		}

		public double GetEnd()
		{
			return end;
		}

		public void SetEnd(double value)
		{
			end = value;
		}

		public double GetStart()
		{
			return start;
		}

		public void SetStart(double value)
		{
			start = value;
		}

		public bool Contains(double value)
		{
			return value >= GetStart() && value <= GetEnd();
		}
	}

	public sealed class ClusterOptions : NamedSettingsBase
	{
		/// <summary>
		/// A group this wide or narrower is not split horizontally, and a span shorter than this
		/// absorbs the next row whatever the gap.
		/// </summary>
		private double tolerance = 1.0;

		/// <summary>
		/// For each annotation this takes the larger of hit() and the hiu() width, both rounded to
		/// three places, and applies Statistics.fxq to them; a NaN or zero result falls back to the
		/// mean, which throws if items is empty.
		/// </summary>
		private Func<IEnumerable<Annotation2>, double> primaryScorer = (IEnumerable<Annotation2> items) =>
		{
			IEnumerable<double> scores = items.Select((Annotation2 qrVal) =>
			{
				double num = Math.Round(qrVal.hit(), 3);
				double val = Math.Round(qrVal.hiu().Width, 3);
				return Math.Max(num, val);
			});
			double median = Statistics.fxq(scores);
			if (double.IsNaN(median) || median == 0.0)
			{
				median = scores.Average();
			}
			return median;
		};

		private Func<IEnumerable<Annotation2>, double> secondaryScorer = (IEnumerable<Annotation2> items) =>
		{
			IEnumerable<double> scores = items.Select((Annotation2 d) => Math.Round(d.hiu().Height, 3));
			double median = Statistics.fxq(scores);
			if (double.IsNaN(median) || median == 0.0)
			{
				median = scores.Average();
			}
			// The vertical threshold is 1.5 times the height statistic, so a value of 10 allows
			// gaps up to 15.
			return median * 1.5;
		};

		public double GetTolerance()
		{
			return tolerance;
		}

		public void SetTolerance(double value)
		{
			tolerance = value;
		}

		public Func<IEnumerable<Annotation2>, double> GetPrimaryScorer()
		{
			return primaryScorer;
		}

		public void SetPrimaryScorer(Func<IEnumerable<Annotation2>, double> value)
		{
			primaryScorer = value;
		}

		public Func<IEnumerable<Annotation2>, double> GetSecondaryScorer()
		{
			return secondaryScorer;
		}

		public void SetSecondaryScorer(Func<IEnumerable<Annotation2>, double> value)
		{
			secondaryScorer = value;
		}
	}

	private static readonly ClusterStrategy instance = new ClusterStrategy();

	public static ClusterStrategy GetInstance()
	{
		return instance;
	}

	public IReadOnlyList<CompositeBounds> Resolve(IEnumerable<SourceRow> rows)
	{
		return Resolve(rows, new ClusterOptions());
	}

	public IReadOnlyList<CompositeBounds> Resolve(IEnumerable<SourceRow> rows, IndexedItem options)
	{
		ClusterOptions obj = options as ClusterOptions;
		if (obj != null)
		{
			// Null or empty rows give an empty result, and options that are not ClusterOptions
			// always throw.
			if (!rows?.Any() ?? true)
			{
				return EmptyArray<CompositeBounds>.Get();
			}
			return Resolve(rows, obj.GetTolerance(), obj.GetPrimaryScorer(), obj.GetSecondaryScorer(), obj.GetTitle(), obj.GetDescription());
		}
		throw new ArgumentException(StringTable.plg(-908905617), StringTable.plg(-908905555));
	}

	private IReadOnlyList<CompositeBounds> Resolve(IEnumerable<SourceRow> pts, double tolerance, Func<IEnumerable<Annotation2>, double> fn_getTolVertAlign, Func<IEnumerable<Annotation2>, double> fn_getTolHoriAlign, string clusterGroupLabel, string groupLabel)
	{
		pts = pts.Where((SourceRow m) => !string.IsNullOrWhiteSpace(m.zti()));
		if (!pts.Any())
		{
			return EmptyArray<CompositeBounds>.Get();
		}
		ItemGroup rootCluster = new ItemGroup(pts);
		GroupNode2 groupNode = ClusterPrimary(rootCluster, tolerance, fn_getTolVertAlign, fn_getTolHoriAlign, 0);
		// When __na3466b49c7bc22a300a79171() is true, the root is used as one ItemGroup; otherwise
		// __nded41ec846a7d12819469cce() supplies the clusters, and each one gets the same two
		// labels.
		if (groupNode.__na3466b49c7bc22a300a79171())
		{
			return new List<CompositeBounds> { new CompositeBounds((groupNode as ItemGroup).fld(clusterGroupLabel), groupLabel) };
		}
		List<ItemGroup> listCluster = groupNode.__nded41ec846a7d12819469cce();
		if (listCluster.Count > 0)
		{
			return listCluster.Select((ItemGroup cluster) => new CompositeBounds(cluster.fld(clusterGroupLabel), groupLabel)).ToList();
		}
		return new List<CompositeBounds>();
	}

	private GroupNode2 ClusterPrimary(ItemGroup group, double tolerance, Func<IEnumerable<Annotation2>, double> primaryScorer, Func<IEnumerable<Annotation2>, double> secondaryScorer, int depth)
	{
		SourceRow[] array = group.flc().OrderBy((SourceRow k) => BoundsCalculator.tzz(k.ztk()).Left).ToArray();
		if (array.Length == 0)
		{
			return new GroupNode2((GroupNode2[])null);
		}
		group = new ItemGroup(array);
		// When __n61896c439746c3cc6552ada3() is at most 1 or the svr() width is within tolerance,
		// the group is returned unsplit.
		if (group.__n61896c439746c3cc6552ada3() <= 1 || group.svr().Width <= tolerance)
		{
			return group;
		}
		double val = primaryScorer(array.SelectMany((SourceRow x) => x.ztm()));
		List<ValueRange> list = new List<ValueRange>();
		PdfRectangle tuple = BoundsCalculator.tzz(array[0].ztk());
		ValueRange item = new ValueRange(tuple.Left, tuple.Right);
		int num = array.Length;
		// A row that overlaps the current span extends it if it reaches further right. A row
		// within the gap threshold, or after a span narrower than tolerance, also extends it. Any
		// other row closes the span and opens a new one. With a threshold of 8, rows [0,10],
		// [5,20] and [25,30] form the single span [0,30].
		for (int num2 = 1; num2 < num; num2++)
		{
			PdfRectangle tuple2 = BoundsCalculator.tzz(array[num2].ztk());
			if (item.Contains(tuple2.Left) || item.Contains(tuple2.Right))
			{
				if (tuple2.Left >= item.GetStart() && tuple2.Left <= item.GetEnd() && tuple2.Right > item.GetEnd())
				{
					item.SetEnd(tuple2.Right);
				}
			}
			else if (tuple2.Left - item.GetEnd() <= val)
			{
				item.SetEnd(tuple2.Right);
			}
			else if (item.GetEnd() - item.GetStart() < tolerance)
			{
				item.SetEnd(tuple2.Right);
			}
			else if (num2 != num - 1)
			{
				list.Add(item);
				item = new ValueRange(tuple2.Left, tuple2.Right);
			}
			if (num2 == num - 1)
			{
				list.Add(item);
			}
		}
		// Each span takes the rows lying wholly inside it; the query is deferred and runs again in
		// the Except below.
		IEnumerable<IEnumerable<SourceRow>> source = list.Select((ValueRange span) => group.flc().Where((SourceRow a) => BoundsCalculator.tzz(a.ztk()).Left >= span.GetStart() && BoundsCalculator.tzz(a.ztk()).Right <= span.GetEnd()));
		List<GroupNode2> list2 = source.Where((IEnumerable<SourceRow> w) => w.Any()).Select((IEnumerable<SourceRow> w) => new ItemGroup(w)).Select((ItemGroup w) => ClusterSecondary(w, tolerance, primaryScorer, secondaryScorer, depth))
			.ToList();
		// Rows inside no span that have a non-blank zti() become single-row groups.
		List<SourceRow> list3 = group.flc().Except(source.SelectMany((IEnumerable<SourceRow> x) => x)).Where((SourceRow b) => !string.IsNullOrWhiteSpace(b.zti()))
			.ToList();
		if (list3.Count > 0)
		{
			list2.AddRange(list3.Select((SourceRow p) => new ItemGroup(new SourceRow[] { p })));
		}
		return new GroupNode2(list2);
	}

	private GroupNode2 ClusterSecondary(ItemGroup group, double tolerance, Func<IEnumerable<Annotation2>, double> primaryScorer, Func<IEnumerable<Annotation2>, double> secondaryScorer, int depth)
	{
		SourceRow[] array = group.flc().OrderBy((SourceRow u) => BoundsCalculator.tzz(u.ztk()).Bottom).ToArray();
		if (array.Length == 0)
		{
			return new GroupNode2((GroupNode2[])null);
		}
		group = new ItemGroup(array);
		if (group.__n61896c439746c3cc6552ada3() <= 1)
		{
			return group;
		}
		double val = secondaryScorer(array.SelectMany((SourceRow a) => a.ztm()));
		List<ValueRange> list = new List<ValueRange>();
		PdfRectangle tuple = BoundsCalculator.tzz(array[0].ztk());
		ValueRange item = new ValueRange(tuple.Bottom, tuple.Top);
		int num = array.Length;
		// Same sweep as ClusterPrimary, but on bottom and top, with the secondary threshold and
		// without the narrow-span rule.
		for (int num4 = 1; num4 < num; num4++)
		{
			PdfRectangle tuple2 = BoundsCalculator.tzz(array[num4].ztk());
			if (item.Contains(tuple2.Bottom) || item.Contains(tuple2.Top))
			{
				if (tuple2.Bottom >= item.GetStart() && tuple2.Bottom <= item.GetEnd() && tuple2.Top > item.GetEnd())
				{
					item.SetEnd(tuple2.Top);
				}
			}
			else if (tuple2.Bottom - item.GetEnd() <= val)
			{
				item.SetEnd(tuple2.Top);
			}
			else if (num4 != num - 1)
			{
				list.Add(item);
				item = new ValueRange(tuple2.Bottom, tuple2.Top);
			}
			if (num4 == num - 1)
			{
				list.Add(item);
			}
		}
		// A single band means the vertical pass made no split. At depth 1 or more the group is
		// returned unsplit, which ends the alternation; otherwise depth rises to 1 for the next
		// horizontal passes.
		if (list.Count == 1)
		{
			if (depth >= 1)
			{
				return group;
			}
			depth++;
		}
		IEnumerable<IEnumerable<SourceRow>> source = list.Select((ValueRange u) => group.flc().Where((SourceRow a) => BoundsCalculator.tzz(a.ztk()).Bottom >= u.GetStart() && BoundsCalculator.tzz(a.ztk()).Top <= u.GetEnd()));
		List<GroupNode2> list2 = source.Where((IEnumerable<SourceRow> w) => w.Any()).Select((IEnumerable<SourceRow> w) => new ItemGroup(w)).Select((ItemGroup w) => ClusterPrimary(w, tolerance, primaryScorer, secondaryScorer, depth))
			.ToList();
		List<SourceRow> list3 = group.flc().Except(source.SelectMany((IEnumerable<SourceRow> x) => x)).Where((SourceRow b) => !string.IsNullOrWhiteSpace(b.zti()))
			.ToList();
		if (list3.Count > 0)
		{
			list2.AddRange(list3.Select((SourceRow p) => new ItemGroup(new SourceRow[] { p })));
		}
		return new GroupNode2(list2);
	}
}
