/*
 * Groups resource sources into clusters by the positions of their boxes, splitting by turns along
 * a primary and a secondary coordinate. Sources with blank text are dropped first.
 * SplitAlongPrimary sorts a group and merges overlapping or nearby intervals into ranges, then
 * passes each range's members to SplitAlongSecondary. SplitAlongSecondary does the same on the
 * other coordinate and calls back into SplitAlongPrimary. Recursion ends when a group is too small
 * by the checks at the start of each pass, or when a secondary pass finds one range while depth is
 * already 1. ClusterSettings supplies the thresholds, plus the title and description given to
 * every resulting record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class IntervalClusterer : ISequenceConverter
{
    private readonly ClusterSettings settings;

    public IntervalClusterer() : this(new ClusterSettings())
    {
    }

    public IntervalClusterer(ClusterSettings settings)
    {
        this.settings = settings ?? throw new ArgumentNullException(ResourceStrings.GetString(984732546));
    }

    /// <summary>
    /// Shared instance built with default settings; that settings object is created inside the
    /// constructor chain and this class never hands it out.
    /// </summary>
    static private readonly IntervalClusterer defaultInstance = new IntervalClusterer();
    static public IntervalClusterer GetDefault()
    {
        return defaultInstance;
    }

    public IReadOnlyList<ResourceRecord> MapToList(IEnumerable<ResourceSource> sources)
    {
        if (sources == null || !sources.Any())
        {
            return EmptyCollections<ResourceRecord>.GetEmpty();
        }
        // The settings are read on every call, so changes made through the ClusterSettings setters
        // apply to the next mapping.
        return MapToList(sources, settings.GetMinimumSpan(), settings.GetWidthMeasure(), settings.GetGapMeasure(), settings.GetTitle(), settings.GetDescription());
    }

    private IReadOnlyList<ResourceRecord> MapToList(IEnumerable<ResourceSource> sources, double minimumSpan, Func<IEnumerable<ShapeElement>, double> widthMeasure, Func<IEnumerable<ShapeElement>, double> gapMeasure, string title, string description)
    {
        // This filter is deferred, so it runs again each time sources is enumerated: once by Any
        // and again when the acp is built.
        sources = sources.Where(source => !string.IsNullOrWhiteSpace(source.aaoq()));
        if (!sources.Any())
        {
            return EmptyCollections<ResourceRecord>.GetEmpty();
        }

        var all = new acp(sources);
        var result = SplitAlongPrimary(all, minimumSpan, widthMeasure, gapMeasure, 0);
        // When the top-level split returns a single group rather than a set of clusters, the
        // result is cast back to acp and becomes one record.
        if (result.__n6bf4fc3414cb374473e9a6a2())
        {
            return new List<ResourceRecord>
            {
                new ResourceRecord((result as acp).nbx(title), description)
            };
        }

        var clusters = result.__nde14669f097a765d9e1462c5();
        return clusters.Count > 0 ? clusters.ConvertAll((cluster) => new ResourceRecord(cluster.nbx(title), description)) : new List<ResourceRecord>();
    }

    /// <summary>
    /// Sorts by each box's lower bound on the primary coordinate, merges the boxes into ranges, and
    /// sends each range's members to the secondary pass at the same depth.
    /// </summary>
    private buv SplitAlongPrimary(acp group, double minimumSpan, Func<IEnumerable<ShapeElement>, double> widthMeasure, Func<IEnumerable<ShapeElement>, double> gapMeasure, int depth)
    {
        ResourceSource[] sorted = group.nbw().OrderBy(v => ks.gfz(v.aaos()).sgn()).ToArray();
        if (sorted.Length == 0)
        {
            return new buv((buv[])null);
        }

        group = new acp(sorted);
        // A group stops splitting when it is small, or when the value from aamd().sgj() is within
        // minimumSpan.
        if (group.__n167f58943aa42204e67ee5a4() <= 1 || group.aamd().sgj() <= minimumSpan)
        {
            return group;
        }

        var i = 0;
        // The merge threshold comes from widthMeasure over the shape elements of every item in the
        // group.
        double threshold = widthMeasure(sorted.SelectMany(v => v.aaou()));
        var ranges = new List<ValueRange>();
        var first = ks.gfz(sorted[0].aaos());
        ValueRange range = new ValueRange(first.sgn(), first.sgp());
        int count = sorted.Length;
        for (i = 1; i < count; i++)
        {
            PdfRectangle box = ks.gfz(sorted[i].aaos());
            // Because items are sorted by lower bound, an overlapping box can only push the
            // range's upper end outward, never its lower end.
            if (range.Contains(box.sgn()) || range.Contains(box.sgp()))
            {
                if (box.sgn() >= range.GetLower() && box.sgn() <= range.GetUpper() && box.sgp() > range.GetUpper())
                {
                    range.SetUpper(box.sgp());
                }
            }
            else if (box.sgn() - range.GetUpper() <= threshold)
            {
                // A box starting within threshold of the range's end joins the range. For example,
                // with upper 10 and threshold 2, a box starting at 11.5 extends the range to that
                // box's upper bound.
                range.SetUpper(box.sgp());
            }
            else if (range.GetUpper() - range.GetLower() < minimumSpan)
            {
                // A range still narrower than minimumSpan absorbs the next box whatever the gap,
                // so narrow runs are not cut off alone.
                range.SetUpper(box.sgp());
            }
            else if (i != count - 1)
            {
                // On the final item this branch is skipped. A far last box is therefore left
                // outside every range and comes back below as a leftover.
                ranges.Add(range);
                range = new ValueRange(box.sgn(), box.sgp());
            }

            if (i == count - 1)
            {
                ranges.Add(range);
            }
        }

        // Lazy: each range selects the items whose whole box lies inside it, and this is evaluated
        // again by the cluster and leftover queries below.
        var groups = ranges.Select(span => group.nbw().Where(v =>
        {
            var bounds = ks.gfz(v.aaos());
            return bounds.sgn() >= span.GetLower() && bounds.sgp() <= span.GetUpper();
        }));

        var clusters = groups
            .Where(items => items.Any())
            .Select(items => new acp(items))
            .Select(cluster => SplitAlongSecondary(cluster, minimumSpan, widthMeasure, gapMeasure, depth))
            .ToList();

        // Items inside no range, such as a last box beyond the threshold, each become a
        // single-item cluster unless their text is blank.
        var leftovers = group.nbw().Except(groups.SelectMany(v => v))
            .Where(item => !string.IsNullOrWhiteSpace(item.aaoq()))
            .ToList();

        if (leftovers.Count > 0)
        {
            clusters.AddRange(leftovers.Select(v => new acp(new ResourceSource[] { v })));
        }

        return new buv(clusters);
    }

    /// <summary>
    /// Mirrors SplitAlongPrimary on the other coordinate using gapMeasure. It has no minimum-span
    /// rule, and it calls back into SplitAlongPrimary.
    /// </summary>
    private buv SplitAlongSecondary(acp group, double minimumSpan, Func<IEnumerable<ShapeElement>, double> widthMeasure, Func<IEnumerable<ShapeElement>, double> gapMeasure, int depth)
    {
        ResourceSource[] sorted = group.nbw().OrderBy(v => ks.gfz(v.aaos()).sgq()).ToArray();
        if (sorted.Length == 0)
        {
            return new buv((buv[])null);
        }

        group = new acp(sorted);
        if (group.__n167f58943aa42204e67ee5a4() <= 1)
        {
            return group;
        }

        var i = 0;
        double threshold = gapMeasure(sorted.SelectMany(v => v.aaou()));
        var ranges = new List<ValueRange>();
        var first = ks.gfz(sorted[0].aaos());
        ValueRange range = new ValueRange(first.sgq(), first.sgo());
        int count = sorted.Length;
        for (i = 1; i < count; i++)
        {
            PdfRectangle box = ks.gfz(sorted[i].aaos());
            if (range.Contains(box.sgq()) || range.Contains(box.sgo()))
            {
                if (box.sgq() >= range.GetLower() && box.sgq() <= range.GetUpper() && box.sgo() > range.GetUpper())
                {
                    range.SetUpper(box.sgo());
                }
            }
            else if (box.sgq() - range.GetUpper() <= threshold)
            {
                range.SetUpper(box.sgo());
            }
            else if (i != count - 1)
            {
                ranges.Add(range);
                range = new ValueRange(box.sgq(), box.sgo());
            }

            if (i == count - 1)
            {
                ranges.Add(range);
            }
        }

        // This bounds the recursion when neither coordinate splits. At depth 0, one range raises
        // depth to 1 and the primary pass is retried; if that pass also finds one range, the next
        // secondary pass returns the group.
        if (ranges.Count == 1)
        {
            if (depth >= 1)
            {
                return group;
            }
            depth++;
        }

        var groups = ranges.Select(span => group.nbw().Where(v =>
        {
            var bounds = ks.gfz(v.aaos());
            return bounds.sgq() >= span.GetLower() && bounds.sgo() <= span.GetUpper();
        }));

        var clusters = groups
            .Where(items => items.Any())
            .Select(items => new acp(items))
            .Select(cluster => SplitAlongPrimary(cluster, minimumSpan, widthMeasure, gapMeasure, depth))
            .ToList();

        var leftovers = group.nbw().Except(groups.SelectMany(v => v))
            .Where(item => !string.IsNullOrWhiteSpace(item.aaoq()))
            .ToList();

        if (leftovers.Count > 0)
        {
            clusters.AddRange(leftovers.Select(v => new acp(new ResourceSource[] { v })));
        }

        return new buv(clusters);
    }

    /// <summary>
    /// Mutable defaults for the clusterer: a minimum span of 1, the two threshold functions, and
    /// the record title and description.
    /// </summary>
    public sealed class ClusterSettings : IDisplayInfo, ILevelCounter
    {
        private int level = -1;
        private string title = ResourceStrings.GetString(984740881);
        private string description = ResourceStrings.GetString(984734448);
        private double minimumSpan = 1d;
        /// <summary>
        /// For each element, takes the larger of its weight and brush sgj value, each rounded to
        /// three decimals, then reduces them with bwz.aawy. If that gives NaN or 0, the mean is
        /// used instead, and Average throws InvalidOperationException when there are no elements.
        /// </summary>
        private Func<IEnumerable<ShapeElement>, double> widthMeasure = (IEnumerable<ShapeElement> elements) =>
       {
           var values = elements.Select(element => Math.Max(
                       Math.Round(element.GetWeight(), 3),
                       Math.Round(element.GetBrush().sgj(), 3)));

           var result = bwz.aawy(values);
           if (double.IsNaN(result) || result == 0)
           {
               result = values.Average();
           }

           return result;
       };

        /// <summary>
        /// Reduces the rounded brush sgk values the same way, then scales by 1.5; for example, a
        /// result of 4 becomes a gap threshold of 6.
        /// </summary>
        Func<IEnumerable<ShapeElement>, double> gapMeasure = (IEnumerable<ShapeElement> elements) =>
        {
            var values = elements.Select(element => Math.Round(element.GetBrush().sgk(), 3));
            var result = bwz.aawy(values);
            if (double.IsNaN(result) || result == 0)
            {
                result = values.Average();
            }

            return result * 1.5;
        };

        public int GetLevel()
        {
            return level;
        }

        public void SetLevel(int value)
        {
            level = value;
        }

        public string GetTitle()
        {
            return title;
        }

        public void SetTitle(string value)
        {
            title = value;
        }

        public string GetDescription()
        {
            return description;
        }

        public void SetDescription(string value)
        {
            description = value;
        }

        public double GetMinimumSpan()
        {
            return minimumSpan;
        }

        public void SetMinimumSpan(double value)
        {
            minimumSpan = value;
        }

        public Func<IEnumerable<ShapeElement>, double> GetWidthMeasure()
        {
            return widthMeasure;
        }

        public void SetWidthMeasure(Func<IEnumerable<ShapeElement>, double> value)
        {
            widthMeasure = value;
        }

        public Func<IEnumerable<ShapeElement>, double> GetGapMeasure()
        {
            return gapMeasure;
        }

        public void SetGapMeasure(Func<IEnumerable<ShapeElement>, double> value)
        {
            gapMeasure = value;
        }
    }

    /// <summary>
    /// A mutable struct that the loops change in place through SetUpper. Adding it to a list stores
    /// a copy, taken at that moment.
    /// </summary>
    private struct ValueRange
    {
        private double upper;
        private double lower;

        public ValueRange(double lowerValue, double upperValue)
        {
            SetUpper(upperValue);
            SetLower(lowerValue);
        }

        public double GetUpper()
        {
            return upper;
        }

        public void SetUpper(double value)
        {
            upper = value;
        }

        public double GetLower()
        {
            return lower;
        }

        public void SetLower(double value)
        {
            lower = value;
        }

        public bool Contains(double value)
        {
            // Both bounds are inclusive, so a box starting exactly at the range's upper end counts
            // as overlapping.
            return value >= GetLower() && value <= GetUpper();
        }
    }
}
