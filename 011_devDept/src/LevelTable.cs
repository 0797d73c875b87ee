/// <summary>
/// The Levels slot of a ChannelData record: it carries only the key of the channel that owns it.
/// </summary>
internal sealed class LevelTable : ICurveKeyAccessor
{
    private ChannelData key;

    public LevelTable()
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
