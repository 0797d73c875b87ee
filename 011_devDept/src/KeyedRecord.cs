/// <summary>
/// The Eta slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class KeyedRecord : ICurveKeyAccessor
{
    private ChannelData key;

    public KeyedRecord()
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
