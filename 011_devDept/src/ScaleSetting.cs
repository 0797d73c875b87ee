/// <summary>
/// The Counts slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class ScaleSetting : ICurveKeyAccessor
{
    private ChannelData key;

    public ScaleSetting()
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
