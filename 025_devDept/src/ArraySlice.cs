/*
 * Presents a window of count elements starting at offset inside a BufferList<aeg> that several
 * slices may share. The copy constructors, Slice, CopyFrom and Assign all reuse the other slice's
 * storage instead of duplicating it. Appends and growth write through the storage at position
 * offset + count. count is raised only when the storage reports success, so a failed write leaves
 * the slice length unchanged.
 */
using System;
internal sealed class ArraySlice
{
	/// <summary>
	/// The logical length, which can be lower than what the storage holds.
	/// </summary>
	private uint count;
	private uint offset;
	/// <summary>
	/// Shared, not owned: a write through one slice is visible to every slice holding the same
	/// storage.
	/// </summary>
	private BufferList<aeg> storage = new BufferList<aeg>();
	public ArraySlice(ArraySlice other)
	{
		storage = other.storage;
		count = other.count;
		offset = other.offset;
	}
	/// <summary>
	/// Makes a sub-view whose start is relative to other's offset, so other at offset 4 with start
	/// 2 yields offset 6. length is not checked against other's count.
	/// </summary>
	public ArraySlice(ArraySlice other, uint start, uint length)
	{
		storage = other.storage;
		count = length;
		offset = other.offset + start;
	}
	public ArraySlice()
	{
		storage = new BufferList<aeg>();
		count = 0u;
		offset = 0u;
	}
	/// <summary>
	/// If storage.vni() reports fewer than size elements, count is clamped to it, so a short
	/// allocation gives a shorter slice rather than a count past the storage.
	/// </summary>
	public ArraySlice(uint size)
	{
		storage = new BufferList<aeg>(size);
		count = size;
		offset = 0u;
		if (storage.vni() < size)
		{
			count = storage.vni();
		}
	}
	public ArraySlice(uint size, aeg value)
	{
		storage = new BufferList<aeg>(size, value);
		count = size;
		offset = 0u;
		if (storage.vni() < size)
		{
			count = storage.vni();
		}
	}
	/// <summary>
	/// index is relative to the slice; offset is added before the write.
	/// </summary>
	public void SetAt(uint index, aeg value)
	{
		storage.vne(index + offset, value);
	}
	public uint GetOffset()
	{
		return offset;
	}
	public uint GetStartOffset()
	{
		return offset;
	}
	public uint GetBaseOffset()
	{
		return GetStartOffset();
	}
	public uint GetEnd()
	{
		return offset + count;
	}
	public uint GetEndOffset()
	{
		return GetEnd();
	}
	public aeg Fill(aeg value)
	{
		for (uint index = 0u; index < Length(); index++)
		{
			SetAt(index, value);
		}
		return value;
	}
	public ArraySlice Assign(ArraySlice other)
	{
		CopyFrom(other);
		return this;
	}
	public void CopyFrom(ArraySlice other)
	{
		storage = other.storage;
		offset = other.offset;
		count = other.count;
	}
	/// <summary>
	/// Returns true at once for the same instance. Otherwise the slice is emptied, and Resize must
	/// reach other's length before anything is copied, one element at a time through Get and SetAt.
	/// If Resize falls short, nothing is copied and false is returned, with count at whatever
	/// Resize reached. An empty source leaves this slice empty and returns true.
	/// </summary>
	public bool TryCopyFrom(ArraySlice other)
	{
		bool success = true;
		if ((object)this == other)
		{
			return success;
		}
		if ((object)storage == other.storage)
		{
			CopyFrom(other);
		}
		Clear();
		if (!other.IsEmpty())
		{
			if (success = Resize(other.Length()))
			{
				for (uint index = 0u; index < other.Length(); index++)
				{
					SetAt(index, other.Get(index));
				}
			}
			return success;
		}
		return success;
	}
	public aeg Get(uint index)
	{
		if (offset != 0)
		{
			return storage[offset + index];
		}
		return storage[index];
	}
	public aeg First()
	{
		return this[GetStartOffset()];
	}
	public aeg Last()
	{
		return this[GetEnd() - 1];
	}
	public uint GetCount()
	{
		return count;
	}
	public uint Length()
	{
		return count;
	}
	public bool IsEmpty()
	{
		return Length() == 0;
	}
	public uint GetCapacity()
	{
		return storage.vnh();
	}
	/// <summary>
	/// The element goes to storage position offset + count, and count grows only when storage.vnk
	/// reports success. The overloads taking more values follow the same rule and add 2, 3 or 4.
	/// </summary>
	public bool Append(aeg value)
	{
		bool appended = storage.vnk(offset + count, value);
		if (appended)
		{
			count++;
		}
		return appended;
	}
	public bool Append(aeg first, aeg second)
	{
		bool appended = storage.vnk(offset + count, first, second);
		if (appended)
		{
			count += 2u;
		}
		return appended;
	}
	public bool Append(aeg first, aeg second, aeg third)
	{
		bool appended = storage.vnk(offset + count, first, second, third);
		if (appended)
		{
			count += 3u;
		}
		return appended;
	}
	public bool Append(aeg first, aeg second, aeg third, aeg fourth)
	{
		bool appended = storage.vnk(offset + count, first, second, third, fourth);
		if (appended)
		{
			count += 4u;
		}
		return appended;
	}
	/// <summary>
	/// Reserves the new length with growth argument 2 first. ResizeFill runs only if that
	/// succeeded, and the Reserve result is what is returned.
	/// </summary>
	public bool Extend(aeg value, uint extra)
	{
		bool reserved = Reserve(Length() + extra, 2u);
		if (reserved)
		{
			ResizeFill(Length() + extra, value);
		}
		return reserved;
	}
	/// <summary>
	/// With merge the work is handed to ContourOps.lmr. Otherwise this slice takes other's storage
	/// and its count rises by one.
	/// </summary>
	public bool Append(ArraySlice other, bool merge)
	{
		if (merge)
		{
			return ContourOps.lmr(other, this);
		}
		storage = other.storage;
		count++;
		return true;
	}
	public void RemoveLast()
	{
		if (count > 0)
		{
			count--;
		}
	}
	/// <summary>
	/// Clamps at zero instead of wrapping the unsigned count, so count 3 with amount 5 gives 0.
	/// </summary>
	public void RemoveLast(uint amount)
	{
		if (count > amount)
		{
			count -= amount;
		}
		else
		{
			count = 0u;
		}
	}
	/// <summary>
	/// Asks the storage to grow only when size exceeds the current capacity, passing the required
	/// end offset + size, the live end offset + count, and growth. Success is judged by the
	/// capacity afterwards, not by the call.
	/// </summary>
	public bool Reserve(uint size, uint growth)
	{
		if (size > GetCapacity())
		{
			storage.vnj(offset + size, offset + count, growth);
		}
		return GetCapacity() >= size;
	}
	/// <summary>
	/// count becomes min(size, capacity), so a failed grow still shortens the slice: capacity 8
	/// with size 10 gives count 8 and false.
	/// </summary>
	public bool Resize(uint size)
	{
		if (size > GetCapacity())
		{
			Reserve(size, 1u);
		}
		count = System.Math.Min(size, Convert.ToUInt32(GetCapacity()));
		return count == size;
	}
	/// <summary>
	/// Only the newly added tail is filled: growing from 3 to 5 at offset 2 passes start 5 and
	/// length 2 to ArrayCopier.aavj. A shrink or a failed Resize fills nothing.
	/// </summary>
	public bool ResizeFill(uint size, aeg value)
	{
		uint oldCount = Length();
		bool result = Resize(size);
		uint start = GetStartOffset();
		if (result && size > oldCount)
		{
			ArrayCopier.aavj(value, start + oldCount, this, size - oldCount);
		}
		return result;
	}
	public void Clear()
	{
		count = 0u;
	}
	public void Reset()
	{
		// Swaps in a fresh empty buffer, detaching this slice from any storage shared with other
		// slices.
		CopyFrom(new ArraySlice());
	}
	/// <summary>
	/// Unlike Get and SetAt, the indexer does not add offset, so its index is an absolute storage
	/// position. First and Last pass offset-based positions for that reason.
	/// </summary>
	public aeg this[uint index]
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
	/// <summary>
	/// The returned slice shares storage, so writes through it change this slice's elements.
	/// </summary>
	public ArraySlice Slice(uint start, uint length)
	{
		return new ArraySlice(this, start, length);
	}
	protected BufferList<aeg> GetStorage()
	{
		return storage;
	}
	public uint GetRawOffset()
	{
		return offset;
	}
	public override string ToString()
	{
		return string.Format(StringLookup.GetString(1159831142), count);
	}
}
