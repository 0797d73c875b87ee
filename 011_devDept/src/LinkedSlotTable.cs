/*
 * A hash table of uint values whose chained buckets live in one UIntVector as (value, offset)
 * pairs. The first 2 × capacity entries are the bucket heads, and each colliding value is appended
 * as a new pair at the end. A pair's second entry is the distance to the next pair in its chain,
 * or EmptySlot where the chain ends. SlotCursor walks a chain by these offsets, and GetSlotCursors
 * returns the begin and end cursors for a hash.
 */
using System;

internal sealed class LinkedSlotTable
{
	internal sealed class SlotCursor
	{
		private uint position;

		private UIntVector vector;

		public SlotCursor(uint position, UIntVector vector)
		{
			this.position = position;
			this.vector = vector;
		}

		public SlotCursor(SlotCursor other)
			: this(other.Position(), other.vector)
		{
		}

		/// <summary>
		/// On EmptySlot the cursor jumps to the end offset, the same position as the end cursor
		/// from GetSlotCursors.
		/// </summary>
		public uint Advance()
		{
			uint step = vector.GetValueAt(position + 1);
			position = ((step != EmptySlot()) ? (position + step) : vector.GetEndOffset());
			return position;
		}

		public SlotCursor Skip(uint count)
		{
			SlotCursor cursor = new SlotCursor(this);
			while (count-- != 0)
			{
				cursor.Advance();
			}
			return cursor;
		}

		public uint Position()
		{
			return position;
		}
	}

	private uint capacity;

	private uint mask;

	private uint count;

	public UIntVector storage = new UIntVector();

	public LinkedSlotTable(uint initialCapacity = 16u)
	{
		Initialize(initialCapacity);
	}

	public static uint EmptySlot()
	{
		return uint.MaxValue;
	}

	public uint Capacity()
	{
		return capacity;
	}

	public bool Initialize(uint minimumCapacity)
	{
		return Initialize(minimumCapacity, 2 * minimumCapacity);
	}

	/// <summary>
	/// For example, Initialize(16) asks for 32. If that is already a power of two, capacity becomes
	/// 32 and mask 31, and 64 entries are filled with EmptySlot. A failed reserve leaves capacity
	/// and mask at 0.
	/// </summary>
	public bool Initialize(uint minimumCapacity, uint requestedCapacity)
	{
		storage.Clear();
		capacity = count = mask = 0u;
		if (requestedCapacity == 0)
		{
			requestedCapacity = 1u;
		}
		requestedCapacity = MeshUtilities2.NextPowerOfTwo(requestedCapacity);
		uint reserveBase = Math.Max(requestedCapacity, minimumCapacity);
		uint reserveSize = 2 * reserveBase;
		bool result = storage.Reserve(reserveSize, 1u);
		if (result)
		{
			capacity = requestedCapacity;
			mask = requestedCapacity - 1;
			storage.ResizeFill(2 * requestedCapacity, EmptySlot());
		}
		return result;
	}

	public void Clear()
	{
		count = 0u;
		storage.Clear();
		storage.ResizeFill(2 * capacity, EmptySlot());
	}

	public bool Insert(ulong key, uint value)
	{
		uint slotMask = mask;
		// Only the key's low bits pick the bucket: with mask 31, key 37 goes to bucket 5, which is
		// entries 10 and 11.
		uint slot = 2 * (uint)((long)key & (long)slotMask);
		uint index = storage.GetBaseOffset() + slot;
		bool inserted = true;
		if (storage.GetValueAt(index) == EmptySlot())
		{
			storage.SetAt(index, value);
		}
		else
		{
			inserted = storage.Append(value, EmptySlot());
			if (inserted)
			{
				// Relocate walks the head's chain to its last pair and points that pair at the new
				// one, so values in a bucket stay in insertion order.
				Relocate(storage.GetBaseOffset() + slot, storage, storage.GetEndOffset() - 2u);
			}
		}
		if (inserted)
		{
			count++;
		}
		return inserted;
	}

	public Tuple<SlotCursor, SlotCursor> GetSlotCursors(uint hash)
	{
		uint index = storage.GetBaseOffset() + 2 * (hash & mask);
		// A bucket with neither a value nor a link gets a begin cursor at the end offset, which
		// makes an empty range.
		if (storage.GetValueAt(index) == EmptySlot() && storage.GetValueAt(index + 1) == EmptySlot())
		{
			index = storage.GetEndOffset();
		}
		return new Tuple<SlotCursor, SlotCursor>(new SlotCursor(index, storage), new SlotCursor(storage.GetEndOffset(), storage));
	}

	public void Relocate(uint start, UIntVector vector, uint target)
	{
		for (uint step = vector.GetValueAt(start + 1); step != EmptySlot(); step = vector.GetValueAt(start + 1))
		{
			start += vector.GetValueAt(start + 1);
		}
		vector.SetAt(start + 1, target - start);
		vector.GetValueAt(start + 1);
	}
}
