/// <summary>
/// A pool of fixed-size records of itemSize doubles. Removed slots go on freeList and are flagged
/// in freeFlags. Add reuses the most recently freed slot below the record count before growing.
/// </summary>
internal sealed class Context2 : Geometry2
{
    private uint itemSize;
    private global::System.Collections.Generic.List<bool> freeFlags = new global::System.Collections.Generic.List<bool>();
    private UIntVector freeList = new UIntVector();
    public Context2(uint size)
    {
        itemSize = size;
    }
    public void InitFrom(Geometry2 source, uint size)
    {
        itemSize = size;
        // source is typed Geometry2, so only the base data is copied. The free list and flags stay
        // as they were, and only the flag capacity is raised.
        CopyFrom(source);
        EnsureFlagCapacity(source.GetUsedElements());
    }
    public uint GetItemSize()
    {
        return itemSize;
    }
    public uint GetCapacity()
    {
        return base.GetLength();
    }
    public uint GetFreeCount()
    {
        return GetColumns() - GetFreeListHead();
    }
    public uint GetFreeListHead()
    {
        return ArrayFiller.CountBelow(freeList.GetBaseOffset(), freeList.GetEndOffset(), freeList, StringResources.GetString(923171969), GetColumns());
    }
    public bool Reserve(uint count)
    {
        return Reserve2(itemSize, count);
    }
    public bool Reserve2(uint size, uint count)
    {
        EnsureFlagCapacity(count);
        return TryReshapeFast(size, count, 1u);
    }
    public override void Clear()
    {
        base.Clear();
        // Free indices would refer to records that no longer exist after a clear.
        ClearFreeList();
    }

    public override void Reset()
    {
        base.Reset();
        ClearFreeList();
    }

    public void CopyFrom(Context2 source)
    {
        base.CopyFrom(source);
        CopyFreeList(source);
    }

    public void CopyFromIfDifferent(Context2 source)
    {
        // Self-copy is skipped because CopyFreeList clears freeList before appending the source's
        // list, which would empty it when source is this.
        if ((object)source == (object)this)
        {
            return;
        }
        ReshapeFrom(source);
        CopyFreeList(source);
    }
    public bool IsAllocated(uint index)
    {
        return index < GetColumns() && !IsFreed(index);
    }
    public bool TryStore(uint index, double[] item)
    {
        uint count = GetColumns();
        bool stored = true;
        // Only index == count appends; a smaller index overwrites that record in place.
        if (index == count)
        {
            if (index >= GetUsedElements())
            {
                // Appending past reserved space first reserves max(8, 2 * count) records, so a run
                // of appends grows geometrically: 0 -> 8, 8 -> 16, 16 -> 32.
                TryReshapeFast(itemSize, global::System.Math.Max(8u, 2u * count), 1u);
            }
            stored = Reshape(itemSize, count + 1u);
        }
        if (stored)
        {
            VectorKernels.CopyStrided(0u, item, ToOffset(index), (Geometry2)this, itemSize);
        }
        return stored;
    }

    public uint Add(double[] item)
    {
        uint index = TakeFreeSlot();
        if (!TryStore(index, item))
        {
            // UInt32.MaxValue signals that storage could not grow.
            index = global::System.UInt32.MaxValue;
        }
        return index;
    }
    public void Remove(uint index)
    {
        // Only flags the slot; the record's data and the record count stay unchanged until
        // Defragment. Each call pushes the index again, so free a slot only once.
        MarkFreed(index);
    }
    public UIntVector ExportCompacted()
    {
        UIntVector result = new UIntVector(GetColumns() + freeList.GetLength());
        uint position = result.GetBaseOffset() + GetColumns();
        ArrayFiller.FillSequential(result, 0u, position);
        ArrayFiller.CopyRange(freeList.GetBaseOffset(), freeList.GetEndOffset(), freeList, position, result.GetLength(), result);
        ArrayFiller.Sort(position, position + freeList.GetLength(), result);
        position = ArrayFiller.SetDifference(result.GetBaseOffset(), position, result, position, position + freeList.GetLength(), result);
        result.Resize(position - result.GetBaseOffset());
        return result;
    }
    public UIntVector CloneFreeList()
    {
        UIntVector result = new UIntVector();
        result.TryCopyFrom(freeList);
        return result;
    }

