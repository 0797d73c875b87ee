/// <summary>
/// The Alpha slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class Placeholder5 : ICurveKeyAccessor
{
    private ChannelData key;

    public Placeholder5()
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
