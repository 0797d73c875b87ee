/// <summary>
/// The Limits slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class LimitTable : ICurveKeyAccessor
{
    private ChannelData key;

    public LimitTable()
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
