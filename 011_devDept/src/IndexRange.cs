/// <summary>
/// Holds unsigned start and end indices as public fields, with no check on their order.
/// </summary>
internal sealed class IndexRange
{
    public uint StartIndex;

    public uint EndIndex;
}
