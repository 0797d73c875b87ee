/// <summary>
/// The Extents slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class BoundedRecord : ICurveKeyAccessor
{
    private ChannelData key;

    public BoundedRecord()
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
