/*
 * Bins weighted double values between sorted edges and keeps a running minimum, maximum and
 * weighted sum, plus underflow and overflow counters. Edges come from one of two Configure calls.
 * One splits the data's range into equal widths and then counts that data. The other copies and
 * sorts the given edges and counts nothing. Add finds a value's bin with an upper-bound search
 * over the edges. Reset zeroes the counts but keeps the edges, while Clear drops both. The two
 * static Print methods read everything back through the getters, one to a stream and the console,
 * the other to the console only.
 */
using System;
using System.IO;

/// <summary>
/// Counts values into bins delimited by a sorted list of edges.
/// </summary>
internal sealed class Histogram
{
    #region private fields

    private uint overflow;
    private uint underflow;
    /// <summary>
    /// minimum and maximum start at opposite extremes so the first added value replaces both; until
    /// then they keep these sentinel values.
    /// </summary>
    private double minimum;
    private double maximum;
    private double sum;
    /// <summary>
    /// Once configured, edges has one more entry than counts: count i covers the span from edge i
    /// to edge i+1.
    /// </summary>
    private Bounds2 edges = new Bounds2();
    private IndexedSequence counts = new IndexedSequence();

    #endregion

    #region constructors

    /// <summary>
    /// Sets the same sentinel statistics as Clear; the edge and count sequences come from the field
    /// initializers.
    /// </summary>
    public Histogram()
    {
        this.overflow = 0u;
        this.underflow = 0u;
        this.minimum = double.MaxValue;
        this.maximum = double.MinValue;
        this.sum = 0d;
    }

    public Histogram(uint binCount, Bounds2 values)
    {
        // Configure also adds the values, so this histogram starts already filled.
        this.Configure(binCount, values);
    }

    public Histogram(Bounds2 binEdges)
    {
        // Only the edges are set here; no values are counted.
        this.Configure(binEdges);
    }

    public Histogram(Histogram other)
    {
        this.CopyFrom(other);
    }

    #endregion

    #region public methods

    /// <summary>
    /// Overwrites every field from other and returns this so the call can be chained.
    /// </summary>
    public Histogram CopyFrom(Histogram other)
    {
        this.underflow = other.underflow;
        this.overflow = other.overflow;
        this.minimum = other.minimum;
        this.maximum = other.maximum;
        this.sum = other.sum;
        this.edges.Assign(other.edges);
        this.counts.TryAssign(other.counts);
        return this;
    }

    /// <summary>
    /// Splits the range of the values into equal bins and adds the values.
    /// </summary>
    public void Configure(uint binCount, Bounds2 values)
    {
        // Clearing first means empty input or a zero bin count leaves a histogram with no bins,
        // not the previous layout.
        this.Clear();
        if (values.IsEmpty() || binCount == 0u)
            return;

        this.edges.Resize(binCount + 1u);
        this.counts.ResizeFill(binCount, 0u);
        Tuple<double, double> range = ArrayCopier.MinMax(values);
        // Example: binCount 4 with values spanning 0 to 8 gives a width of 2 and edges 0, 2, 4, 6,
        // 8.
        double width = (range.Item2 - range.Item1) / binCount;
        for (uint i = 0u; i < binCount + 1u; i++)
        {
            double edge = i * width + range.Item1;
            this.edges.SetAt(i, edge);
        }
        // Because edge 0 equals the smallest value, Add counts that value as underflow.
        this.Add(values);
    }

    /// <summary>
    /// Uses the given values, sorted, as bin edges.
    /// </summary>
    public void Configure(Bounds2 binEdges)
    {
        this.Clear();
        // Fewer than two edges cannot bound a bin, so the histogram stays cleared.
        if (binEdges.Length() < 2u)
            return;

        this.counts.ResizeFill(binEdges.Length() - 1u, 0u);
        this.edges.Assign(binEdges);
        // The edges are sorted in place after the copy, so unsorted input still gives the
        // ascending order that the search in Add relies on.
        RangeAlgorithms.Sort(this.edges.Begin(), this.edges.End(), this.edges);
    }

    public void Clear()
    {
        this.underflow = 0u;
        this.overflow = 0u;
        this.minimum = double.MaxValue;
        this.maximum = double.MinValue;
        this.sum = 0d;
        this.edges.Clear();
        this.counts.Clear();
    }

    public uint GetBinCount()
    {
        return this.counts.Length();
    }

    public Bounds2 GetBins()
    {
        return this.edges;
    }

