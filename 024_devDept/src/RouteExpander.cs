/*
 * Maps line annotations to data items through a six-argument MapRecords overload, with its
 * settings taken from SearchOptions. When merging is on, annotations are split into five groups by
 * direction, each group is mapped separately, and the results are concatenated in the order
 * left-to-right, bottom-to-top, right-to-left, top-to-bottom, unknown. The four known directions
 * use the pair cost and the unknown group uses the segment cost. When merging is off, the whole
 * list goes through once with the segment cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class RouteExpander : IRecordMapper
{
    /// <summary>
    /// Held by reference, so calling setters on these options later changes how MapRecords behaves.
    /// </summary>
    private readonly SearchOptions options;

    public RouteExpander() : this(new SearchOptions())
    {
    }

    public RouteExpander(SearchOptions searchOptions)
    {
        options = searchOptions ?? throw new ArgumentNullException(nameof(searchOptions));
    }

    /// <summary>
    /// One shared instance with default options, created when the type is initialized.
    /// </summary>
    private static readonly RouteExpander defaultInstance = new RouteExpander();
    public static RouteExpander GetDefault() => defaultInstance;

    public System.Collections.Generic.IEnumerable<DataItem> MapRecords(IReadOnlyList<LineAnnotation> annotations)
    {
        // A null or empty list returns an empty array without reading any option.
        if (annotations == null || annotations.Count == 0)
        {
            return EmptyArray<DataItem>.Get();
        }

        // Each group is a separate call, so annotations with different directions are never mapped
        // together.
        if (options.IsMerging())
        {
            var result = MapRecords(annotations.Where(annotation => annotation.GetDirection() == SegmentKind.LeftToRight).ToList(), options.GetDistance(), options.GetPairCost(), options.GetNonBlank(), options.GetTextFilter(), options.GetValue());
            result.AddRange(MapRecords(annotations.Where(annotation => annotation.GetDirection() == SegmentKind.BottomToTop).ToList(), options.GetDistance(), options.GetPairCost(), options.GetNonBlank(), options.GetTextFilter(), options.GetValue()));
            result.AddRange(MapRecords(annotations.Where(annotation => annotation.GetDirection() == SegmentKind.RightToLeft).ToList(), options.GetDistance(), options.GetPairCost(), options.GetNonBlank(), options.GetTextFilter(), options.GetValue()));
            result.AddRange(MapRecords(annotations.Where(annotation => annotation.GetDirection() == SegmentKind.TopToBottom).ToList(), options.GetDistance(), options.GetPairCost(), options.GetNonBlank(), options.GetTextFilter(), options.GetValue()));
            // Unknown-direction annotations use the segment cost, like the unsplit path below, not
            // the pair cost.
            result.AddRange(MapRecords(annotations.Where(annotation => annotation.GetDirection() == SegmentKind.Unknown).ToList(), options.GetDistance(), options.GetSegmentCost(), options.GetNonBlank(), options.GetTextFilter(), options.GetValue()));
            return result;
        }

        // Without merging, all annotations share one call and the segment cost.
        return MapRecords(annotations, options.GetDistance(), options.GetSegmentCost(), options.GetNonBlank(), options.GetTextFilter(), options.GetValue());
    }

    /// <summary>
    /// Mutable settings for the mapping: a distance rule, two cost functions, two label filters, an
    /// integer passed as the last argument, and the merging switch.
    /// </summary>
    public sealed class SearchOptions : OptionsBase, IIntValueHolder
    {
        #region Private fields

        private int intValue;
        private Func<LineAnnotation, LineAnnotation, double> distance;
        private Func<DoublePoint, DoublePoint, double> segmentCost;
        private Func<DoublePoint, DoublePoint, double> pairCost;
        private Func<LineAnnotation, LineAnnotation, bool> textFilter;
        private Func<LineAnnotation, bool> nonBlank;
        private bool merging;

        #endregion

        public SearchOptions()
        {
            // Defaults to -1 until SetValue changes it.
            intValue = -1;
            distance = (first, second) =>
            {
                var bounds = first.GetColor();
                var firstWidth = Math.Abs(bounds.Width());
                bounds = second.GetColor();

                // For example, bound widths 10 and 8, start widths 3 and 4, and opacities 1 and 1
                // give a maximum of 10, so the tolerance is 2. Opacities are not made absolute.
                var tolerance = Math.Max(
                                Math.Max(
                                        Math.Max(
                                                Math.Max(
                                                        Math.Max(
                                                                firstWidth,
                                                                Math.Abs(bounds.Width())),
                                                        Math.Abs(first.GetStartWidth())),
                                                Math.Abs(second.GetStartWidth())),
                                        first.GetOpacity()),
                                second.GetOpacity()) *
                                    0.2;

                // If either annotation has an unknown direction, the tolerance doubles; in the
                // example above, 2 becomes 4.
                if (first.GetDirection() == SegmentKind.Unknown || second.GetDirection() == SegmentKind.Unknown)
                {
                    return 2 * tolerance;
                }

                return tolerance;
            };
            segmentCost = CostFunctions.xew;
            pairCost = CostFunctions.xey;
            // Only the second annotation's label is tested; the first one is ignored.
            textFilter = (first, second) =>
            {
                return !string.IsNullOrWhiteSpace(second.GetLabel());
            };
            nonBlank = annotation =>
            {
                return !string.IsNullOrWhiteSpace(annotation.GetLabel());
            };
            // Merging is on by default, so the direction split applies unless SetMerging(false) is
            // called.
            merging = true;
        }

        #region GetValue, SetValue

        public int GetValue() => intValue;
        public void SetValue(int value)
        {
            intValue = value;
        }

        #endregion

        #region GetDistance, SetDistance

        public Func<LineAnnotation, LineAnnotation, double> GetDistance() => distance;
        public void SetDistance(Func<LineAnnotation, LineAnnotation, double> value)
        {
            distance = value;
        }

        #endregion

        #region GetSegmentCost, SetSegmentCost

        public Func<DoublePoint, DoublePoint, double> GetSegmentCost() => segmentCost;
        public void SetSegmentCost(Func<DoublePoint, DoublePoint, double> value)
        {
            segmentCost = value;
        }

        #endregion

        #region GetPairCost, SetPairCost

        public Func<DoublePoint, DoublePoint, double> GetPairCost() => pairCost;
        public void SetPairCost(Func<DoublePoint, DoublePoint, double> value)
        {
            pairCost = value;
        }

        #endregion

        #region GetTextFilter, SetTextFilter

        public Func<LineAnnotation, LineAnnotation, bool> GetTextFilter() => textFilter;
        public void SetTextFilter(Func<LineAnnotation, LineAnnotation, bool> value)
        {
            textFilter = value;
        }

        #endregion

        #region GetNonBlank, SetNonBlank

        public Func<LineAnnotation, bool> GetNonBlank() => nonBlank;
        public void SetNonBlank(Func<LineAnnotation, bool> value)
        {
            nonBlank = value;
        }

        #endregion

        #region IsMerging, SetMerging

        public bool IsMerging() => merging;
        public void SetMerging(bool value)
        {
            merging = value;
        }
        #endregion
    }
}
