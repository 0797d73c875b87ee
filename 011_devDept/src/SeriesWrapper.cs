internal sealed class SeriesWrapper : ValueSource
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public PointSegment Series = new PointSegment();

    public SeriesWrapper(PointSegment segment)
    {
        Series = new PointSegment(segment);
    }
    public override DistributionKind CreateModel()
    {
        return default(DistributionKind);
    }
    public override double GetScale()
    {
        return Series.Length();
    }
    public override Vector32 Sample(double u)
    {
        return new Vector32(Series.PointAt(u));
    }
}
