/// <summary>
/// Holds an owning GlyphRecord, a Point2D3 and a weight; no behaviour.
/// </summary>
internal sealed class RunEntry
{
    public GlyphRecord Owner;
    public Point2D3 Metadata;
    public double Weight;

    public RunEntry()
    {
    }
}
