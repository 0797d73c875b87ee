/*
 * Provides a window, an offset plus a count, over a shared GrowableArray of CandidateEntry values.
 * Slice and the copy constructor share the same buffer, so writes through one view are visible
 * through every view over that buffer. Appends write just past offset + count, and the count grows
 * only when the buffer accepts the write. ItemAt and SetAt take indices relative to the view,
 * while the indexer, First and Last use absolute buffer indices.
 */
using System;

internal sealed class SegmentView
{
	/// <summary>
	/// The buffer is shared, not copied.
	/// </summary>
	public SegmentView(SegmentView other)
	{
		buffer = other.buffer;
		count = other.count;
		offset = other.offset;
	}

	/// <summary>
	/// start is relative to the source view: source offset 4 with start 2 and length 3 covers
	/// buffer slots 6 to 8.
	/// </summary>
	public SegmentView(SegmentView source, uint start, uint length)
	{
		buffer = source.buffer;
		count = length;
		offset = source.offset + start;
	}

	public SegmentView()
	{
		buffer = new GrowableArray<SpectralSearch.CandidateEntry>();
		count = 0u;
		offset = 0u;
	}

	/// <summary>
	/// If the buffer ends up smaller than requested, count is clipped to the capacity it actually
	/// has.
	/// </summary>
	public SegmentView(uint size)
	{
		buffer = new GrowableArray<SpectralSearch.CandidateEntry>(size);
		count = size;
		offset = 0u;
		bool flag = buffer.Capacity() < size;
		if (flag)
		{
			count = buffer.Capacity();
		}
	}

	public SegmentView(uint size, SpectralSearch.CandidateEntry value)
	{
		buffer = new GrowableArray<SpectralSearch.CandidateEntry>(size, value);
		count = size;
		offset = 0u;
		bool flag = buffer.Capacity() < size;
		if (flag)
		{
			count = buffer.Capacity();
		}
	}

	public void SetAt(uint index, SpectralSearch.CandidateEntry value)
	{
		buffer.SetAt(index + offset, value);
	}

	public uint GetOffset()
	{
		return offset;
	}

	public uint GetStartIndex()
	{
		return offset;
	}

	public uint GetBaseIndex()
	{
		return GetStartIndex();
	}

	/// <summary>
	/// The end is exclusive: offset 6 with count 3 gives 9.
	/// </summary>
	public uint GetEndIndex()
	{
		return offset + count;
	}

	public uint GetEnd()
	{
		return GetEndIndex();
	}

	public SpectralSearch.CandidateEntry FillWith(SpectralSearch.CandidateEntry value)
	{
		// Indices are shifted by offset, so a sliced view fills only its own items.
		for (uint num = 0u; num < Count(); num += 1u)
		{
			buffer.TryAppend(offset + num, value);
		}
		return value;
	}

	public SegmentView AssignFrom(SegmentView other)
	{
		CopyStateFrom(other);
		return this;
	}

	public void CopyStateFrom(SegmentView other)
	{
		buffer = other.buffer;
		offset = other.offset;
		count = other.count;
	}

	/// <summary>
	/// Returns true at once for the same view. Otherwise it clears the count and copies other's
	/// items one by one, and returns false if the size could not be reached.
	/// </summary>
	public bool TryAssign(SegmentView other)
	{
		bool flag = true;
		bool result;
		if (this == other)
		{
			result = flag;
		}
		else
		{
			bool sameBuffer = buffer == other.buffer;
			if (sameBuffer)
			{
				CopyStateFrom(other);
			}
			Reset();
			bool hasItems = !other.IsEmpty();
			if (hasItems)
			{
				flag = Resize(other.Count());
				if (flag)
				{
					for (uint num = 0u; num < other.Count(); num += 1u)
					{
						SetAt(num, other.ItemAt(num));
					}
				}
			}
			result = flag;
		}
		return result;
	}

	/// <summary>
	/// The index is relative to the view's offset.
	/// </summary>
	public SpectralSearch.CandidateEntry ItemAt(uint index)
	{
		SpectralSearch.CandidateEntry result;
		if (offset != 0u)
		{
			result = this.buffer[offset + index];
		}
		else
		{
			result = this.buffer[index];
		}
		return result;
	}

	/// <summary>
	/// GetStartIndex already includes the offset, and the indexer adds none.
	/// </summary>
	public SpectralSearch.CandidateEntry First()
	{
		return this[GetStartIndex()];
	}

	public SpectralSearch.CandidateEntry Last()
	{
		return this[GetEndIndex() - 1u];
	}

	public uint ElementCount()
	{
		return count;
	}

	public uint Count()
	{
		return count;
	}

	public bool IsEmpty()
	{
		return Count() == 0u;
	}

