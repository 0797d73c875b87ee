using System;
using System.IO;

/// <summary>
/// Decodes Ascii85-style text: each run of five characters from '!' to 'u' is a base-85 number,
/// first character most significant, written as four big-endian bytes. A 'z' between groups gives
/// four zero bytes. A final group of two to four characters is padded with 'u' and trimmed, so a
/// last group of three characters gives two bytes. A single leftover character throws.
/// </summary>
internal static class Base85Decoder
{
	private static readonly uint[] powersOf85 = new uint[5] { 52200625u, 614125u, 7225u, 85u, 1u };

	public static byte[] Decode(string encoded)
	{
		if (encoded == null)
		{
			throw new Exception();
		}
		using MemoryStream memoryStream = new MemoryStream(encoded.Length * 4 / 5);
		int count = 0;
		uint word = 0u;
		string text = encoded;
		foreach (char c in text)
		{
			if (c == 'z' && count == 0)
			{
				WriteWord(memoryStream, word);
				continue;
			}
			if (c < '!' || c > 'u')
			{
				throw new Exception();
			}
			// checked makes a group whose value exceeds uint.MaxValue throw OverflowException.
			word = checked(word + (uint)(powersOf85[count] * (long)(c - 33)));
			count++;
			if (count == 5)
			{
				WriteWord(memoryStream, word);
				count = 0;
				word = 0u;
			}
		}
		if (count == 1)
		{
			throw new Exception();
		}
		if (count > 1)
		{
			for (int j = count; j < 5; j++)
			{
				word = checked(word + 84u * powersOf85[j]);
			}
			WriteWord(memoryStream, word, 5 - count);
		}
		return memoryStream.ToArray();
	}

	private static void WriteWord(Stream stream, uint word, int skip = 0)
	{
		stream.WriteByte((byte)(word >> 24));
		if (skip == 3)
		{
			return;
		}
		stream.WriteByte((byte)(word >> 16));
		if (skip != 2)
		{
			stream.WriteByte((byte)(word >> 8));
			if (skip != 1)
			{
				stream.WriteByte((byte)word);
			}
		}
	}
}
