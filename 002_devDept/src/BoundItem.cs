/// <summary>
/// Immutable triple that ties an index and its fit mode to the DecimalBounds that owns it.
/// </summary>
internal sealed class BoundItem
{
    private readonly int index;

    private readonly FitMode source;

    private readonly DecimalBounds owner;

    public BoundItem(int index, FitMode source, DecimalBounds owner)
    {
        this.index = index;
        this.source = source;
        this.owner = owner;
    }

    public int GetIndex()
    {
        return this.index;
    }

    public FitMode GetSource()
    {
        return this.source;
    }

    public DecimalBounds GetOwner()
    {
        return this.owner;
    }
}
