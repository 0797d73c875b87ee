/*
 * Represents a growable vector of doubles as a window onto a GrowableArray: offset is where the
 * window starts in that array and count is how many elements it holds. The Add overloads write
 * after the last element through TryAppend and raise count only when the array accepts the values.
 * Constructors, Slice and CopyState let several vectors hold the same array with different
 * windows.
 */
using System;

internal class IDoubleVector
{
	/// <summary>
	/// Number of elements in the window; array positions offset to offset + count - 1 are in use.
	/// </summary>
	private uint count;

	protected uint offset;

	private GrowableArray<double> buffer = new GrowableArray<double>();

	public virtual uint GetCount()
	{
		return count;
	}

	public virtual uint GetLength()
	{
		return count;
	}

	public virtual bool IsEmpty()
	{
		return GetLength() == 0;
	}

	public virtual bool Add(double value)
	{
		bool added = buffer.TryAppend(offset + count, value);
		if (added)
		{
			count++;
		}
		return added;
	}

	public bool Add(double value0, double value1)
	{
		bool added = buffer.TryAppend(offset + count, value0, value1);
		if (added)
		{
			count += 2u;
		}
		return added;
	}

	public bool Add(double value0, double value1, double value2)
	{
		bool added = buffer.TryAppend(offset + count, value0, value1, value2);
		if (added)
		{
			count += 3u;
		}
		return added;
	}

	public bool Add(double value0, double value1, double value2, double value3)
	{
		bool added = buffer.TryAppend(offset + count, value0, value1, value2, value3);
		if (added)
		{
			count += 4u;
		}
		return added;
	}

	public bool InsertAt(double value, uint extra)
	{
		// Grows the length by extra and sets the new elements at the end to value, not at a chosen
		// position: length 3 with extra 2 gives length 5, with elements 3 and 4 set.
		bool reserved = Reserve(GetLength() + extra, 2u);
		if (reserved)
		{
			ResizeFill(GetLength() + extra, value);
		}
		return reserved;
	}

	public bool Append(IDoubleVector other, bool copy)
	{
		if (copy)
		{
			return VectorKernels.AppendCopy(other, this);
		}
		buffer = other.buffer;
		count++;
		return true;
	}

	public virtual void RemoveLast()
	{
		if (count > 0)
		{
			count--;
		}
	}

	public virtual void RemoveLast(uint amount)
	{
		// Removing count or more leaves an empty vector, so the unsigned count cannot wrap.
		if (count > amount)
		{
			count -= amount;
		}
		else
		{
			count = 0u;
		}
	}

	public bool Reserve(uint size, uint growth)
	{
		// Allocated is the array's whole length, while the request passed to EnsureCapacity adds
		// offset. The return value reports whether size now fits.
		if (size > Allocated())
		{
			buffer.EnsureCapacity(offset + size, offset + count, growth);
		}
		return Allocated() >= size;
	}

	public bool Resize(uint size)
	{
		if (size > Allocated())
		{
			Reserve(size, 1u);
		}
		// count is clamped to what is allocated, so a failed grow leaves a shorter vector and
		// returns false.
		count = Math.Min(size, Convert.ToUInt32(Allocated()));
		return count == size;
	}

	public bool ResizeFill(uint size, double value)
	{
		uint oldLength = GetLength();
		bool resized = Resize(size);
		uint start = GetStartIndex();
		if (resized && size > oldLength)
		{
			// Only the newly exposed tail is filled; elements kept from before are untouched.
			VectorMath.FillRange(value, start + oldLength, this, size - oldLength);
		}
		return resized;
	}

	public virtual void Clear()
	{
		count = 0u;
	}

	public virtual void Reset()
	{
		// Takes the buffer, offset and count of a new empty vector, so this vector no longer uses
		// its former array.
		CopyState(new IDoubleVector());
	}

	public IDoubleVector(IDoubleVector source)
	{
		buffer = source.buffer;
		count = source.count;
		offset = source.offset;
	}

	public IDoubleVector(IDoubleVector source, uint start, uint length)
	{
		buffer = source.buffer;
		count = length;
		offset = source.offset + start;
	}

	public IDoubleVector()
	{
		buffer = new GrowableArray<double>();
		count = 0u;
		offset = 0u;
	}

	public IDoubleVector(uint size)
	{
		buffer = new GrowableArray<double>(size);
		count = size;
		offset = 0u;
		if (buffer.Capacity() < size)
		{
			count = buffer.Capacity();
		}
	}

	public IDoubleVector(uint size, double value)
	{
		buffer = new GrowableArray<double>(size, value);
		count = size;
		offset = 0u;
		if (buffer.Capacity() < size)
		{
			count = buffer.Capacity();
		}
	}

	public void SetAt(uint index, double value)
	{
		buffer.SetAt(index + offset, value);
	}

	public uint GetStart()
	{
		return offset;
	}

	public uint GetStartIndex()
	{
		return offset;
	}

	public uint StartIndex()
	{
		return GetStartIndex();
	}

	public uint GetEnd()
	{
		return offset + count;
	}

	public uint GetEndIndex()
	{
		return GetEnd();
	}

	public double Fill(double value)
	{
		for (uint index = 0u; index < GetLength(); index++)
		{
			buffer.TryAppend(offset + index, value);
		}
		return value;
	}

	public IDoubleVector CopyFrom(IDoubleVector other)
	{
		CopyState(other);
		return this;
	}

	public void CopyState(IDoubleVector other)
	{
		buffer = other.buffer;
		offset = other.offset;
		count = other.count;
	}

	public bool AppendFrom(IDoubleVector other)
	{
		bool result = true;
		// Copying a vector onto itself does nothing. Otherwise the target is cleared, resized to
		// the source length and filled element by element through GetAt and SetAt.
		if ((object)this == other)
		{
			return result;
		}
		if ((object)buffer == other.buffer)
		{
			CopyState(other);
		}
		Clear();
		if (!other.IsEmpty())
		{
			result = Resize(other.GetLength());
			if (result)
			{
				for (uint index = 0u; index < other.GetLength(); index++)
				{
					SetAt(index, other.GetAt(index));
				}
			}
		}
		return result;
	}

	public double GetAt(uint index)
	{
		if (offset != 0)
		{
			return buffer[offset + index];
		}
		return buffer[index];
	}

	public double First()
	{
		return this[GetStartIndex()];
	}

	public double Last()
	{
		return this[GetEnd() - 1];
	}

	public uint Allocated()
	{
		return buffer.Length();
	}

	/// <summary>
	/// The indexer takes an absolute array position, unlike GetAt and SetAt, which count from
	/// offset. For that reason First reads this[offset] and Last reads this[offset + count - 1].
	/// </summary>
	public double this[uint index]
	{
		get
		{
			return buffer[index];
		}
		set
		{
			buffer[index] = value;
		}
	}

	public IDoubleVector Slice(uint start, uint length)
	{
		// The slice starts start elements past this window's offset and uses this vector's array.
		return new IDoubleVector(this, start, length);
	}

	public void Remove(uint start, uint end)
	{
		buffer.SortRange(start, end);
	}

	protected GrowableArray<double> GetBuffer()
	{
		return buffer;
	}

	public uint BaseOffset()
	{
		return offset;
	}

	public override string ToString()
	{
		return $"{count}";
	}
}
