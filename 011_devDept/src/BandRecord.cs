/// <summary>
/// The Bands slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class BandRecord : ICurveKeyAccessor
{
    private ChannelData key;

    public BandRecord()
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