    public double GetEdge(uint index)
    {
        return this.edges.GetAt(index);
    }

    public IndexedSequence GetCounts()
    {
        return this.counts;
    }

    public uint GetCount(uint index)
    {
        return this.counts.GetAt(index);
    }

    public uint GetTotal()
    {
        // Totals are weighted: each Add contributes its weight to underflow, overflow or one bin.
        // The bin sum is skipped when there are no bins.
        uint total = this.underflow + this.overflow;
        if (!this.counts.IsEmpty())
        {
            uint binned = ArrayCopier.Sum(this.counts);
            total += binned;
        }
        return total;
    }

    public uint GetOverflow()
    {
        return this.overflow;
    }

    public double GetMaximum()
    {
        return this.maximum;
    }

    public uint GetUnderflow()
    {
        return this.underflow;
    }

    public double GetMinimum()
    {
        return this.minimum;
    }

    public double GetMean()
    {
        // The weighted sum is divided by the weighted total. With a total of zero, the sum is
        // returned undivided.
        double mean = this.sum;
        if (this.GetTotal() > 0u)
            mean /= this.GetTotal();
        return mean;
    }

    /// <summary>
    /// Zeroes the counts and statistics but keeps the bin edges.
    /// </summary>
    public void Reset()
    {
        // Unlike Clear, this keeps the edges and the number of bins and only zeroes each count.
        this.overflow = 0u;
        this.underflow = 0u;
        this.minimum = double.MaxValue;
        this.maximum = double.MinValue;
        this.sum = 0d;
        ArrayCopier.Fill(0u, this.counts);
    }

    public void Add(double value)
    {
        this.Add(value, 1u);
    }

    public void Add(double value, uint weight)
    {
        // The statistics are updated before the edge check, so with no edges the minimum, maximum
        // and sum still change although nothing is counted.
        if (value < this.minimum)
            this.minimum = value;
        if (value > this.maximum)
            this.maximum = value;
        this.sum += weight * value;

        if (this.edges.IsEmpty())
            return;

        double first = this.edges.GetAt(0u);
        double last = this.edges.Back();
        // With edges 0, 2, 4, 6, 8: a value of 0 or less goes to underflow, and 8.5 goes to
        // overflow.
        if (value <= first)
        {
            this.underflow += weight;
            return;
        }
        if (value > last)
        {
            this.overflow += weight;
            return;
        }

        // UpperBound gives the position of the first edge greater than value; subtracting Begin
        // and one gives the bin whose lower edge is at or below value. Example: 3 finds edge 4 at
        // offset 2, giving bin 1; 2 also gives bin 1.
        uint index = RangeAlgorithms.UpperBound(this.edges.Begin(), this.edges.End(), this.edges, value) - this.edges.Begin() - 1u;
        // A value equal to the last edge makes UpperBound return End, giving an index equal to the
        // bin count. For example, 8 gives 4, which is clamped to the last bin, 3.
        if (index >= this.counts.Length())
            index = this.counts.Length() - 1u;
        uint current = this.counts.GetAt(index);
        this.counts.SetAt(index, current + weight);
    }

    public void Add(Bounds2 values)
    {
        // Unlike the single-value Add, this returns before touching the minimum, maximum or sum
        // when there are no edges.
        if (this.edges.IsEmpty() || values.IsEmpty())
            return;

        for (uint i = values.Begin(); i != values.End(); i++)
        {
            double value = values.GetAt(i);
            this.Add(value, 1u);
        }
    }

