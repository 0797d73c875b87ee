/// <summary>
/// The Beta slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class GlyphInfo : ICurveKeyAccessor
{
    private ChannelData key;

    public GlyphInfo()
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
