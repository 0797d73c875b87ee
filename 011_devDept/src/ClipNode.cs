internal sealed class ClipNode : ICountable
{
    private VersionedHeader header;

    /// <summary>
    /// value is accepted but never stored.
    /// </summary>
    public ClipNode(VersionedHeader header, float value)
    {
        this.header = header;
    }

    public int Count()
    {
        return header.Count();
    }
    public static ClipNode FromSource(ParameterBlock block)
    {
        return new ClipNode(VersionedHeader.Read(block), block.GetSource().ReadAlignedFloat());
    }
}
