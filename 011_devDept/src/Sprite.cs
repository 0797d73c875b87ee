internal sealed class Sprite : ICurveKeyAccessor
{
    private ChannelData key;

    public double Scale;

    public char Layer;

    public Vector33 Min;

    public Vector33 Max;

    public ushort Width;

    public char Mask;

    public ushort Stride;

    public Bundle[] Frames2;

    public Frame2 Clip;

    public Sprite()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ChannelData GetKey()
    {
        return key;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetKey(ChannelData a)
    {
        key = a;
    }
}