	/// <summary>
	/// This is the whole buffer's length, not the room left after the offset.
	/// </summary>
	public uint Capacity()
	{
		return buffer.Length();
	}

	public bool Append(SpectralSearch.CandidateEntry a)
	{
		bool flag = this.buffer.TryAppend(offset + count, a);
		if (flag)
		{
			this.count += 1u;
		}
		return flag;
	}

	public bool Append(SpectralSearch.CandidateEntry a, SpectralSearch.CandidateEntry b)
	{
		bool flag = this.buffer.TryAppend(offset + count, a, b);
		if (flag)
		{
			this.count += 2u;
		}
		return flag;
	}

	public bool Append(SpectralSearch.CandidateEntry a, SpectralSearch.CandidateEntry b, SpectralSearch.CandidateEntry c)
	{
		bool flag = this.buffer.TryAppend(offset + count, a, b, c);
		if (flag)
		{
			this.count += 3u;
		}
		return flag;
	}

	public bool Append(SpectralSearch.CandidateEntry a, SpectralSearch.CandidateEntry b, SpectralSearch.CandidateEntry c, SpectralSearch.CandidateEntry d)
	{
		bool flag = this.buffer.TryAppend(offset + count, a, b, c, d);
		if (flag)
		{
			this.count += 4u;
		}
		return flag;
	}

	/// <summary>
	/// Grows capacity with growth factor 2, then fills the new tail with value.
	/// </summary>
	public bool PadWith(SpectralSearch.CandidateEntry value, uint extra)
	{
		bool flag = EnsureCapacity(Count() + extra, 2u);
		if (flag)
		{
			ResizeFill(Count() + extra, value);
		}
		return flag;
	}

	public bool AppendView(SegmentView other, bool copy)
	{
		bool result;
		if (copy)
		{
			result = VectorKernels.AppendCopy(other, this);
		}
		else
		{
			this.buffer = other.buffer;
			this.count += 1u;
			result = true;
		}
		return result;
	}

	public void RemoveLast()
	{
		bool flag = count > 0u;
		if (flag)
		{
			this.count -= 1u;
		}
	}

	/// <summary>
	/// Clamps at zero: count 3 with amount 5 leaves 0.
	/// </summary>
	public void RemoveLast(uint amount)
	{
		bool flag = count > amount;
		if (flag)
		{
			this.count -= amount;
		}
		else
		{
			this.count = 0u;
		}
	}

	/// <summary>
	/// Passes the buffer the absolute size needed and the number of slots in use to keep, and
	/// reports whether capacity now covers required.
	/// </summary>
	public bool EnsureCapacity(uint required, uint growth)
	{
		bool flag = required > Capacity();
		if (flag)
		{
			this.buffer.EnsureCapacity(this.offset + required, this.offset + this.count, growth);
		}
		return this.Capacity() >= required;
	}

	public bool Resize(uint size)
	{
		bool flag = size > this.Capacity();
		if (flag)
		{
			this.EnsureCapacity(size, 1u);
		}
		// With capacity 8 after growing fails, asking for 10 sets count to 8 and returns false.
		this.count = Math.Min(size, Convert.ToUInt32(this.Capacity()));
		return this.count == size;
	}

	public bool ResizeFill(uint size, SpectralSearch.CandidateEntry value)
	{
		uint oldCount = this.Count();
		bool flag = this.Resize(size);
		uint start = this.GetStartIndex();
		bool grew = flag && size > oldCount;
		if (grew)
		{
			// Only the newly added tail is filled, starting at the absolute slot start + oldCount.
			VectorMath.FillRange(value, start + oldCount, this, size - oldCount);
		}
		return flag;
	}

	/// <summary>
	/// Clears the count only; the buffer and its contents stay.
	/// </summary>
	public void Reset()
	{
		count = 0u;
	}

	/// <summary>
	/// Swaps in a fresh empty buffer, so this view stops sharing with other views.
	/// </summary>
	public void Detach()
	{
		CopyStateFrom(new SegmentView());
	}

	/// <summary>
	/// The index addresses the buffer directly and ignores the view's offset.
	/// </summary>
	public SpectralSearch.CandidateEntry this[uint index]
	{
		get
		{
			return this.buffer[index];
		}
		set
		{
			this.buffer[index] = value;
		}
	}

	public SegmentView Slice(uint start, uint length)
	{
		return new SegmentView(this, start, length);
	}

	protected GrowableArray<SpectralSearch.CandidateEntry> GetBuffer()
	{
		return buffer;
	}

	public uint OffsetValue()
	{
		return this.offset;
	}

	public override string ToString()
	{
		return $"{count}";
	}

	private GrowableArray<SpectralSearch.CandidateEntry> buffer = new GrowableArray<SpectralSearch.CandidateEntry>();

	private uint count = 0u;

	private uint offset = 0u;
}
