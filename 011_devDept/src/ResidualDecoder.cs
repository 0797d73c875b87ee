/*
 * Decodes integer sequences from a BitBlock's reader in two bit-packed layouts.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot;

internal sealed class ResidualDecoder
{
	/// <summary>
	/// Reads until the block's bits run out. A 0 flag bit is followed by a value in the current
	/// width. A 1 flag bit is followed by a direction bit; the width then moves by 2 once, and
	/// again for each further bit equal to the direction, before the value. Values are
	/// sign-extended: width 4 and bits 1110 give -2.
	/// </summary>
	public static IList<int> ReadAdaptiveSequence(BitBlock block)
	{
		BitReader reader = block.GetReader();
		List<int> list = new List<int>();
		int width = 0;
		while (reader.GetBitLength() - reader.GetBitPosition() > 0)
		{
			if (reader.ReadBits(1) == 0)
			{
				int value = -1;
				if (width == 0)
				{
					value = 0;
				}
				else
				{
					value = reader.ReadBits(width);
					value <<= 32 - width;
					value >>= 32 - width;
				}
				list.Add(value);
			}
			else
			{
				int direction = reader.ReadBits(1);
				do
				{
					if (direction == 1)
					{
						width += 2;
					}
					else
					{
						width -= 2;
					}
				}
				while (reader.ReadBits(1) == direction);
				int adjusted = -1;
				if (width == 0)
				{
					adjusted = 0;
				}
				else
				{
					adjusted = reader.ReadBits(width);
					adjusted <<= 32 - width;
					adjusted >>= 32 - width;
				}
				list.Add(adjusted);
			}
		}
		return list;
	}
	public static IList<int> ReadPackedValues(BitBlock block)
	{
		BitReader reader = block.GetReader();
		List<int> list = new List<int>();
		int expectedCount = block.GetFallbackValue();
		int endPosition = block.GetBitLength();
		// In the first layout each value is an unsigned offset from a minimum, stored in just
		// enough bits for the maximum minus the minimum; minimum -3 and maximum 4 give 3 bits.
		if (reader.ReadBits(1) == 0)
		{
			int minWidth = reader.ReadBits(6);
			int maxWidth = reader.ReadBits(6);
			int minimum = reader.ReadSignedBits(minWidth);
			int valueWidth = BitsRequired(reader.ReadSignedBits(maxWidth) - minimum);
			while (reader.GetBitPosition() < endPosition || list.Count < expectedCount)
			{
				int item = reader.ReadBits(valueWidth);
				item += minimum;
				list.Add(item);
				if (list.Count > expectedCount)
				{
					throw new ArgumentException(StringResources.GetString(923153711));
				}
			}
		}
		else
		{
			int baseValue = reader.ReadSignedBits(32);
			int stepWidth = reader.ReadBits(3);
			int runWidth = reader.ReadBits(3);
			// Steps equal to the lowest or highest value of the signed step range continue the
			// width change; with stepWidth 3 those are -4 and 3. The width carries over from run
			// to run.
			int lowEscape = -(1 << stepWidth - 1);
			int highEscape = (1 << stepWidth - 1) - 1;
			int valueWidth = 0;
			int produced = 0;
			while (produced < expectedCount)
			{
				int step;
				do
				{
					step = reader.ReadSignedBits(stepWidth);
					valueWidth += step;
				}
				while (step == lowEscape || step == highEscape);
				int runLength = reader.ReadBits(runWidth);
				for (int i = produced; i < produced + runLength; i++)
				{
					list.Add(reader.ReadSignedBits(valueWidth) + baseValue);
				}
				produced += runLength;
				if (reader.GetBitPosition() > endPosition)
				{
					throw new ArgumentException(StringResources.GetString(923153711));
				}
			}
		}
		// Either layout must end exactly at the block's bit length with exactly the expected
		// count.
		if (reader.GetBitPosition() != endPosition || list.Count != expectedCount)
		{
			throw new ArgumentException(StringResources.GetString(923153711));
		}
		return list;
	}
	/// <summary>
	/// Returns the bits needed for |value|, at most 31: 7 needs 3 and 8 needs 4.
	/// </summary>
	private static int BitsRequired(int value)
	{
		value = Math.Abs(value);
		if (value == 0)
		{
			return 0;
		}
		int limit = 1;
		int bits = 0;
		while (limit <= value && bits < 31)
		{
			limit += limit;
			bits++;
		}
		return bits;
	}
}
