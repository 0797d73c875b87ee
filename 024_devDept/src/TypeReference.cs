/// <summary>
/// Pairs a KeyWrapper target with a ReferenceKind, both fixed at construction and returned
/// unchanged.
/// </summary>
internal sealed class TypeReference
{
    readonly KeyWrapper target;
    readonly ReferenceKind kind;

    public TypeReference(KeyWrapper fontInfo, ReferenceKind mode)
    {
        target = fontInfo;
        kind = mode;
    }
    public KeyWrapper GetTarget()
    {
        return target;
    }
    public ReferenceKind GetKind()
    {
        return kind;
    }
    public enum ReferenceKind
    {
        Type1,
        TrueType,
        FromSubtype
    }
}
