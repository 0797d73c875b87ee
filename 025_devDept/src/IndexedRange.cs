/// <summary>
/// An index with a lower and an upper value.
/// </summary>
internal sealed class IndexedRange
{
    /// <summary>
    /// Nothing here requires Low to be at most High.
    /// </summary>
    public int Index;
    public double Low;
    public double High;

    public IndexedRange(int index, double low, double high)
    {
        this.Index = index;
        this.Low = low;
        this.High = high;
    }
}
