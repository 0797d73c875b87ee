/*
 * Holds three small data types: a record of run timings and counts, a color record whose
 * ChannelData key is read and written only through GetKey and SetKey, and a factory that reads
 * index lists from a ParameterBlock through IndexReader.
 */
using System.Collections.Generic;

internal sealed class RunStatistics
{
    public long StartTicks;

    public long StopTicks;

    public long CallCount;

    public long RetryCount;

    public long ByteCount;

    public double ElapsedSeconds;

    public double AverageSeconds;
}

internal sealed class Color16Record : ICurveKeyAccessor
{
    private ChannelData _key;

    public Gradient Mode;

    public ushort Red;

    public ushort Green;

    public ushort Blue;

    public uint Flags;

    public ChannelData GetKey()
    {
        return _key;
    }

    public void SetKey(ChannelData key)
    {
        _key = key;
    }
}

internal sealed class IndexGroups2
{
    public IndexGroups2(IList<int> first, IList<int> second, IList<int> third)
    {
    }

    public static IndexGroups2 CreateFromSource(ParameterBlock source)
    {
        // Below a scale of 9 only two lists are read and the third argument is null; at 9 or above
        // a third list is read, in the same order.
        if (source.GetScale() < 9d)
            return new IndexGroups2(IndexReader.ReadMappedIndices(source, default(ElementKind)), IndexReader.ReadMappedIndices(source, default(ElementKind)), null);

        return new IndexGroups2(IndexReader.ReadMappedIndices(source, default(ElementKind)), IndexReader.ReadMappedIndices(source, default(ElementKind)), IndexReader.ReadMappedIndices(source, default(ElementKind)));
    }
}
