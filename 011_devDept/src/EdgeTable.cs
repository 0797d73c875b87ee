/// <summary>
/// The Edges slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class EdgeTable : ICurveKeyAccessor
{
    private ChannelData key;

    public EdgeTable()
    {
    }

    public ChannelData GetKey()
    {
        return key;
    }

    public void SetKey(ChannelData value)
    {
        key = value;
    }
}
