/// <summary>
/// Why a licence item is written to XML: a plain save, the canonical form that is signed, or a
/// release document whose references must all resolve.
/// </summary>
internal enum SerializationContext
{
    Default = 0,
    Signing = 1,
    Release = 2
}
