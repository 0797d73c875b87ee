internal sealed class IndexedBlock
{
    private Identifier payload;

    private ElementKind2 kind;

    /// <summary>
    /// The third value read is not stored; only the node count picks the element kind.
    /// </summary>
    public IndexedBlock(Identifier a, int b, int c)
    {
        payload = a;
        kind = ElementKind2.FromNodeCount(b);
    }

    public Identifier GetPayload()
    {
        return payload;
    }

    public ElementKind2 GetElementKind()
    {
        return kind;
    }

    /// <summary>
    /// Reads the identifier first, then two aligned ints: the node count and one further value.
    /// </summary>
    public static IndexedBlock Read(ParameterBlock a)
    {
        ByteBuffer buffer = a.GetSource();
        return new IndexedBlock(Identifier.Read(a), buffer.ReadAlignedInt(), buffer.ReadAlignedInt());
    }
}
