/// <summary>
/// The Profiles slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class LayoutNode : ICurveKeyAccessor
{
    private ChannelData key;

    public LayoutNode()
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
