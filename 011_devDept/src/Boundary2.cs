/// <summary>
/// The Ranges slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class Boundary2 : ICurveKeyAccessor
{
    private ChannelData key;

    public Boundary2()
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
