#pragma warning disable 649, 1591

/// <summary>
/// A view of count cells starting at offset in a GrowableArray that several slices can share.
/// Writes through one view are seen by every view on the same storage.
/// </summary>
internal sealed class DataSlice
{
	private GrowableArray<Cell> storage = new GrowableArray<Cell>();
	private uint count;
	private uint offset;
	public DataSlice(DataSlice source)
	{
		// The storage is shared, not copied, so this slice aliases the source's cells.
		storage = source.storage;
		count = source.count;
		offset = source.offset;
	}
	public DataSlice(DataSlice source, uint start, uint length)
	{
		storage = source.storage;
		count = length;
		// The offsets add up, so a slice of a slice still addresses the same storage. For example,
		// offset 4 plus start 3 gives offset 7.
		offset = source.offset + start;
	}
	public DataSlice()
	{
		storage = new GrowableArray<Cell>();
		count = 0u;
		offset = 0u;
	}
	public DataSlice(uint size)
	{
		storage = new GrowableArray<Cell>(size);
		count = size;
		offset = 0u;
		// If the allocation comes back smaller than asked, count is clamped so it never passes the
		// cells that exist.
		if (storage.Capacity() < size)
		{
			count = storage.Capacity();
		}
	}
	public DataSlice(uint size, Cell value)
	{
		storage = new GrowableArray<Cell>(size, value);
		count = size;
		offset = 0u;
		if (storage.Capacity() < size)
		{
			count = storage.Capacity();
		}
	}
	public void SetItem(uint index, Cell value)
	{
		storage.SetAt(index + offset, value);
	}
	public uint Offset()
	{
		return offset;
	}
	public uint StartIndex()
	{
		return offset;
	}
	public uint FirstIndex()
	{
		return StartIndex();
	}
	public uint EndPosition()
	{
		return offset + count;
	}
	public uint EndIndex()
	{
		return EndPosition();
	}
	public Cell FillWith(Cell value)
	{
		uint index = 0u;
		while (true)
		{
			if (index < ElementCount())
			{
				_ = storage.TryAppend(offset + index, value);
				index++;
				continue;
			}
			return value;
		}
	}
	public DataSlice AssignFrom(DataSlice other)
	{
		CopyFrom(other);
		return this;
	}
	public void CopyFrom(DataSlice other)
	{
		storage = other.storage;
		offset = other.offset;
		count = other.count;
	}
	public bool TryReplaceWith(DataSlice other)
	{
		bool result = true;
		if (this == other)
		{
			return result;
		}
		// When both views share storage, this view first takes on the other's window. The cells
		// are then copied over it one by one.
		if ((object)storage == (object)other.storage)
		{
			CopyFrom(other);
		}
		ClearCount();
		if (!other.IsEmpty())
		{
			result = Resize(other.ElementCount());
			if (result)
			{
				uint index = 0u;
				while (true)
				{
					if (index < other.ElementCount())
					{
						SetItem(index, other.GetItem(index));
						index++;
						continue;
					}
					return result;
				}
			}
			return result;
		}
		return result;
	}
	public Cell GetItem(uint index)
	{
		if (offset != 0)
		{
			// GetItem and SetItem take indexes relative to the slice. The Cells indexer below
			// takes absolute storage indexes.
			return storage[offset + index];
		}
		return storage[index];
	}
	public Cell GetFirst()
	{
		// StartIndex is absolute because the indexer does not add the offset.
		return this[StartIndex()];
	}
	public Cell GetLast()
	{
		return this[EndPosition() - 1];
	}
	public uint Count()
	{
		return count;
	}
	public uint ElementCount()
	{
		return count;
	}
	public bool IsEmpty()
	{
		return ElementCount() == 0;
	}
	public uint Capacity()
	{
		return storage.Length();
	}
	public bool Append(Cell value)
	{
		// The cell is written just past this view, at offset + count. count grows only if the
		// write succeeded.
		bool appended = storage.TryAppend(offset + count, value);
		if (appended)
		{
			count++;
		}
		return appended;
	}
	public bool AppendPair(Cell first, Cell second)
	{
		bool appended = storage.TryAppend(offset + count, first, second);
		if (appended)
		{
			count += 2u;
		}
		return appended;
	}
	public bool AppendTriple(Cell first, Cell second, Cell third)
	{
		bool appended = storage.TryAppend(offset + count, first, second, third);
		if (appended)
		{
			count += 3u;
		}
		return appended;
	}
	public bool AppendQuad(Cell first, Cell second, Cell third, Cell fourth)
	{
		bool appended = storage.TryAppend(offset + count, first, second, third, fourth);
		if (appended)
		{
			count += 4u;
		}
		return appended;
	}
	public bool TrySetAhead(Cell value, uint extra)
	{
		bool reserved = EnsureCapacity(ElementCount() + extra, 2u);
		if (reserved)
		{
			_ = ResizeFill(ElementCount() + extra, value);
		}
		return reserved;
	}
	public bool AppendSlice(DataSlice other, bool copy)
	{
		if (copy)
		{
			return VectorKernels.AppendCopy(other, this);
		}
		storage = other.storage;
		count++;
		return true;
	}
	public void RemoveLast()
	{
		// This never goes below zero when the slice is empty.
		if (count > 0)
		{
			count--;
		}
	}
	public void RemoveLastN(uint amount)
	{
		// Asking to remove more than count leaves an empty slice rather than wrapping the unsigned
		// value.
		if (count > amount)
		{
			count -= amount;
		}
		else
		{
			count = 0u;
		}
	}
	public bool EnsureCapacity(uint size, uint growthFactor)
	{
		if (size > Capacity())
		{
			// The storage is shared, so it must reach offset + size. The cells up to offset +
			// count are the ones kept.
			_ = storage.EnsureCapacity(offset + size, offset + count, growthFactor);
		}
		return Capacity() >= size;
	}
	public bool Resize(uint size)
	{
		if (size > Capacity())
		{
			_ = EnsureCapacity(size, 1u);
		}
		// count is capped at the capacity that was actually reached. The result is false when the
		// full size could not be reserved.
		count = System.Math.Min(size, System.Convert.ToUInt32(Capacity()));
		return count == size;
	}
	public bool ResizeFill(uint size, Cell value)
	{
		uint oldCount = ElementCount();
		bool result = Resize(size);
		uint start = StartIndex();
		if (result && size > oldCount)
		{
			// Only the newly added tail is filled, starting at absolute position start + oldCount.
			// Cells that already existed keep their values.
			VectorMath.FillRange(value, start + oldCount, this, size - oldCount);
		}
		return result;
	}
	public void ClearCount()
	{
		count = 0u;
	}
	public void Reset()
	{
		// This detaches the view from any shared storage and gives it fresh, empty storage.
		CopyFrom(new DataSlice());
	}
	[System.Runtime.CompilerServices.IndexerName("Cells")]
	public Cell this[uint index]
	{
		get
		{
			return storage[index];
		}
		set
		{
			storage[index] = value;
		}
	}
	public DataSlice Slice(uint start, uint length)
	{
		return new DataSlice(this, start, length);
	}
	protected GrowableArray<Cell> GetStorage()
	{
		return storage;
	}
	public uint GetBaseOffset()
	{
		return offset;
	}
	public override string ToString()
	{
		return $"{count}";
	}
}