    /// <summary>
    /// Writes the histogram to the stream and to the console.
    /// </summary>
    public static void Print(Histogram histogram, StreamWriter writer)
    {
        // Every line goes both to writer and to the console; the texts come from the string
        // lookup.
        string line = string.Format(StringLookup.GetString(1159910129), (object)histogram.GetBinCount());
        writer.WriteLine(line);
        Console.WriteLine(line);
        line = string.Format(StringLookup.GetString(1159909674), (object)histogram.GetTotal());
        writer.WriteLine(line);
        Console.WriteLine(line);
        line = string.Format(StringLookup.GetString(1159909699), (object)histogram.GetOverflow());
        writer.WriteLine(line);
        Console.WriteLine(line);
        line = string.Format(StringLookup.GetString(1159909748), (object)histogram.GetUnderflow());
        writer.WriteLine(line);
        Console.WriteLine(line);

        // The statistics are printed only when something was counted.
        if (histogram.GetTotal() > 0u)
        {
            line = string.Format(StringLookup.GetString(1159909805), (object)histogram.GetMaximum().ToString(StringLookup.GetString(1159811407)));
            writer.WriteLine(line);
            Console.WriteLine(line);
            line = string.Format(StringLookup.GetString(1159909834), (object)histogram.GetMean().ToString(StringLookup.GetString(1159811407)));
            writer.WriteLine(line);
            Console.WriteLine(line);
            line = string.Format(StringLookup.GetString(1159909863), (object)histogram.GetMinimum().ToString(StringLookup.GetString(1159811407)));
            writer.WriteLine(line);
            Console.WriteLine(line);
        }

        line = string.Format(StringLookup.GetString(1159909404), Array.Empty<object>());
        writer.WriteLine(line);
        Console.WriteLine(line);

        // Bins are listed from the highest index down to 0. The unsigned loop ends after bin 1
        // because the decrement to 0 fails the test, and zero bins prints no rows.
        for (uint bin = histogram.GetBinCount(); bin >= 1u; bin--)
        {
            double lower = histogram.GetEdge(bin - 1u);
            double upper = histogram.GetEdge(bin);
            uint count = histogram.GetCount(bin - 1u);
            // The format depends on whether either edge sits at a double extreme; such an edge is
            // replaced by a fixed text instead of its number.
            if (lower > double.MinValue && upper < double.MaxValue)
            {
                line = string.Format(StringLookup.GetString(1159909440), new object[] { (int)bin - 1, lower.ToString(StringLookup.GetString(1159909478)), upper.ToString(StringLookup.GetString(1159909478)), count });
            }
            else if (upper < double.MaxValue)
            {
                line = string.Format(StringLookup.GetString(1159909497), new object[] { (int)bin - 1, StringLookup.GetString(1159909534), upper.ToString(StringLookup.GetString(1159909478)), count });
            }
            else if (lower > double.MinValue)
            {
                line = string.Format(StringLookup.GetString(1159909440), new object[] { (int)bin - 1, lower.ToString(StringLookup.GetString(1159909478)), StringLookup.GetString(1159909521), count });
            }
            else
            {
                line = string.Format(StringLookup.GetString(1159909497), new object[] { (int)bin - 1, StringLookup.GetString(1159909534), StringLookup.GetString(1159909521), count });
            }
            // Write is used rather than WriteLine, so any line break has to come from the format
            // text.
            writer.Write(line);
            Console.Write(line);
        }
    }

    /// <summary>
    /// Writes the histogram to the console.
    /// </summary>
    public static void Print(Histogram histogram)
    {
        // Console-only variant: values are joined by concatenation rather than formatted.
        Console.WriteLine(StringLookup.GetString(1159909596) + histogram.GetBinCount().ToString());
        Console.WriteLine(StringLookup.GetString(1159868181) + histogram.GetTotal().ToString());
        Console.WriteLine(StringLookup.GetString(1159868264) + histogram.GetOverflow().ToString());
        Console.WriteLine(StringLookup.GetString(1159868348) + histogram.GetUnderflow().ToString());

        // Unlike the stream variant, the bin rows are printed here only when the total is above
        // zero.
        if (histogram.GetTotal() > 0u)
        {
            Console.WriteLine(StringLookup.GetString(1159811384) + histogram.GetMaximum().ToString(StringLookup.GetString(1159811407)) + StringLookup.GetString(1159766025));
            Console.WriteLine(StringLookup.GetString(1159811418) + histogram.GetMean().ToString(StringLookup.GetString(1159811407)) + StringLookup.GetString(1159766025));
            Console.WriteLine(StringLookup.GetString(1159811433) + histogram.GetMinimum().ToString(StringLookup.GetString(1159811407)) + StringLookup.GetString(1159766025));
            Console.WriteLine();
            Console.WriteLine(StringLookup.GetString(1159868040));

            for (uint bin = histogram.GetBinCount(); bin >= 1u; bin--)
            {
                double lower = histogram.GetEdge(bin - 1u);
                double upper = histogram.GetEdge(bin);
                uint count = histogram.GetCount(bin - 1u);
                Console.WriteLine((bin - 1u).ToString() + StringLookup.GetString(1159811184) + lower.ToString() + StringLookup.GetString(1159778406) + upper.ToString() + StringLookup.GetString(1159811184) + count.ToString());
            }
        }
    }

    #endregion
}