    public uint Defragment(UIntVector mapping)
    {
        uint target, source;
        uint count = GetColumns();
        uint freePosition, mapPosition;
        uint freeCount = GetFreeListHead();
        uint start = GetStartIndex();
        mapping.Clear();
        // Every old index starts unmapped (MaxValue); only surviving records get a new index.
        mapping.ResizeFill(count, global::System.UInt32.MaxValue);
        // This method treats GetFreeListHead as the number of freed slots. With none freed,
        // records keep their places and the full count is returned.
        if (freeCount == 0u)
        {
            ArrayFiller.FillSequential(mapping, 0u, mapping.GetLength());
            return count;
        }
        // Every slot is freed, so the pool empties and every mapping stays MaxValue.
        if (freeCount == count)
        {
            Clear();
            return 0u;
        }
        // The walk below expects freeList in ascending order with each index once. The MaxValue
        // sentinel keeps freePosition from running past the end, since every source index compares
        // below it.
        ArrayFiller.Sort(freeList.GetBaseOffset(), freeList.GetEndOffset(), freeList);
        freeList.Append(global::System.UInt32.MaxValue);
        freePosition = freeList.GetBaseOffset();
        mapPosition = mapping.GetBaseOffset();
        source = target = 0u;
        // Example: 5 records with 1 and 3 freed give mapping [0, Max, 1, Max, 2] and return 3.
        // Record 2 moves to slot 1 and record 4 to slot 2.
        while (source < count)
        {
            if (source < freeList.GetValueAt(freePosition))
            {
                // target never exceeds source, so each move copies downward onto a slot that was
                // already read or freed.
                if (target < source)
                {
                    VectorKernels.CopyStrided(start + itemSize * source, (Geometry2)this, start + itemSize * target, (Geometry2)this, itemSize);
                }
                uint newIndex = target;
                mapping.SetAt(mapPosition, newIndex);
                target++;
            }
            else
            {
                freePosition++;
            }
            source++;
            mapPosition++;
        }
        // No holes remain after compaction, so the free state is dropped.
        Reshape(itemSize, target);
        ClearFreeList();
        return target;
    }
    private bool IsFreed(uint index)
    {
        // Slots past the end of the flag list were never freed.
        if ((long)(ulong)index >= freeFlags.Count)
        {
            return false;
        }
        return freeFlags[global::System.Convert.ToInt32(index)];
    }

    private void MarkFreed(uint index)
    {
        freeList.Append(index);
        if ((long)(ulong)index >= freeFlags.Count)
        {
            // Extends freeFlags with false up to index so the flag for index can be set.
            for (int removeIndex = freeFlags.Count - 1; removeIndex >= (long)(ulong)(index + 1u); removeIndex--)
            {
                freeFlags.RemoveAt(removeIndex);
            }
            for (int insertIndex = freeFlags.Count; insertIndex < (long)(ulong)(index + 1u); insertIndex++)
            {
                freeFlags.Insert(insertIndex, false);
            }
        }
        freeFlags[global::System.Convert.ToInt32(index)] = true;
    }
    private uint TakeFreeSlot()
    {
        uint count = GetColumns();
        uint slot = count;
        // Pops the newest freed index and drops entries at or past count. If none qualify, slot
        // stays count and the record is appended.
        while (!freeList.IsEmpty() && slot >= count)
        {
            slot = freeList.Last();
            freeList.RemoveLast();
        }
        if ((long)(ulong)slot < freeFlags.Count)
        {
            freeFlags[global::System.Convert.ToInt32(slot)] = false;
        }
        return slot;
    }
    private void ClearFreeList()
    {
        freeList.Clear();
        freeFlags.Clear();
    }

    private void CopyFreeList(Context2 source)
    {
        freeList.Clear();
        freeList.Append(source.freeList, true);
        // freeFlags gets its own copy, so later frees in either pool do not show in the other.
        freeFlags = new global::System.Collections.Generic.List<bool>((global::System.Collections.Generic.IEnumerable<bool>)source.freeFlags);
    }

    private void EnsureFlagCapacity(uint count)
    {
        // Raises capacity only. Count stays the same, and capacity never shrinks here.
        if ((long)(ulong)count > freeFlags.Capacity)
        {
            freeFlags.Capacity = global::System.Convert.ToInt32(count);
        }
    }
}
