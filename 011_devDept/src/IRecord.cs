internal class IRecord : ICurveKeyAccessor
{
    private ChannelData key;
    public uint Id;
    public char Code;
    public Frame2 Left;
    public Frame2[] Children;
    public Frame2 Right;
    public Frame2 Parent;

    public ChannelData GetKey()
    {
        return key;
    }

    public void SetKey(ChannelData value)
    {
        key = value;
    }
}
