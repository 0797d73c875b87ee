internal sealed class UnsupportedTransform : IDecoder
{
    private readonly bool hasAlpha;
    public UnsupportedTransform()
    {
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool HasAlpha()
    {
        return hasAlpha;
    }
    public byte[] Decode(System.Collections.Generic.IReadOnlyList<byte> data, ValueDictionary parameters, int index)
    {
        throw new System.NotSupportedException(ResourceStrings.GetString(984690491));
    }
}
