internal sealed class LabelHolder : ICurveKeyAccessor
{
    /// <summary>
    /// Null until SetKey is called. The constructor does not set the owning channel.
    /// </summary>
    private ChannelData key;

    public string Caption;

    public LabelHolder()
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
