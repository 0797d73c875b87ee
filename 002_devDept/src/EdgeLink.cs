/// <summary>
/// Mutable record of three ahr references and an index. The three-argument constructor leaves
/// Target null.
/// </summary>
internal sealed class EdgeLink
{
    public ahr Source;
    public ahr Target;
    public ahr Via;
    public int Index;

    public EdgeLink()
    {
    }

    public EdgeLink(ahr source, ahr via, int index)
    {
        Source = source;
        Via = via;
        Index = index;
    }
}
