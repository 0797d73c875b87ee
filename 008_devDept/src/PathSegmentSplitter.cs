using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

internal sealed partial class PathSegmentSplitter : ISegmentSplitter
{
	private readonly SplitOptions options;

	public PathSegmentSplitter()
		: this(new SplitOptions())
	{

	}

	public PathSegmentSplitter(SplitOptions that)
	{
		options = that ?? throw new ArgumentNullException(nameof(that));
	}

	private static readonly PathSegmentSplitter instance = new PathSegmentSplitter();

	public static PathSegmentSplitter GetInstance()
	{
		return instance;
	}

	/// <summary>
	/// Null or empty input yields an empty sequence without reading the options.
	/// </summary>
	public IEnumerable<ResourceSource> SplitSegments(IReadOnlyList<ShapeElement> inputGeometries)
	{
		if (inputGeometries is not { Count: > 0 })
		{
			return EmptyCollections<ResourceSource>.GetEmpty();
		}

		// When enabled, segments are split per orientation in the order Horizontal, AntiDiagonal,
		// Vertical, Diagonal, None, and the results are concatenated. Segments of different
		// orientations are therefore never grouped together, and only elements with one of these
		// five orientations are included.
		if (options.IsEnabled())
		{
			// The predicate delegate is created once and cached in a static field for later calls.
			var list = SplitSegments(inputGeometries
				             .Where<ShapeElement>(SegmentPredicates.KindOnePredicate ??
				                                  (SegmentPredicates.KindOnePredicate = SegmentPredicates.Instance.MatchesKindOne))
				             .ToList(),
			             options.GetDistanceMetric(),
			             options.GetPointSpacingMetric(),
			             options.GetSegmentFilter(),
			             options.GetSegmentMatcher(),
			             options.GetLevel());
			list.AddRange(SplitSegments(inputGeometries
				                  .Where<ShapeElement>(b => b.GetOrientation() == SegmentKind.AntiDiagonal)
				                  .ToList(),
			                  options.GetDistanceMetric(),
			                  options.GetPointSpacingMetric(),
			                  options.GetSegmentFilter(),
			                  options.GetSegmentMatcher(),
			                  options.GetLevel()));
			list.AddRange(SplitSegments(inputGeometries
				                  .Where<ShapeElement>(c => c.GetOrientation() == SegmentKind.Vertical)
				                  .ToList(),
			                  options.GetDistanceMetric(),
			                  options.GetPointSpacingMetric(),
			                  options.GetSegmentFilter(),
			                  options.GetSegmentMatcher(),
			                  options.GetLevel()));
			list.AddRange(SplitSegments(inputGeometries
				                  .Where<ShapeElement>(SegmentPredicates.KindThreePredicate ??
				                                       (SegmentPredicates.KindThreePredicate = SegmentPredicates.Instance.MatchesKindThree))
				                  .ToList(),
			                  options.GetDistanceMetric(),
			                  options.GetPointSpacingMetric(),
			                  options.GetSegmentFilter(),
			                  options.GetSegmentMatcher(),
			                  options.GetLevel()));
			// Unlike the four oriented groups, the None group uses the point-distance metric
			// instead of the spacing metric.
			list.AddRange(SplitSegments(inputGeometries
				                  .Where<ShapeElement>(SegmentPredicates.KindZeroPredicate ??
				                                       (SegmentPredicates.KindZeroPredicate = SegmentPredicates.Instance.MatchesKindZero))
				                  .ToList(),
			                  options.GetDistanceMetric(),
			                  options.GetPointDistanceMetric(),
			                  options.GetSegmentFilter(),
			                  options.GetSegmentMatcher(),
			                  options.GetLevel()));
			return list;
		}

		// When disabled, all segments are split in one pass with the point-distance metric.
		return SplitSegments(inputGeometries,
		               options.GetDistanceMetric(),
		               options.GetPointDistanceMetric(),
		               options.GetSegmentFilter(),
		               options.GetSegmentMatcher(),
		               options.GetLevel());
	}

	[Serializable]
	private sealed class SegmentPredicates
	{
		public static Func<ShapeElement, bool> KindOnePredicate;

		public static Func<ShapeElement, bool> AnyKindPredicate;

		public static Func<ShapeElement, bool> NonEmptyPredicate;

		public static Func<ShapeElement, bool> KindThreePredicate;

		public static Func<ShapeElement, bool> KindZeroPredicate;

		public static Func<ShapeElement, Point2D2> StartPointSelector;

		public static Func<ShapeElement, Point2D2> EndPointSelector;

		public static readonly SegmentPredicates Instance = new SegmentPredicates();

		public SegmentPredicates()
		{
		}

		internal bool MatchesKindOne(ShapeElement grm)
		{
			return grm.GetOrientation() == SegmentKind.Horizontal;
		}

		internal bool MatchesKindThree(ShapeElement pc)
		{
			return pc.GetOrientation() == SegmentKind.Diagonal;
		}

		internal bool MatchesKindZero(ShapeElement ep)
		{
			return ep.GetOrientation() == SegmentKind.None;
		}

		internal Point2D2 GetStartPoint(ShapeElement c)
		{
			return c.GetEndPoint();
		}

