using System;
using System.Collections.Generic;
using devDept.Eyeshot;

internal sealed class ResidualDecoder
{
	/// <summary>
	/// Each item starts with a flag bit. A 0 reads a value at the current width. A 1 changes the
	/// width in steps of 2, in the direction given by the next bit, for as long as that bit
	/// repeats, and then reads a value. Width 0 yields 0.
	/// </summary>
	public static IList<int> ReadAdaptiveSequence(BitBlock block)
	{
		BitReader reader = block.__n5406de4603e0dba10cc13c01();
		List<int> list = new List<int>();
		int width = 0;
		while (reader.__ncc239ce0822a0f330024f6aa() - reader.__n052d96fe9e91c28139c4c127() > 0)
		{
			if (reader.__nbcd2dba6b9fdbd07e669d4b8(1) == 0)
			{
				int value = -1;
				if (width == 0)
				{
					value = 0;
				}
				else
				{
					value = reader.__nbcd2dba6b9fdbd07e669d4b8(width);
					// Sign-extends the width-bit field: for width 4, the bits 1111 become -1.
					value <<= 32 - width;
					value >>= 32 - width;
				}
				list.Add(value);
			}
			else
			{
				int direction = reader.__nbcd2dba6b9fdbd07e669d4b8(1);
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
				while (reader.__nbcd2dba6b9fdbd07e669d4b8(1) == direction);
				int adjusted = -1;
				if (width == 0)
				{
					adjusted = 0;
				}
				else
				{
					adjusted = reader.__nbcd2dba6b9fdbd07e669d4b8(width);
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
		BitReader reader = block.__n5406de4603e0dba10cc13c01();
		List<int> list = new List<int>();
		int expectedCount = block.__na435c5faea256bd83748ce7d();
		int endPosition = block.__n9d966e002affeb04bd8b33b9();
		// Flag 0 selects fixed-width offsets from a minimum; flag 1 selects run-length groups with
		// delta-coded widths.
		if (reader.__nbcd2dba6b9fdbd07e669d4b8(1) == 0)
		{
			int minWidth = reader.__nbcd2dba6b9fdbd07e669d4b8(6);
			int maxWidth = reader.__nbcd2dba6b9fdbd07e669d4b8(6);
			int minimum = reader.__nbd78160e775a3e8d098b6c16(minWidth);
			int valueWidth = BitsRequired(reader.__nbd78160e775a3e8d098b6c16(maxWidth) - minimum);
			// The loop keeps going until both the end position and the count are reached, and
			// overshooting the count is an error.
			while (reader.__n052d96fe9e91c28139c4c127() < endPosition || list.Count < expectedCount)
			{
				int item = reader.__nbcd2dba6b9fdbd07e669d4b8(valueWidth);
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
			int baseValue = reader.__nbd78160e775a3e8d098b6c16(32);
			int stepWidth = reader.__nbcd2dba6b9fdbd07e669d4b8(3);
			int runWidth = reader.__nbcd2dba6b9fdbd07e669d4b8(3);
			// A step equal to either extreme of its signed range means more adjustment follows.
			// For stepWidth 3 those are -4 and 3.
			int lowEscape = -(1 << stepWidth - 1);
			int highEscape = (1 << stepWidth - 1) - 1;
			int valueWidth = 0;
			int produced = 0;
			while (produced < expectedCount)
			{
				int step;
				do
				{
					step = reader.__nbd78160e775a3e8d098b6c16(stepWidth);
					valueWidth += step;
				}
				while (step == lowEscape || step == highEscape);
				int runLength = reader.__nbcd2dba6b9fdbd07e669d4b8(runWidth);
				for (int i = produced; i < produced + runLength; i++)
				{
					list.Add(reader.__nbd78160e775a3e8d098b6c16(valueWidth) + baseValue);
				}
				produced += runLength;
				if (reader.__n052d96fe9e91c28139c4c127() > endPosition)
				{
					throw new ArgumentException(StringResources.GetString(923153711));
				}
			}
		}
		// Both formats must finish exactly at the end position with exactly the expected count.
		if (reader.__n052d96fe9e91c28139c4c127() != endPosition || list.Count != expectedCount)
		{
			throw new ArgumentException(StringResources.GetString(923153711));
		}
		return list;
	}
	/// <summary>
	/// Returns the bits needed for |value|, at most 31; for example 5 needs 3 and 8 needs 4.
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
