/*
 * PairBuilder turns a list of Annotation2 items into SourceRow pairs, using a PairBuilderOptions
 * object that holds a distance metric, two point metrics, two filters and a grouping switch.
 * ConvertRows uses default options, and BuildPairs checks the options before handing the work to a
 * six-argument overload. With grouping on, annotations are first split by alignment and pairs are
 * formed only within each group. The nested options class supplies defaults that every setter can
 * replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class PairBuilder : IRowConverter
{
    public PairBuilder()
    {
    }

    private static readonly PairBuilder instance = new PairBuilder();
    public static PairBuilder GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// A new default options object is created on each call, so grouping is on and the default
    /// metrics and filters apply.
    /// </summary>
    public System.Collections.Generic.IEnumerable<SourceRow> ConvertRows(System.Collections.Generic.IReadOnlyList<Annotation2> annotations)
    {
        return BuildPairs(annotations, new PairBuilderOptions());
    }

    public System.Collections.Generic.IEnumerable<SourceRow> BuildPairs(System.Collections.Generic.IReadOnlyList<Annotation2> annotations, IndexedItem item)
    {
        // Any IndexedItem that is not a PairBuilderOptions is rejected with ArgumentException.
        if (!(item is PairBuilder.PairBuilderOptions options))
        {
            throw new ArgumentException(StringTable.plg(-908906346), StringTable.plg(-908906293));
        }

        // Null or empty input returns an empty sequence rather than throwing.
        if (annotations == null || annotations.Count == 0)
        {
            return EmptyArray<SourceRow>.Get();
        }
        // With grouping off, all annotations are paired together in one pass using the left
        // metric.
        if (!options.IsGrouped())
        {
            return this.BuildPairs(annotations, options.GetDistanceMetric(), options.GetLeftMetric(), options.GetNonBlankFilter(), options.GetLabelFilter(), options.GetIndex());
        }

        // The annotations are split by their hip() alignment and each group is paired separately.
        // The alh, alk, ali and alj groups use the right metric and the alg group uses the left
        // one, and the rows are appended in that order. Annotations with any other alignment
        // produce no rows.
        List<SourceRow> rows = BuildPairs((System.Collections.Generic.IReadOnlyList<Annotation2>)annotations.Where<Annotation2>((annotation) => annotation.hip() == Alignment.alh).ToList(), options.GetDistanceMetric(), options.GetRightMetric(), options.GetNonBlankFilter(), options.GetLabelFilter(), options.GetIndex());
        rows.AddRange(BuildPairs((System.Collections.Generic.IReadOnlyList<Annotation2>)annotations.Where<Annotation2>((annotation) => annotation.hip() == Alignment.alk).ToList(), options.GetDistanceMetric(), options.GetRightMetric(), options.GetNonBlankFilter(), options.GetLabelFilter(), options.GetIndex()));
        rows.AddRange(BuildPairs((System.Collections.Generic.IReadOnlyList<Annotation2>)annotations.Where<Annotation2>((annotation) => annotation.hip() == Alignment.ali).ToList(), options.GetDistanceMetric(), options.GetRightMetric(), options.GetNonBlankFilter(), options.GetLabelFilter(), options.GetIndex()));
        rows.AddRange(BuildPairs((System.Collections.Generic.IReadOnlyList<Annotation2>)annotations.Where<Annotation2>((annotation) => annotation.hip() == Alignment.alj).ToList(), options.GetDistanceMetric(), options.GetRightMetric(), options.GetNonBlankFilter(), options.GetLabelFilter(), options.GetIndex()));
        rows.AddRange(BuildPairs((System.Collections.Generic.IReadOnlyList<Annotation2>)annotations.Where<Annotation2>((annotation) => annotation.hip() == Alignment.alg).ToList(), options.GetDistanceMetric(), options.GetLeftMetric(), options.GetNonBlankFilter(), options.GetLabelFilter(), options.GetIndex()));
        return rows;
    }

    public sealed class PairBuilderOptions : IndexedItem
    {
        /// <summary>
        /// The default tolerance is 0.2 times the largest of both widths' absolute values, both
        /// hit() magnitudes and both hjb() values. For example, widths 3 and 5, hit 2 and 1, and
        /// hjb 4 and 0 give a maximum of 5 and a distance of 1.0. The result is doubled when either
        /// annotation has alignment alg.
        /// </summary>
        private System.Func<Annotation2, Annotation2, double> distanceMetric = (first, second) =>
        {
            double distance = Math.Max(Math.Max(Math.Max(Math.Max(Math.Max(Math.Abs(first.hiu().Width), Math.Abs(second.hiu().Width)), Math.Abs(first.hit())), Math.Abs(second.hit())), first.hjb()), second.hjb()) * 0.2;
            if (first.hip() == Alignment.alg || second.hip() == Alignment.alg)
            {
                return 2 * distance;
            }
            return distance;
        };

        private System.Func<Point2, Point2, double> leftMetric = MathUtil.vym;

        private System.Func<Point2, Point2, double> rightMetric = MathUtil.vyo;

        /// <summary>
        /// A pair is accepted only when the second annotation's hio() text is not blank; the first
        /// annotation is not checked.
        /// </summary>
        private System.Func<Annotation2, Annotation2, bool> labelFilter = (first, second) => !string.IsNullOrWhiteSpace(second.hio());

        private System.Func<Annotation2, bool> nonBlankFilter = (annotation) => !string.IsNullOrWhiteSpace(annotation.hio());

        /// <summary>
        /// Grouping by alignment is on by default.
        /// </summary>
        private bool grouped = true;

        public PairBuilderOptions()
        {
        }

        public System.Func<Annotation2, Annotation2, double> GetDistanceMetric()
        {
            return this.distanceMetric;
        }

        public void SetDistanceMetric(System.Func<Annotation2, Annotation2, double> metric)
        {
            this.distanceMetric = metric;
        }

        public System.Func<Point2, Point2, double> GetLeftMetric()
        {
            return this.leftMetric;
        }

        public void SetLeftMetric(System.Func<Point2, Point2, double> metric)
        {
            this.leftMetric = metric;
        }

        public System.Func<Point2, Point2, double> GetRightMetric()
        {
            return this.rightMetric;
        }

        public void SetRightMetric(System.Func<Point2, Point2, double> metric)
        {
            this.rightMetric = metric;
        }

        public System.Func<Annotation2, Annotation2, bool> GetLabelFilter()
        {
            return this.labelFilter;
        }

        public void SetLabelFilter(System.Func<Annotation2, Annotation2, bool> filter)
        {
            this.labelFilter = filter;
        }

        public System.Func<Annotation2, bool> GetNonBlankFilter()
        {
            return this.nonBlankFilter;
        }

        public void SetNonBlankFilter(System.Func<Annotation2, bool> filter)
        {
            this.nonBlankFilter = filter;
        }

        public bool IsGrouped()
        {
            return this.grouped;
        }

        public void SetGrouped(bool value)
        {
            this.grouped = value;
        }
    }
}

