/*
 * Computes checksums as sums of big-endian 32-bit words, padding a short final word with zero
 * bytes. ComputeChecksum accepts only a record whose tag matches one resource string. It then sums
 * the whole stream from its start, skipping four bytes tied to that record. ComputeChecksumAt sums
 * just one record's span, and for that same tag it zeroes the span's bytes 8 to 11 first.
 */
using System;
using System.Collections.Generic;

static class ChecksumCalculator
{
	public static uint ComputeChecksum(ByteReader reader, GlyphTableRecord record)
	{
		if (reader == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(984710583));
		}

		if (!HasChecksumAdjustment(record))
		{
			throw new ArgumentException(string.Format(ResourceStrings.GetString(984710568), record));
		}

		// Rewinds so the sum starts at the stream's first byte, whatever the current position is.
		reader.Seek(0L);

		return ComputeChecksumBytes(ReadSectionBytes(reader, record));
	}

	public static uint ComputeChecksumAt(ByteReader reader, GlyphTableRecord record)
	{
		reader.Seek(record.sll());

		if (HasChecksumAdjustment(record))
		{
			byte[] array = new byte[(int)record.GetLength()];

			if (reader.ReadInto(array, null) != record.GetLength())
				throw new InvalidOperationException();

			// Offsets 8 through 11 of the record are zeroed in the copy, so those four bytes add
			// nothing to the sum.
			array[sizeof(ulong) + 0] = 0;
			array[sizeof(ulong) + 1] = 0;
			array[sizeof(ulong) + 2] = 0;
			array[sizeof(ulong) + 3] = 0;

			return ComputeChecksumBytes(array);
		}

		var sum = 0U;

		// Stops once the position reaches offset plus length; bytes past that point read as zero,
		// so a final partial word is padded.
		while (TryReadWord(reader, (long)(record.sll() + record.GetLength()), out var word))
		{
			sum += word;
		}

		return sum;
	}

	public static uint ComputeChecksumBytes(IEnumerable<byte> bytes)
	{
		var sum = 0U;

		using (var enumerator = bytes.GetEnumerator())
		{
			while (TryReadWord(enumerator, out var word))
			{
				sum += word;
			}
		}

		return sum;
	}

	static bool HasChecksumAdjustment(GlyphTableRecord record) => string.Equals(ResourceStrings.GetString(984704421), record.GetTag(), StringComparison.OrdinalIgnoreCase);

	static bool TryReadWord(IEnumerator<byte> enumerator, out uint word)
	{
		word = 0U;

		if (!enumerator.MoveNext())
			return false;

		var first = enumerator.Current;
		// Missing trailing bytes count as zero, so a lone final byte 0xAB yields the word
		// 0xAB000000.
		var second = enumerator.MoveNext() ? enumerator.Current : 0;
		var third = enumerator.MoveNext() ? enumerator.Current : 0;
		var fourth = enumerator.MoveNext() ? enumerator.Current : 0;

		word = (uint)((first << 24) + (second << 16) + (third << 8) + fourth);

		return true;
	}

	static bool TryReadWord(ByteReader reader, long endPosition, out uint word)
	{
		word = 0;

		if (reader.GetPosition() >= endPosition)
			return false;

		var first = ReadByteOrZero();
		var second = ReadByteOrZero();
		var third = ReadByteOrZero();
		var fourth = ReadByteOrZero();

		word = (uint)((first << 24) + (second << 16) + (third << 8) + fourth);

		return true;

		byte ReadByteOrZero()
		{
			if (reader.GetPosition() == endPosition || !reader.Advance())
			{
				return 0;
			}

			return reader.GetCurrentByte();
		}
	}

	static IEnumerable<byte> ReadSectionBytes(ByteReader reader, GlyphTableRecord record)
	{
		while (reader.Advance())
		{
			// Skips positions greater than offset plus 8 and at most offset plus 12, as
			// GetPosition reports them after each Advance.
			if (reader.GetPosition() > (long)(ulong)(record.sll() + 8u) && reader.GetPosition() <= (long)(ulong)(record.sll() + 8u + 4u))
				continue;

			yield return reader.GetCurrentByte();
		}
	}
}
