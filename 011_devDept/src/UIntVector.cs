/*
 * Implements a growable view of unsigned integers as an offset and a length over a UIntArray that
 * several vectors may share. The copy and slice constructors, CopyStateFrom and the non-copying
 * Append adopt another vector's storage instead of duplicating it. Appends write just past offset
 * + length and grow the length only when the storage accepts the write. SetAt and GetValueAt count
 * from offset, while the indexer and ShiftValues use raw storage positions.
 */
using System;

internal class UIntVector
{
	private UIntArray storage = new UIntArray();

	private uint length;

	private uint offset;

	public UIntVector(UIntVector other)
	{
		storage = other.storage;
		length = other.length;
		offset = other.offset;
	}

	/// <summary>
	/// A slice starts at other's offset plus start and is not checked against other's length:
	/// offset 2, start 3 and count 4 cover storage positions 5 to 8.
	/// </summary>
	public UIntVector(UIntVector other, uint start, uint count)
	{
		storage = other.storage;
		length = count;
		offset = other.offset + start;
	}

	public UIntVector()
	{
		storage = new UIntArray();
		length = 0u;
		offset = 0u;
	}

	/// <summary>
	/// If the array ends up smaller than requested, length is clamped to its capacity.
	/// </summary>
	public UIntVector(uint count)
	{
		storage = new UIntArray(count);
		length = count;
		offset = 0u;
		if (storage.Capacity() < count)
		{
			length = storage.Capacity();
		}
	}

	public UIntVector(uint count, uint value)
	{
		storage = new UIntArray(count, value);
		length = count;
		offset = 0u;
		if (storage.Capacity() < count)
		{
			length = storage.Capacity();
		}
	}

	public void SetAt(uint index, uint value)
	{
		storage.SetAt(index + offset, value);
	}

	public uint GetOffset()
	{
		return offset;
	}

	public uint GetBaseOffset()
	{
		return offset;
	}

	public uint GetStartOffset()
	{
		return GetBaseOffset();
	}

	public uint GetEndOffset()
	{
		return offset + length;
	}

	public uint GetLimit()
	{
		return GetEndOffset();
	}

	public uint Fill(uint value)
	{
		for (uint index = 0u; index < GetLength(); index++)
		{
			storage.TryAppend(offset + index, value);
		}
		return value;
	}

	public UIntVector AssignFrom(UIntVector other)
	{
		CopyStateFrom(other);
		return this;
	}

	public void CopyStateFrom(UIntVector other)
	{
		storage = other.storage;
		offset = other.offset;
		length = other.length;
	}

	/// <summary>
	/// When the storage is shared, taking over other's offset and length first makes the element
	/// copy write each value onto itself. The result is false only when Resize cannot reach other's
	/// length.
	/// </summary>
	public bool TryCopyFrom(UIntVector other)
	{
		bool success = true;
		if (this == other)
		{
			return success;
		}
		if (storage == other.storage)
		{
			CopyStateFrom(other);
		}
		Clear();
		if (!other.IsEmpty())
		{
			success = Resize(other.GetLength());
			if (success)
			{
				for (uint index = 0u; index < other.GetLength(); index++)
				{
					SetAt(index, other.GetValueAt(index));
				}
			}
		}
		return success;
	}

	public uint GetValueAt(uint index)
	{
		if (offset != 0)
		{
			return storage[offset + index];
		}
		return storage[index];
	}

	public uint First()
	{
		return this[GetBaseOffset()];
	}

	public uint Last()
	{
		return this[GetEndOffset() - 1];
	}

	public virtual uint GetCount()
	{
		return length;
	}

	public virtual uint GetLength()
	{
		return length;
	}

	public virtual bool IsEmpty()
	{
		return GetLength() == 0;
	}

	public uint GetCapacity()
	{
		// Capacity is the whole storage length, not the room left after offset.
		return storage.Length();
	}

	public virtual bool Append(uint value)
	{
		bool added = storage.TryAppend(offset + length, value);
		if (added)
		{
			length++;
		}
		return added;
	}

	public bool Append(uint first, uint second)
	{
		bool added = storage.TryAppend(offset + length, first, second);
		if (added)
		{
			length += 2u;
		}
		return added;
	}

	public bool Append(uint first, uint second, uint third)
	{
		bool added = storage.TryAppend(offset + length, first, second, third);
		if (added)
		{
			length += 3u;
		}
		return added;
	}

	public bool Append(uint first, uint second, uint third, uint fourth)
	{
		bool added = storage.TryAppend(offset + length, first, second, third, fourth);
		if (added)
		{
			length += 4u;
		}
		return added;
	}

	/// <summary>
	/// Length 3 and count 2 reserve 5 with growth 2, then set positions 3 and 4 to value.
	/// </summary>
	public bool PadWith(uint value, uint count)
	{
		bool reserved = Reserve(GetLength() + count, 2u);
		if (reserved)
		{
			ResizeFill(GetLength() + count, value);
		}
		return reserved;
	}

	public bool Append(UIntVector other, bool copy)
	{
		if (copy)
		{
			return VectorKernels.AppendCopy(other, this);
		}
		storage = other.storage;
		length++;
		return true;
	}

	public virtual void RemoveLast()
	{
		if (length > 0)
		{
			length--;
		}
	}

	/// <summary>
	/// Drops count elements from the end, stopping at zero: length 3 and count 5 give 0.
	/// </summary>
	public virtual void ShrinkRows(uint count)
	{
		if (length > count)
		{
			length -= count;
		}
		else
		{
			length = 0u;
		}
	}

	public bool Reserve(uint count, uint growth)
	{
		if (count > GetCapacity())
		{
			storage.EnsureCapacity(offset + count, offset + length, growth);
		}
		return GetCapacity() >= count;
	}

	public bool Resize(uint count)
	{
		if (count > GetCapacity())
		{
			Reserve(count, 1u);
		}
		// If the storage could not grow enough, length is clamped and false is returned: capacity
		// 8 with a request for 10 leaves length 8.
		length = Math.Min(count, Convert.ToUInt32(GetCapacity()));
		return length == count;
	}

	public virtual bool ResizeFill(uint count, uint value)
	{
		uint oldLength = GetLength();
		bool result = Resize(count);
		uint start = GetBaseOffset();
		if (result && count > oldLength)
		{
			// Only the newly added tail, from oldLength on, is filled; existing elements keep
			// their values.
			VectorMath.FillRange(value, start + oldLength, this, count - oldLength);
		}
		return result;
	}

	public virtual void Clear()
	{
		length = 0u;
	}

	/// <summary>
	/// Unlike Clear, which keeps the storage, Reset detaches from any shared storage by adopting a
	/// fresh empty array.
	/// </summary>
	public virtual void Reset()
	{
		CopyStateFrom(new UIntVector());
	}

	public uint this[uint index]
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

	public UIntVector Slice(uint start, uint count)
	{
		return new UIntVector(this, start, count);
	}

	public void ShiftValues(uint start, uint count)
	{
		storage.SortRange(start, count);
	}

	public void ShiftValuesWith(uint start, uint count, IDoubleVector values)
	{
		storage.SortRangeByKeys(start, count, values);
	}

	protected UIntArray GetStorage()
	{
		return storage;
	}

	public uint GetBase()
	{
		return offset;
	}

	public override string ToString()
	{
		return $"{length}";
	}
}