		internal Point2D2 GetEndPoint(ShapeElement c)
		{
			return c.GetStartPoint();
		}
	}

	/// <summary>
	/// Settings for the splitter. The defaults are level -1, enabled, and a segment filter and
	/// matcher that require a non-blank label.
	/// </summary>
	public sealed class SplitOptions : ISegmentSplitOptions, ILevelCounter
    {
        private int index = -1;
        private Func<ShapeElement, ShapeElement, double> distanceMetric =
            SegmentRules.DistanceMetric ?? (SegmentRules.DistanceMetric = SegmentRules.Instance.ComputeDistance);
        private Func<Point2D2, Point2D2, double> pointDistanceMetric =
            PointMetrics.PointDistanceMetric ?? (PointMetrics.PointDistanceMetric = PointMath.Distance);
        private Func<Point2D2, Point2D2, double> pointSpacingMetric =
            PointMetrics.PointSpacingMetric ?? (PointMetrics.PointSpacingMetric = PointMath.Spacing);
        private Func<ShapeElement, ShapeElement, bool> segmentMatcher =
            SegmentRules.SegmentMatcher ?? (SegmentRules.SegmentMatcher = SegmentRules.Instance.IsSecondNonBlank);

        private Func<ShapeElement, bool> segmentFilter =
            SegmentRules.SegmentFilter ?? (SegmentRules.SegmentFilter = SegmentRules.Instance.IsNonBlank);

        private bool enabled = true;

        [SpecialName]
		public int GetLevel()
		{
			return index;
		}

		[SpecialName]
		public void SetLevel(int that)
		{
			index = that;
		}

		public Func<ShapeElement, ShapeElement, double> GetDistanceMetric()
		{
			return distanceMetric;
		}

		public void SetDistanceMetric(Func<ShapeElement, ShapeElement, double> that)
		{
			distanceMetric = that;
		}

		public Func<Point2D2, Point2D2, double> GetPointDistanceMetric()
		{
			return pointDistanceMetric;
		}

		public void SetPointDistanceMetric(Func<Point2D2, Point2D2, double> that)
		{
			pointDistanceMetric = that;
		}

		public Func<Point2D2, Point2D2, double> GetPointSpacingMetric()
		{
			return pointSpacingMetric;
		}

		public void SetPointSpacingMetric(Func<Point2D2, Point2D2, double> that)
		{
			pointSpacingMetric = that;
		}

		public Func<ShapeElement, ShapeElement, bool> GetSegmentMatcher()
		{
			return segmentMatcher;
		}

		public void SetSegmentMatcher(Func<ShapeElement, ShapeElement, bool> that)
		{
			segmentMatcher = that;
		}

		public Func<ShapeElement, bool> GetSegmentFilter()
		{
			return segmentFilter;
		}

		public void SetSegmentFilter(Func<ShapeElement, bool> that)
		{
			segmentFilter = that;
		}

		public bool IsEnabled()
		{
			return enabled;
		}

		public void SetEnabled(bool that)
		{
			enabled = that;
		}

		[Serializable]
		internal sealed class SegmentRules
		{
			public static Func<ShapeElement, ShapeElement, double> DistanceMetric;

			public static Func<ShapeElement, ShapeElement, bool> SegmentMatcher;

			public static Func<ShapeElement, bool> SegmentFilter;

			public static readonly SegmentRules Instance = new SegmentRules();

			public SegmentRules()
			{
			}

			/// <summary>
			/// The tolerance is 0.2 times the largest of both bounding-box sizes, both weights and
			/// both angles, doubled when either segment has no orientation. Sizes 10 and 4, weights
			/// 1 and 2 and angles 0 give 2.0, or 4.0 if one segment is None.
			/// </summary>
			internal double ComputeDistance(ShapeElement p, ShapeElement g)
			{
				PdfRectangle box = p.GetBrush();
				double firstSize = System.Math.Abs(box.GetSize());
				box = g.GetBrush();
				// Sizes and weights enter as absolute values but angles do not, so a negative
				// angle never raises the maximum.
				double num = System.Math.Max(System.Math.Max(System.Math.Max(System.Math.Max(System.Math.Max(firstSize,
					                                                 System.Math.Abs(box.GetSize())),
					                                             System.Math.Abs(p.GetWeight())),
					                                    System.Math.Abs(g.GetWeight())),
					                         p.GetAngle()),
				              g.GetAngle()) * 0.2;
				if (p.GetOrientation() == SegmentKind.None ||
				    g.GetOrientation() == SegmentKind.None)
					return 2.0 * num;
				return num;
			}

			internal bool IsSecondNonBlank(ShapeElement p, ShapeElement c)
			{
				// Only the second segment's label decides the match; p is not used.
				return !string.IsNullOrWhiteSpace(c.GetLabel());
			}

			internal bool IsNonBlank(ShapeElement t)
			{
				return !string.IsNullOrWhiteSpace(t.GetLabel());
			}
		}

		internal static class PointMetrics
		{
			public static Func<Point2D2, Point2D2, double> PointDistanceMetric;

			public static Func<Point2D2, Point2D2, double> PointSpacingMetric;
		}
	}
}
