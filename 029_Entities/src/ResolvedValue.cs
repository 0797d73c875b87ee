using System.Collections.Generic;

/// <summary>
/// A value resolved from a property entry: either one byte sequence or a map of byte sequences by key.
/// </summary>
internal sealed class ResolvedValue
{
    private readonly ByteSequenceValue single;
    private readonly IDictionary<string, ByteSequenceValue> map;

    public ResolvedValue(ByteSequenceValue single)
    {
        this.single = single;
    }

    public ResolvedValue(IDictionary<string, ByteSequenceValue> map)
    {
        this.map = map;
    }
}
