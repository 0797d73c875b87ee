/// <summary>
/// The Filters slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class PointTriple : ICurveKeyAccessor
{
    private ChannelData key;

    public PointTriple()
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
