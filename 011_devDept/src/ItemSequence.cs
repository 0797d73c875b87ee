/*
 * Represents a window of count items starting at offset inside a GrowableArray of Segment2 values
 * that several sequences can share. The copy constructors, Slice and CopyStateFrom take the other
 * sequence's storage without copying elements, so writes through one view are seen by every view
 * on that storage. Reset gives this sequence fresh, empty storage. Methods that take a relative
 * index add offset, while the indexer, GetFirst and GetLast use absolute storage indices.
 */
using System;

internal sealed class ItemSequence
{
    private uint count;

    private uint offset;

    private GrowableArray<Segment2> items = new GrowableArray<Segment2>();

    public ItemSequence(ItemSequence other)
    {
        items = other.items;
        count = other.count;
        offset = other.offset;
    }

    /// <summary>
    /// Slicing start 2, length 3 from a view with offset 4 gives offset 6 and count 3, covering
    /// storage slots 6 to 8.
    /// </summary>
    public ItemSequence(ItemSequence source, uint start, uint length)
    {
        items = source.items;
        count = length;
        offset = source.offset + start;
    }

    public ItemSequence()
    {
        items = new GrowableArray<Segment2>();
        count = 0;
        offset = 0;
    }

    /// <summary>
    /// count is clamped to the capacity the storage actually got, so a smaller allocation gives a
    /// shorter sequence.
    /// </summary>
    public ItemSequence(uint size)
    {
        this.items = new GrowableArray<Segment2>(size);

        count = size;
        offset = 0;

        if (items.Capacity() < size)
            count = items.Capacity();
    }

    public ItemSequence(uint size, Segment2 value)
    {
        this.items = new GrowableArray<Segment2>(size, value);

        count = size;
        offset = 0;

        if (items.Capacity() < size)
            count = items.Capacity();
    }

    public void SetAt(uint index, Segment2 value)
    {
        items.SetAt(index + offset, value);
    }

    public uint GetOffset()
    {
        return offset;
    }

    public uint GetBaseIndex()
    {
        return offset;
    }

    public uint GetFirstIndex()
    {
        return this.GetBaseIndex();
    }

    public uint GetEndIndex()
    {
        return offset + count;
    }

    public uint GetLimitIndex()
    {
        return this.GetEndIndex();
    }

    /// <summary>
    /// Writes value into each slot of the view through TryAppend, ignoring its result, and returns
    /// value.
    /// </summary>
    public Segment2 FillWith(Segment2 value)
    {
        for (uint i = 0; i < this.GetSize(); i++)
        {
            items.TryAppend(offset + i, value);
        }

        return value;
    }

    public ItemSequence AssignFrom(ItemSequence other)
    {
        CopyStateFrom(other);
        return this;
    }

    public void CopyStateFrom(ItemSequence other)
    {
        items = other.items;
        offset = other.offset;
        count = other.count;
    }

    /// <summary>
    /// Returns true at once for the same object. Otherwise the view is emptied, resized to other's
    /// size and filled item by item. It returns false when the resize cannot reach that size, and
    /// in that case no items are copied.
    /// </summary>
    public bool TryAssign(ItemSequence other)
    {
        bool ret = true;

        if (ReferenceEquals(this, other))
        {
            return ret;
        }

        // With shared storage, the view first takes other's offset, so each SetAt below writes an
        // item back into its own slot.
        if (ReferenceEquals(items, other.items))
        {
            CopyStateFrom(other);
        }

        Clear();

        if (!other.IsEmpty())
        {
            ret = Resize(other.GetSize());

            if (ret)
            {
                for (uint i = 0; i < other.GetSize(); i++)
                {
                    SetAt(i, other.GetItem(i));
                }
            }
        }

        return ret;
    }

    public Segment2 GetItem(uint index)
    {
        if (offset != 0)
        {
            return items[offset + index];
        }
        else
        {
            return items[index];
        }
    }

    /// <summary>
    /// The index is absolute: GetBaseIndex is the offset, so this reads the view's first item.
    /// GetLast reads offset + count - 1 and needs a non-empty view.
    /// </summary>
    public Segment2 GetFirst()
    {
        return this[this.GetBaseIndex()];
    }

    public Segment2 GetLast()
    {
        return this[this.GetEndIndex() - 1];
    }

    public uint GetCount()
    {
        return count;
    }

    public uint GetSize()
    {
        return this.count;
    }

