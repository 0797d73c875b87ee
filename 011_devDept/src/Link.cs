internal sealed class Link
{
    private ChannelData owner;

    public char Letter;

    public Vector33 Position;

    public Link()
    {
    }

    /// <summary>
    /// Unlike the other link accessors, these carry no SpecialName attribute and are not part of
    /// ICurveKeyAccessor.
    /// </summary>
    public ChannelData GetOwner()
    {
        return owner;
    }

    public void SetOwner(ChannelData a)
    {
        owner = a;
    }
}
