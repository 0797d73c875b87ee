/// <summary>
/// Static helpers for an open-addressing hash table of ulong key/value pairs with linear probing. A
/// key of 0 marks an empty slot, Offset holds the slot count and Length the number of stored
/// entries. Initialize must run before Lookup or Insert, and Insert can grow the table through
/// Grow, which doubles the slot count and reinserts every occupied entry.
/// </summary>
internal sealed class HashTableHelpers
{
	public static int LoadFactorPercent = 75;

	public static ulong EmptyKey = 18446744073709551615uL;

	public HashTableHelpers()
	{
	}

	public static void Initialize(ref ChunkHashTable table, uint capacity)
	{
		table = new ChunkHashTable();
		if (capacity < 15)
		{
			capacity = 15u;
		}
		// Doubles capacity until it exceeds capacity * 100 / 75; a request of 15 gives a limit of
		// 20 and ends at 30 slots.
		for (uint limit = (uint)((double)capacity * 100.0 / 75.0); capacity <= limit; capacity <<= 1)
		{
		}
		table.Chunks = new UlongPair[capacity];
		table.Length = 0u;
		table.Offset = capacity;
	}

	public static ulong Lookup(ref ChunkHashTable table, ulong key)
	{
		ulong slot = MixHash(key) % table.Offset;
		ulong start = slot;
		// Probing stops at an empty slot or at the key. Wrapping back to the start slot means
		// every slot was checked, and EmptyKey then signals that the key is absent.
		while (table.Chunks[slot].FirstId != 0L && table.Chunks[slot].FirstId != key)
		{
			slot++;
			if (slot == table.Offset)
			{
				slot = 0uL;
			}
			if (slot == start)
			{
				return EmptyKey;
			}
		}
		if (table.Chunks[slot].FirstId != 0L)
		{
			return table.Chunks[slot].SecondId;
		}
		return EmptyKey;
	}

	public static ulong MixHash(ulong value)
	{
		value = (((value >> 32) ^ value) * 15485907386658061715uL);
		value = (((value >> 32) ^ value) * 15485907386658061715uL);
		value = ((value >> 32) ^ value);
		return value;
	}

	public static bool NeedsGrow(ref ChunkHashTable table)
	{
		// Reports true once Length * 100 / LoadFactorPercent exceeds the slot count: with 10
		// slots, 8 entries give 10 and no growth, while 9 give 12.
		return (long)(ulong)(table.Length * 100) / (long)LoadFactorPercent > (long)(ulong)table.Offset;
	}

	public static void Grow(ref ChunkHashTable table)
	{
		ChunkHashTable previous = table;
		uint capacity = table.Offset * 2;
		table.Chunks = new UlongPair[capacity];
		if (table.Chunks.Length == 0)
		{
			table = previous;
		}
		else
		{
			table.Length = 0u;
			table.Offset = capacity;
			for (uint index = 0u; index < previous.Offset; index++)
			{
				if (previous.Chunks[index].FirstId != 0L)
				{
					Insert(ref table, previous.Chunks[index].FirstId, previous.Chunks[index].SecondId);
				}
			}
		}
	}

	public static void Insert(ref ChunkHashTable table, ulong key, ulong value)
	{
		ulong slot = MixHash(key) % table.Offset;
		ulong start = slot;
		// Key 0 is the empty marker, so it is never stored. An existing key has its value replaced
		// without changing Length.
		if (key == 0L)
		{
			return;
		}
		while (table.Chunks[slot].FirstId != 0L)
		{
			if (table.Chunks[slot].FirstId == key)
			{
				table.Chunks[slot].SecondId = value;
				return;
			}
			slot++;
			if (slot == table.Offset)
			{
				slot = 0uL;
			}
			if (slot != start)
			{
				continue;
			}
			if (NeedsGrow(ref table))
			{
				Grow(ref table);
				Insert(ref table, key, value);
				return;
			}
			if (table.Chunks[slot].FirstId != 0L)
			{
				slot++;
				if (slot == table.Offset)
				{
					slot = 0uL;
				}
				if (slot == start)
				{
					Grow(ref table);
					Insert(ref table, key, value);
					return;
				}
			}
			break;
		}
		table.Chunks[slot].FirstId = key;
		table.Chunks[slot].SecondId = value;
		table.Length++;
	}
}
