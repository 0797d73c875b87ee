/*
 * Picks a pair of byte-row lists for an index: the base list always comes first, and the second is
 * a per-index override when one applies, otherwise the default list.
 */
using System;
using System.Collections.Generic;

internal sealed class ColorSpaceSelector
{
    private readonly ReadOnlyByteRowList baseRows;

    private readonly ReadOnlyByteRowList defaultRows;

    private readonly bool hasOverrides;

    private readonly IIndexMapper indexMapper;

    private readonly IReadOnlyList<ReadOnlyByteRowList> overrides;

    /// <summary>
    /// With this constructor hasOverrides stays false, so Resolve never touches the null mapper or
    /// override list.
    /// </summary>
    public ColorSpaceSelector(ReadOnlyByteRowList baseList, ReadOnlyByteRowList defaultList)
    {
        baseRows = baseList;
        defaultRows = defaultList;
    }

    public ColorSpaceSelector(ReadOnlyByteRowList baseList, ReadOnlyByteRowList defaultList, IIndexMapper mapper, IReadOnlyList<ReadOnlyByteRowList> overrideLists)
    {
        baseRows = baseList;
        defaultRows = defaultList;
        indexMapper = mapper;
        overrides = overrideLists;
        hasOverrides = true;
    }

    public (ReadOnlyByteRowList, ReadOnlyByteRowList) Resolve(int index)
    {
        if (!hasOverrides) return ValueTuple.Create(baseRows, defaultRows);
        int mapped = indexMapper.MapIndex(index);
        // With three overrides, a mapped value of 3 or -1 falls back to the default, while 2
        // selects overrides[2]; a null entry there also falls back.
        if (mapped < 0 || mapped >= overrides.Count) return ValueTuple.Create(baseRows, defaultRows);
        ReadOnlyByteRowList selected = overrides[mapped];
        return ValueTuple.Create(baseRows, selected ?? defaultRows);
    }
}
