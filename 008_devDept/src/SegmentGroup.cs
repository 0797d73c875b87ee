/*
 * Holds an index, a RecordKind source and a list of Triple items, set once in the constructor and
 * returned by getters.
 */
using System.Collections.Generic;

internal sealed class SegmentGroup
{
    private readonly int index;
    private readonly RecordKind source;
    private readonly IReadOnlyList<Triple> items;

    public SegmentGroup(int index, RecordKind source, IReadOnlyList<Triple> items)
    {
        this.index = index;
        this.source = source;
        // Stores the caller's list reference without copying it.
        this.items = items;
    }

    public int GetIndex()
    {
        return index;
    }

    public RecordKind GetSource()
    {
        return source;
    }

    public IReadOnlyList<Triple> GetItems()
    {
        return items;
    }
}
