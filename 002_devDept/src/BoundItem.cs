/// <summary>
/// Immutable triple that ties an index and its nq source to the DecimalBounds that owns it.
/// </summary>
internal sealed class BoundItem
{
    private readonly int index;

    private readonly nq source;

    private readonly DecimalBounds owner;

    public BoundItem(int index, nq source, DecimalBounds owner)
    {
        this.index = index;
        this.source = source;
        this.owner = owner;
    }

    public int GetIndex()
    {
        return this.index;
    }

    public nq GetSource()
    {
        return this.source;
    }

    public DecimalBounds GetOwner()
    {
        return this.owner;
    }
}