    public bool IsEmpty()
    {
        return this.GetSize() == 0;
    }

    public uint GetCapacity()
    {
        return items.Length();
    }

    /// <summary>
    /// Writes just past the view's end; count grows only when the storage accepts the item.
    /// </summary>
    public bool Append(Segment2 first)
    {
        bool appended = items.TryAppend(offset + count, first);
        if (appended)
        {
            count += 1;
        }
        return appended;
    }

    public bool Append(Segment2 first, Segment2 second)
    {
        bool appended = items.TryAppend(offset + count, first, second);
        if (appended)
        {
            count += 2;
        }
        return appended;
    }

    public bool Append(Segment2 first, Segment2 second, Segment2 third)
    {
        bool appended = items.TryAppend(offset + count, first, second, third);
        if (appended)
        {
            count += 3;
        }
        return appended;
    }

    public bool Append(Segment2 first, Segment2 second, Segment2 third, Segment2 fourth)
    {
        bool appended = items.TryAppend(offset + count, first, second, third, fourth);
        if (appended)
        {
            count += 4;
        }
        return appended;
    }

    /// <summary>
    /// Requests capacity with growth 2, then fills the added slots with value. It returns false
    /// without changing the size when capacity could not be reached.
    /// </summary>
    public bool ExtendAndSet(Segment2 value, uint extra)
    {
        bool ok = EnsureCapacity(GetSize() + extra, 2);

        if (ok)
        {
            ResizeFill(GetSize() + extra, value);
        }

        return ok;
    }

    public bool AppendOrLink(ItemSequence other, bool copy)
    {
        if (copy)
        {
            return VectorKernels.AppendCopy(other, this);
        }
        else
        {
            items = other.items;
            count += 1;
            return true;
        }
    }

    public void RemoveLast()
    {
        if (count > 0)
        {
            count -= 1;
        }
    }

    /// <summary>
    /// Removes at most count items: with count 3, an amount of 3 or of 5 leaves 0.
    /// </summary>
    public void RemoveLast(uint amount)
    {
        if (count > amount)
        {
            count -= amount;
        }
        else
        {
            count = 0;
        }
    }

    /// <summary>
    /// Asks the storage to grow only when size exceeds its current length, then reports whether the
    /// length now covers size.
    /// </summary>
    public bool EnsureCapacity(uint size, uint growth)
    {
        if (size > this.GetCapacity())
        {
            items.EnsureCapacity(offset + size, offset + count, growth);
        }

        return GetCapacity() >= size;
    }

    /// <summary>
    /// Sets count to size, or to the capacity when growth fell short. It returns true only when
    /// size was reached, and it does not clear elements.
    /// </summary>
    public bool Resize(uint size)
    {
        if (size > this.GetCapacity())
        {
            this.EnsureCapacity(size, 1);
        }

        this.count = Math.Min(size, Convert.ToUInt32(this.GetCapacity()));

        return this.count == size;
    }

    /// <summary>
    /// Only slots added by growth are filled: going from 2 to 5 fills 3 slots starting at the base
    /// index + 2.
    /// </summary>
    public bool ResizeFill(uint size, Segment2 value)
    {
        uint oldSize = this.GetSize();
        bool resized = this.Resize(size);
        uint start = this.GetBaseIndex();

        if (resized && size > oldSize)
        {
            VectorMath.FillRange(value, start + oldSize, this, size - oldSize);
        }

        return resized;
    }

    /// <summary>
    /// Only count changes; stored values and shared storage stay as they are.
    /// </summary>
    public void Clear()
    {
        this.count = 0;
    }

    public void Reset()
    {
        CopyStateFrom(new ItemSequence());
    }

    /// <summary>
    /// Gets or sets the object at a specified index.
    /// </summary>
    /// <param name="index">Object index.</param>
    /// <returns>Object at the specified index.</returns>
    public Segment2 this[uint index]
    {
        // Reads raw storage at index without adding offset.
        get
        {
            return items[index];
        }
        set
        {
            items[index] = value;
        }
    }

    public ItemSequence Slice(uint start, uint length)
    {
        return new ItemSequence(this, start, length);
    }

    protected GrowableArray<Segment2> GetStorage()
    {
        return items;
    }

    public uint GetStartOffset()
    {
        return offset;
    }

    public override string ToString()
    {
        // Shows only the count.
        return $"{count}";
    }
}
