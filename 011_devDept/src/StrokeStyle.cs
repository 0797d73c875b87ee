/// <summary>
/// The Curves slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class StrokeStyle : ICurveKeyAccessor
{
    private ChannelData key;

    public StrokeStyle()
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
