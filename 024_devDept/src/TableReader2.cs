/*
 * Reads a table directory: a fixed-point version, an entry count, three skipped 16-bit fields,
 * then per entry a tag, checksum, offset and length. Entries are keyed by tag ignoring case, later
 * duplicates replacing earlier ones, and zero-length entries are dropped unless their tag matches
 * one string-table entry; BuildTable then receives the version, entries and reader.
 */
using System;
using System.Collections.Generic;

internal static partial class TableReader2
{
	public static DataTable ReadTable(ByteReader reader)
	{
		float version = reader.ReadFixed();
		int tableCount = reader.ReadUInt16();
		reader.ReadUInt16();
		reader.ReadUInt16();
		reader.ReadUInt16();
		Dictionary<string, FourCcChunk> chunks = new Dictionary<string, FourCcChunk>(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i < tableCount; i++)
		{
			FourCcChunk? chunk = ReadChunk(reader);
			if (chunk.HasValue)
			{
				chunks[chunk.Value.GetTag()] = chunk.Value;
			}
		}
		return BuildTable(version, chunks, reader);
	}

	private static FourCcChunk? ReadChunk(ByteReader reader)
	{
		string tag = reader.ReadTag();
		uint checksum = reader.ReadUInt32();
		uint offset = reader.ReadUInt32();
		uint length = reader.ReadUInt32();
		if (length == 0u && !string.Equals(tag, StringTable.Get(873877898), StringComparison.OrdinalIgnoreCase))
		{
			return null;
		}
		return new FourCcChunk(tag, checksum, offset, length);
	}
}
