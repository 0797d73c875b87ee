/// <summary>
/// Copies a sequence into an array and reads it as consecutive pairs, where index picks the pair.
/// GetFirstValue returns values[2*index] and GetSecondValue values[2*index+1]; for values {1,2,3,4}
/// with index 1 they return 3 and 4. Index is not checked at construction, so a bad index throws
/// only when a value is read, and a default instance has a null array. The decimal constructors
/// cast each element to double through delegates held in static fields of the nested cache class.
/// Each delegate is created on first use and reused after that.
/// </summary>
internal struct DoubleArrayView
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly System.Collections.Generic.IReadOnlyList<double> values;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int index;
    public DoubleArrayView(
        System.Collections.Generic.IEnumerable<decimal>
            a) : this(
        System.Linq.Enumerable.Select(a, DoubleArrayView.DoubleConversionCache.FirstToDouble ?? (DoubleArrayView.DoubleConversionCache.FirstToDouble = new System.Func<decimal, double>(DoubleArrayView.DoubleConversionCache.Instance.ConvertFirst))),
        0)
    {
    }

    public DoubleArrayView(
        System.Collections.Generic.IEnumerable<decimal>
            a, int b) : this(
        System.Linq.Enumerable.Select(a, DoubleArrayView.DoubleConversionCache.SecondToDouble ?? (DoubleArrayView.DoubleConversionCache.SecondToDouble = new System.Func<decimal, double>(DoubleArrayView.DoubleConversionCache.Instance.ConvertSecond))),
        b)
    {
    }

    public DoubleArrayView(
        System.Collections.Generic.IEnumerable<double>
            a) : this(a, 0)
    {
    }

    public DoubleArrayView(
        System.Collections.Generic.IEnumerable<double>
            a,
        int
            b)
    {
        values = System.Linq.Enumerable.ToArray(a);
        index = b;
    }

    public double GetFirstValue()
    {
        return values[index * 2];
    }

    public double GetSecondValue()
    {
        return values[index * 2 + 1];
    }

    [System.Serializable]
    private sealed class DoubleConversionCache
    {
        public static System.Func<decimal, double> FirstToDouble;
        public static System.Func<decimal, double> SecondToDouble;
        public static readonly DoubleArrayView.DoubleConversionCache Instance = new DoubleArrayView.DoubleConversionCache();
        public DoubleConversionCache()
        {
        }

        internal double ConvertFirst(
            decimal
                a)
        {
            return (double)a;
        }

        internal double ConvertSecond(
            decimal a)
        {
            return (double)a;
        }
    }
}
