/*
 * Orders data items by first measuring how far apart neighbouring items typically are, then using
 * those measures, scaled by settings, to drive segment and result enumeration. OrderItems drops
 * items whose abiv() text is blank. It calls TryComputeAverages to get an aligned distance mean
 * and a gap mean from each item's nearest neighbours, multiplies them by the spacing and secondary
 * scales, and feeds EnumerateSegments and then EnumerateResults. Each mean is the average of the
 * fullest bucket of a fixed-width histogram, so values in sparser buckets do not shift it.
 * AnalyzerSettings holds the ranges, scales, bucket widths, tolerance, texts and parallelism value
 * that the pipeline reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

internal sealed partial class PairGeometryAnalyzer : IItemOrderer
{
    /// <summary>
    /// Settings read on every public OrderItems call; the reference is fixed at construction, so
    /// one analyzer always reads the same settings object.
    /// </summary>
    private readonly AnalyzerSettings _Parameter;
    public PairGeometryAnalyzer()
        : this(new AnalyzerSettings()) { }
    public PairGeometryAnalyzer(AnalyzerSettings parameter)
    {
        this._Parameter = (parameter) ?? throw new ArgumentNullException(nameof(parameter));
    }
    /// <summary>
    /// Shared analyzer built with default AnalyzerSettings, returned by GetInstance.
    /// </summary>
    private static readonly PairGeometryAnalyzer _instance = new PairGeometryAnalyzer();
    static public PairGeometryAnalyzer GetInstance()
    {
        return _instance;
    }

    public IReadOnlyList<ItemRecord> OrderItems(IEnumerable<DataItem> rowDatas)
    {
        // Any() and the later ToList() each enumerate the input, so a lazily produced sequence is
        // walked twice.
        if (rowDatas == null || !rowDatas.Any())
            return EmptyArray<ItemRecord>.Get();

        // Unpacks every setting into arguments; the settings value becomes the parallelism limit,
        // and its default of -1 leaves Parallel.For unbounded.
        return OrderItems(rowDatas.ToList(),
                          this._Parameter.GetPrimaryBearingRange(),
                          this._Parameter.GetSpacingScale(),
                          this._Parameter.GetSpacingCount(),
                          this._Parameter.GetSecondaryBearingRange(),
                          this._Parameter.GetSecondaryScale(),
                          this._Parameter.GetSecondaryCount(),
                          this._Parameter.GetTertiaryBearingRange(),
                          this._Parameter.GetTolerance(),
                          this._Parameter.GetLabel(),
                          this._Parameter.GetCaption(),
                          this._Parameter.GetValue());
    }
    private IReadOnlyList<ItemRecord> OrderItems(
                                                 IReadOnlyList<DataItem> RowDatas,
                                                 Interval primaryBearingRange,
                                                 double spacingScale,
                                                 int spacingCount,
                                                 Interval secondaryBearingRange,
                                                 double secondaryScale,
                                                 int secondaryCount,
                                                 Interval tertiaryBearingRange,
                                                 double tolerance,
                                                 string label,
                                                 string caption,
                                                 int parallelism)
    {
        // Items whose abiv() text is null, empty or whitespace never reach the averaging or
        // segment steps.
        RowDatas = RowDatas.Where(i => !string.IsNullOrWhiteSpace(i.abiv())).ToList();
        if (RowDatas.Count == 0)
        {
            return EmptyArray<ItemRecord>.Get();
        }

        // On failure only a missing mean is NaN; it is replaced by 0, which makes the matching
        // allowed or reference deviation 0 instead of NaN.
        if (!TryComputeAverages(RowDatas, primaryBearingRange, spacingCount, secondaryBearingRange, secondaryCount, parallelism,
                                out double alignedMean, out double gapMean))
        {
            if (double.IsNaN(alignedMean))
            {
                alignedMean = 0;
            }
            if (double.IsNaN(gapMean))
            {
                gapMean = 0;
            }
        }
        // Example: the default spacing scale 3 with an aligned mean of 4.2 allows a deviation of
        // 12.6.
        double allowedDeviation = spacingScale * alignedMean;
        var segments = EnumerateSegments(RowDatas, allowedDeviation, primaryBearingRange, label, parallelism).ToArray();

        // Example: the default secondary scale 1.3 with a gap mean of 5 gives a reference
        // deviation of 6.5.
        double refernceDeviation = secondaryScale * gapMean;
        return EnumerateResults(segments, refernceDeviation, tertiaryBearingRange, tolerance, caption, parallelism).ToList();
    }

    /// <summary>
    /// Collects two distance samples per item in parallel and returns true only when both sample
    /// sets were non-empty; otherwise the missing mean comes out as NaN.
    /// </summary>
    public static bool TryComputeAverages(IReadOnlyList<DataItem> RowDatas,
                                          Interval alignedRange,
                                          int alignedStep,
                                          Interval crossRange,
                                          int gapStep,
                                          int parallelism,
                                          out double alignedMean,
                                          out double gapMean)
    {
        var parallelOptions = new System.Threading.Tasks.ParallelOptions()
        {
            MaxDegreeOfParallelism = parallelism,
        };

        // ConcurrentBag is needed because the Parallel.For body adds samples from many threads at
        // once.
        var alignedDistances = new ConcurrentBag<double>();
        var gapDistances = new ConcurrentBag<double>();

        // The tree is keyed on each item's third bounds corner, while the queries below use the
        // fourth or first corner of the current item.
        var tree = new NearestSearchTree<DataItem>(RowDatas,
                                                   (x => x.GetBounds().ThirdCorner())
                                                  );

        System.Threading.Tasks.Parallel.For(0, RowDatas.Count,
                                            parallelOptions,
                                            (i) =>
                                            {
                                                var current = RowDatas[i];
                                                // Aligned samples: for up to two nearest neighbours,
                                                // keep the corner-to-corner distance only when
                                                // CalAngle_T falls in the aligned range.
                                                foreach (var j in tree.FindNearestK(current, 2, x => x.GetBounds().FourthCorner(), (x, y) => CostFunctions.xew(x, y)))
                                                {
                                                    if (alignedRange.Contains(CalAngle_T(current, j.Item1)))
                                                        alignedDistances.Add(CostFunctions.xew(current.GetBounds().FourthCorner(), j.Item1.GetBounds().ThirdCorner()));
                                                }
                                                // Gap samples: neighbours found from the first
                                                // corner whose centre-to-centre bearing, from
                                                // CalAngle_Y, falls in the cross range.
                                                foreach (var j in tree.FindNearestK(current, 2, x => x.GetBounds().FirstCorner(), (x, y) => CostFunctions.xew(x, y)))
                                                {
                                                    var angle = CalAngle_Y(current, j.Item1);
                                                    if (crossRange.Contains(angle))
                                                    {
                                                        var distance = CostFunctions.xew(current.GetBounds().Center(), j.Item1.GetBounds().Center());
                                                        // CalAngle_Y gives a non-negative angle; folding
                                                        // values above 90 by 180 lets 150 and 30 describe
                                                        // the same sideways offset.
                                                        if (angle > 90d)
                                                        {
                                                            angle -= 180d;
                                                        }
                                                        // cos(90 - angle) equals sin(angle), so this is the
                                                        // centre distance across the item's direction minus
                                                        // both half heights. Example: distance 10 at angle
                                                        // 90 with heights 4 and 6 gives 10 - 2 - 3 = 5.
                                                        var gap = Math.Abs(distance * Math.Cos((90d - angle) * Math.PI / 180d))
                                                                  - current.GetBounds().Height() / 2d
                                                                  - j.Item1.GetBounds().Height() / 2d;
                                                        // Negative gaps, where the two items overlap across
                                                        // that direction, are dropped.
                                                        if (gap >= 0d)
                                                            gapDistances.Add(gap);
                                                    }
                                                }
                                            });
        var CalMeanNullable_aligned = CalMeanNullable(alignedDistances, alignedStep);
        var CalMeanNullable_gap = CalMeanNullable(gapDistances, gapStep);
        alignedMean = CalMeanNullable_aligned ?? double.NaN;
        gapMean = CalMeanNullable_gap ?? double.NaN;
        return CalMeanNullable_aligned.HasValue && CalMeanNullable_gap.HasValue;
    }

    /// <summary>
    /// Histogram mode mean: samples go into buckets of width step starting at 0, and the result is
    /// the average of the bucket holding the most samples. Empty input returns null before step is
    /// checked.
    /// </summary>
    private static double? CalMeanNullable(IEnumerable<double> samples, int stepSize)
    {
        var step = stepSize;
        if (!samples.Any())
        {
            return null;
        }
        if (step <= 0)
        {
            throw new ArgumentException(nameof(step), nameof(step) + " must be a strictyle positive value");
        }
        // A zero maximum keeps the requested step; otherwise the step is capped at the rounded-up
        // maximum, so at least one full bucket covers all samples.
        int maxLines = (int)(Math.Ceiling(samples.Max()));
        if (maxLines == 0)
        {
            maxLines = step;
        }
        else
        {
            step = (stepSize > maxLines) ? maxLines : stepSize;
        }
        // Builds ceil(maxLines / step) + 1 buckets keyed 0, step, 2·step and so on. Example:
        // samples 1.2, 3.5, 4.1, 4.8 with step 2 give maxLines 5 and keys 0, 2, 4, 6.
        var maxLines_List = Enumerable.Range(0, (int)(Math.Ceiling((((double)maxLines) / ((double)step))) + 1))
                                           .Select(m => m * step).ToDictionary(m => m, m => new List<double>());
        foreach (var sample in samples)
        {
            // Continuing the example, the indices are 0, 1, 2, 2, so bucket 4 holds 4.1 and 4.8.
            // Negative samples give a negative index and throw.
            var index = (int)(Math.Floor(sample / step));
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(sample), nameof(sample));
            }
            maxLines_List[maxLines_List.Keys.ElementAt(index)].Add(sample);
        }
        List<double> values_List = null;
        foreach (var keyValuePair in maxLines_List)
        {
            // Strictly greater keeps the earliest bucket on ties, so equal counts favour smaller
            // values; the example returns (4.1 + 4.8) / 2 = 4.45.
            if (values_List is null || keyValuePair.Value.Count > values_List.Count)
            {
                values_List = keyValuePair.Value;
            }
        }
        if (values_List is null)
        {
            return null;
        }
        return values_List.Average();
    }

    /// <summary>
    /// Bearing from n1's fourth corner to n2's third corner, relative to n1's angle after xfc, then
    /// folded by 180 so that, for example, 120 becomes -60 and opposite directions compare as
    /// aligned.
    /// </summary>
    private static double CalAngle_T(DataItem n1, DataItem n2)
    {
        var start = n1.GetBounds().FourthCorner();
        double bearing = CostFunctions.xez(start, n2.GetBounds().ThirdCorner());
        double second_diff = CostFunctions.xfc(bearing - n1.GetBounds().Angle());
        if (second_diff > 90)
        {
            second_diff -= 180;
        }
        else if (second_diff < -90)
        {
            second_diff += 180;
        }
        return second_diff;
    }

    /// <summary>
    /// Scores line b against line a as the absolute perpendicular offset. The score is positive
    /// infinity when the segments do not overlap, a projection fails, or the angle folded into
    /// [-90, 90] lies outside the range, so lower scores mean better matches.
    /// </summary>
    private static double ScoreLines(Line a, Line b, Interval range, double tolerance)
    {
        if (TryIntersectSegments(a, b, tolerance, out double angle, out double overlap, out double offset))
        {
            if (angle > 90d)
            {
                angle -= 180d;
            }
            else if (angle < -90d)
            {
                angle += 180d;
            }
            if (!range.Contains(angle))
            {
                return double.PositiveInfinity;
            }
            return Math.Abs(offset);
        }
        return double.PositiveInfinity;
    }

    /// <summary>
    /// Compares segment b with segment a. It projects a's endpoints onto b's line and takes the
    /// middle two of the four sorted points along b as the shared stretch. It reports the angle
    /// between them, the stretch length divided by b.rhv() as overlap, and the stretch midpoint's
    /// signed perpendicular distance from a's line as offset.
    /// </summary>
    public static bool TryIntersectSegments(Line a, Line b, double tolerance, out double angle, out double overlap, out double offset)
    {
        // Matching segments short-circuit to a perfect result; endpoints are compared in order, so
        // a reversed copy of a does not take this path.
        if (AreSame(a, b, tolerance))
        {
            angle = 0d;
            overlap = 1d;
            offset = 0d;
            return true;
        }
        double ax = a.rhx().GetX() - a.rhw().GetX();
        double ay = a.rhx().GetY() - a.rhw().GetY();
        double bx = b.rhx().GetX() - b.rhw().GetX();
        double by = b.rhx().GetY() - b.rhw().GetY();
        angle = CostFunctions.xfc((Math.Atan2(by, bx) - Math.Atan2(ay, ax)) * 180d / Math.PI);

        DoublePoint? start = Project(a.rhw().GetX(), a.rhw().GetY(), b.rhw().GetX(), b.rhw().GetY(), ax, ay, bx, by, tolerance);
        DoublePoint? end = Project(a.rhx().GetX(), a.rhx().GetY(), b.rhx().GetX(), b.rhx().GetY(), ax, ay, bx, by, tolerance);
        // A failed projection leaves no stretch to measure, so both overlap and offset are NaN.
        if (!start.HasValue || !end.HasValue)
        {
            overlap = double.NaN;
            offset = double.NaN;
            return false;
        }
        DoublePoint[] points = new DoublePoint[] { b.rhw(), b.rhx(), start.Value, end.Value };
        // Points are ordered along b's dominant axis: by x unless b is exactly vertical, then by
        // y; a zero-length b leaves them unsorted.
        if (bx != 0d)
        {
            points = points.OrderBy(p => p.GetX())
                           .ThenBy(p => p.GetY())
                           .ToArray();
        }
        else if (by != 0d)
        {
            points = points.OrderBy(p => p.GetY())
                           .ToArray();
        }
        DoublePoint first = points[1];
        DoublePoint second = points[2];
        bool inside = true;
        // The middle pair counts as inside only if both points lie within b and within the
        // projected copy of a; otherwise overlap is made negative and the method returns false.
        if (!IsBetween(b.rhw(), b.rhx(), first) || !IsBetween(b.rhw(), b.rhx(), second)
            || !IsBetween(start.Value, end.Value, first) || !IsBetween(start.Value, end.Value, second))
        {
            inside = false;
        }
        double length = CostFunctions.xew(first, second);
        overlap = (inside ? length : -length) / b.rhv();
        double midX = (first.GetX() + second.GetX()) / 2d;
        double midY = (first.GetY() + second.GetY()) / 2d;
        if (!FloatComparer.aarr(ax, tolerance) && !FloatComparer.aarr(ay, tolerance))
        {
            // Algebraically (ay·dx − ax·dy)·sign(ay)/|a|: the signed distance from the midpoint to
            // a's line. The branches below handle a nearly vertical or nearly horizontal a, where
            // ax/ay is unusable.
            offset = ((midX - a.rhw().GetX()) - (midY - a.rhw().GetY()) * ax / ay) / Math.Sqrt(ax * ax / (ay * ay) + 1d);
        }
        else if (FloatComparer.aarr(ax, tolerance))
        {
            offset = midX - a.rhw().GetX();
        }
        else
        {
            offset = midY - a.rhw().GetY();
        }
        return inside;
    }

    /// <summary>
    /// Returns the point on the line through q with direction b where the line through p
    /// perpendicular to direction a crosses it; the check guards the division by a·b, which is zero
    /// for perpendicular directions.
    /// </summary>
    private static DoublePoint? Project(double px, double py, double qx, double qy, double ax, double ay, double bx, double by, double tolerance)
    {
        double yProduct = ay * by;
        double xProduct = ax * bx;
        double dot = yProduct + xProduct;
        if (FloatComparer.aarr(dot, tolerance))
        {
            return null;
        }
        double x, y;
        if (!FloatComparer.aarr(bx, tolerance))
        {
            // Solves ax(x − px) + ay(y − py) = 0 with y on b's line. Example on this branch:
            // p=(10,0), q=(2,1), a=(10,0), b=(6,0) give dot 60, x = 600/60 = 10, y = 1.
            x = (px * xProduct + qx * yProduct + bx * ay * (py - qy)) / dot;
            y = by / bx * (x - qx) + qy;
        }
        else
        {
            y = (py * yProduct + qy * xProduct + by * ax * (px - qx)) / dot;
            x = qx;
        }
        return new DoublePoint(x, y);
    }

    /// <summary>
    /// True when point's projection onto start→end falls within the segment, ends included.
    /// Example: start (0,0), end (4,0), point (5,1) gives dot 20 &gt; 16, so false.
    /// </summary>
    private static bool IsBetween(DoublePoint start, DoublePoint end, DoublePoint point)
    {
        double px = point.GetX() - start.GetX();
        double py = point.GetY() - start.GetY();
        double ex = end.GetX() - start.GetX();
        double ey = end.GetY() - start.GetY();
        double dot = px * ex + py * ey;
        return dot >= 0d && dot <= ex * ex + ey * ey;
    }

    private static bool AreSame(Line a, Line b, double tolerance)
    {
        if (FloatComparer.aarr(a.rhw().GetX() - b.rhw().GetX(), tolerance))
        {
            if (FloatComparer.aarr(a.rhw().GetY() - b.rhw().GetY(), tolerance))
            {
                if (FloatComparer.aarr(a.rhx().GetX() - b.rhx().GetX(), tolerance))
                {
                    return FloatComparer.aarr(a.rhx().GetY() - b.rhx().GetY(), tolerance);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Bearing from n1's centre to n2's centre relative to n1's angle after xfc; negative results
    /// get 180 added, so -30 becomes 150 and both opposite directions map to one value.
    /// </summary>
    private static double CalAngle_Y(DataItem n1, DataItem n2)
    {
        var center = n1.GetBounds().Center();
        double bearing = CostFunctions.xez(center, n2.GetBounds().Center());
        double s = CostFunctions.xfc(bearing - n1.GetBounds().Angle());
        if (s < 0d)
        {
            s += 180d;
        }
        return s;
    }

    /// <summary>
    /// Closed range used for angle checks; both ends count as inside. The constructor rejects min
    /// &gt;= max, but default(Interval) skips it and yields [0, 0].
    /// </summary>
    public struct Interval
    {
        private readonly double min;
        private readonly double max;
        public Interval(double min, double max)
        {
            if (min>=max)
            {
                throw new ArgumentException("min>=max isn't the same!!");
            }
            this.min = min;
            this.max = max;
        }
        public readonly double GetMinimum() { return this.min; }
        public readonly double GetMaximum() { return this.max; }
        public bool Contains(double angle)
        {
            return angle >= GetMinimum() && angle <= GetMaximum();
        }
    }

    /// <summary>
    /// Mutable settings with defaults. The value field feeds MaxDegreeOfParallelism, and the two
    /// counts are the bucket widths for the aligned and gap histograms, which must be positive
    /// whenever samples exist.
    /// </summary>
    public sealed class AnalyzerSettings : ILabelled, IIntValueHolder
    {
        /// <summary>
        /// -1 is the value ParallelOptions treats as no limit on parallelism.
        /// </summary>
        private int _value = -1;
        private string _label = StringTable.lha(873906206);
        private string _caption = StringTable.lha(873917097);
        /// <summary>
        /// Passed to every FloatComparer.aarr check in the line geometry.
        /// </summary>
        private double _tolerance = 0.001;
        private Interval _primaryBearingRange = new Interval(-30d, 30d);
        private double _spacingScale = 3d;
        private int _spacingCount = 10;
        private Interval _secondaryBearingRange = new Interval(45d, 135d);
        private double _secondaryScale = 1.3;
        private int _secondaryCount = 10;
        private Interval _tertiaryBearingRange = new Interval(-30d, 30d);

        public AnalyzerSettings()
        {
        }
        public int GetValue() { return this._value; }
        public void SetValue(int value) { this._value = value; }
        public string GetLabel() { return this._label; }
        public void SetLabel(string value) { this._label = value; }
        public string GetCaption() { return this._caption; }
        public void SetCaption(string value) { this._caption = value; }
        public double GetTolerance() { return this._tolerance; }
        public void SetTolerance(double value) { this._tolerance = value; }
        public Interval GetPrimaryBearingRange() { return this._primaryBearingRange; }
        public void SetPrimaryBearingRange(Interval value) { this._primaryBearingRange = value; }
        public double GetSpacingScale() { return this._spacingScale; }
        public void SetSpacingScale(double value) { this._spacingScale = value; }
        public int GetSpacingCount() { return this._spacingCount; }
        public void SetSpacingCount(int value) { this._spacingCount = value; }
        public Interval GetSecondaryBearingRange() { return this._secondaryBearingRange; }
        public void SetSecondaryBearingRange(Interval value) { this._secondaryBearingRange = value; }
        public double GetSecondaryScale() { return this._secondaryScale; }
        public void SetSecondaryScale(double value) { this._secondaryScale = value; }
        public int GetSecondaryCount() { return this._secondaryCount; }
        public void SetSecondaryCount(int value) { this._secondaryCount = value; }
        public Interval GetTertiaryBearingRange() { return this._tertiaryBearingRange; }
        public void SetTertiaryBearingRange(Interval value) { this._tertiaryBearingRange = value; }
    }
}
