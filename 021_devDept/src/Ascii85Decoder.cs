/*
 * Converts base-85 text to bytes. Each group of five characters from '!' to 'u' is read as one
 * 32-bit value with the Powers weights and passed to WriteBlock as four big-endian bytes. A 'z' at
 * a group boundary gives four zero bytes. A short final group is padded and then cut short.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;

internal static class Ascii85Decoder
{
	public static byte[] Decode(string encoded)
	{
		if (encoded == null)
		{
			throw new Exception();
		}
		MemoryStream memoryStream = new MemoryStream(encoded.Length * 4 / 5);
		byte[] result;
		try
		{
			int count = 0;
			uint value = 0U;
			foreach (char ch in encoded)
			{
				if (ch == 'z' && count == 0)
				{
					Ascii85Decoder.WriteBlock(memoryStream, value, 0);
				}
				else
				{
					if (ch < '!' || ch > 'u')
					{
						throw new Exception();
					}
					// checked makes a group worth more than uint.MaxValue throw OverflowException.
					// For example, 'u' in the first position alone gives 84 × 52200625 =
					// 4384852500, which overflows.
					value = checked(value + (uint)((long)Ascii85Decoder.Powers[count] * (ch - '!')));
					count++;
					if (count == 5)
					{
						Ascii85Decoder.WriteBlock(memoryStream, value, 0);
						count = 0;
						value = 0U;
					}
				}
			}
			// One leftover character holds less than eight bits, so it cannot encode a byte.
			if (count == 1)
			{
				throw new Exception();
			}
			if (count > 1)
			{
				// Missing digits are filled with 84 so the truncated bytes round back correctly.
				// With count 3, WriteBlock gets skipped 2 and writes two bytes.
				for (int i = count; i < 5; i++)
				{
					value = checked(value + 84U * Ascii85Decoder.Powers[i]);
				}
				Ascii85Decoder.WriteBlock(memoryStream, value, 5 - count);
			}
			result = memoryStream.ToArray();
		}
		finally
		{
			memoryStream.Dispose();
		}
		return result;
	}

	private static void WriteBlock(Stream stream, uint value, int skipped)
	{
		stream.WriteByte((byte)(value >> 24));
		if (skipped == 3)
		{
			return;
		}
		stream.WriteByte((byte)(value >> 16));
		if (skipped == 2)
		{
			return;
		}
		stream.WriteByte((byte)(value >> 8));
		if (skipped == 1)
		{
			return;
		}
		stream.WriteByte((byte)value);
	}

	/// <summary>
	/// The weights are 85^4 down to 1, indexed by the digit's position within its group.
	/// </summary>
	private static readonly uint[] Powers = new uint[]
	{
		52200625U,
		614125U,
		7225U,
		85U,
		1U
	};
}
