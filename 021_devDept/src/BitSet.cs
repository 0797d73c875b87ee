/*
 * Keeps a growable set of bit flags in a list of long words, with 32 bit positions per word;
 * GetBit reads without growing the list, while SetBit appends zero words until the target word
 * exists.
 */
using System.Collections.Generic;

internal sealed class BitSet : List<long>
{
	public BitSet()
	{
	}

	public BitSet(BitSet other)
	{
	}

	public void AddWords(int count)
	{
		for (int i = 0; i < count; i++)
		{
			this.Add(0L);
		}
	}

	public bool GetBit(int index)
	{
		// Example: index 37 reads word 1 (37 >> 5) and tests mask bit 5 (37 % 32); an index past
		// the last word reads as unset.
		if (index >> 5 < this.Count)
		{
			long word = this[index >> 5];
			long mask = 1L << index % 32;
			return (word & mask) != 0L;
		}
		else
		{
			return false;
		}
	}

	public void SetBit(int index)
	{
		int wordIndex = index >> 5;

		if (wordIndex >= this.Count)
		{
			while (this.Count < wordIndex + 1)
			{
				this.Add(0L);
			}
		}

		long word = this[wordIndex];
		long mask = 1L << index % 32;
		this[wordIndex] = word | mask;
	}
}
