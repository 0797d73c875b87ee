/// <summary>
/// The Shifts slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class FontFile2 : ICurveKeyAccessor
{
    private ChannelData key;

    public FontFile2()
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
