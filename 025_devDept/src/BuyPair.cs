/// <summary>
/// A pair of block references.
/// </summary>
internal sealed class BuyPair : ModelBase
{
    /// <summary>
    /// Both references are null until assigned.
    /// </summary>
    public BlockInfo Primary;
    public BlockInfo Secondary;

    public BuyPair()
    {
    }
}
