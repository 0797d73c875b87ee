/*
 * Set of uint indexes backed by a HashSet, with virtual Clear, Add and Contains so that subclasses
 * can override them.
 */
using System.Collections.Generic;

internal class UIntHashSet
{
    private HashSet<uint> visitedIndexes = new HashSet<uint>();

    public UIntHashSet()
    {
    }

    public virtual void Clear()
    {
        visitedIndexes.Clear();
    }

    public virtual void Add(uint index)
    {
        visitedIndexes.Add(index);
    }

    public virtual bool Contains(uint index)
    {
        return visitedIndexes.Contains(index);
    }
}
