/*
 * Parses the source bytes once and maps each requested character to a new glyph index. It then
 * writes a directory with placeholder records whose positions are remembered. Each selected table
 * is written in tag order: rebuilt from the compiled subset, copied with a few bytes patched, or
 * copied verbatim, then padded to four bytes. A final pass computes each table's checksum over the
 * written stream and overwrites its directory record in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Rebuilds a font file so that it holds only the glyphs of the requested characters.
/// </summary>
internal static class PackageSerializer
{
    /// <summary>
    /// Seven tags that must all be present in the source; a missing one makes Serialize throw
    /// DataFormatException.
    /// </summary>
    private static readonly IReadOnlyList<string> RequiredTables = new string[]
    {
        StringTable.Get(873879322),
        StringTable.Get(873877898),
        StringTable.Get(873878012),
        StringTable.Get(873877961),
        StringTable.Get(873879297),
        StringTable.Get(873879228),
        StringTable.Get(873879047)
    };

    /// <summary>
    /// Copied only when the source has them, so the output holds between seven and eleven tables.
    /// </summary>
    private static readonly IReadOnlyList<string> OptionalTables = new string[]
    {
        StringTable.Get(873878605),
        StringTable.Get(873878712),
        StringTable.Get(873878695),
        StringTable.Get(873879114)
    };

    /// <summary>
    /// Only ever read from, as the zero bytes used to pad each table to a four-byte boundary.
    /// </summary>
    private static readonly byte[] Padding = new byte[4];

    public static byte[] Serialize(byte[] data, GlyphSubset subset)
    {
        if (data == null)
            throw new ArgumentNullException(StringTable.Get(873878674));

        if (subset == null)
            throw new ArgumentNullException(StringTable.Get(873878681));

        DataTable font = TableReader2.ReadTable(new ByteReader(data));
        CharMapEntry[] charMap = BuildCharMap(font, subset);

        using (MemoryStream stream = new MemoryStream())
        {
            // Ordinal sorting fixes the directory and table order by the tags' raw character
            // codes, whatever the order of the two lists.
            SortedSet<string> tags = new SortedSet<string>(StringComparer.Ordinal);

            foreach (string tag in RequiredTables)
            {
                if (!font.GetTables().ContainsKey(tag))
                    throw new DataFormatException(StringTable.Get(873878660) + tag + StringTable.Get(873896049));

                tags.Add(tag);
            }

            foreach (string tag in OptionalTables)
            {
                if (font.GetTables().ContainsKey(tag))
                    tags.Add(tag);
            }

            // The count fits in a byte because at most eleven tags are collected.
            new DirectoryHeader((byte)tags.Count).Write(stream);

            // table directory, rewritten with checksums once the table data is known
            TableEntry[] entries = new TableEntry[tags.Count];
            int count = 0;
            foreach (string tag in tags)
            {
                // Remembers where this record starts so that the last pass can seek back to it.
                TableEntry entry = new TableEntry(tag, stream.Position, font.GetTables()[tag]);
                entry.GetInfo().Write(stream);
                entries[count++] = entry;
            }

            // Glyph data, locations and horizontal metrics are built once, before any table is
            // written, because several branches below read from the result.
            CompiledResult compiled = ImageBuilder.Build(font, data, charMap);

            foreach (TableEntry entry in entries)
            {
                // The length field holds this table's start position. After the table is written,
                // the checksum field receives its byte count (end minus start), and both go into
                // the directory record built later.
                entry.SetLength(stream.Position);
                string tag = entry.GetTag();

                if (tag == StringTable.Get(873879322))
                {
                    CreateCharMapTable(font, entry, charMap).Write(stream);
                }
                else if (tag == StringTable.Get(873877898))
                {
                    byte[] glyphData = compiled.GetGlyphData();
                    stream.Write(glyphData, 0, glyphData.Length);
                }
                else if (tag == StringTable.Get(873879297))
                {
                    CreateMetricsTable(entry, compiled).Write(stream);
                }
                else if (tag == StringTable.Get(873879228))
                {
                    OffsetTable offsets = new OffsetTable(entry.GetInfo(), OffsetTable.IndexFormat.Long, compiled.GetLocations());
                    offsets.Write(stream);
                }
                else if (tag == StringTable.Get(873878012))
                {
                    byte[] header = CopyTable(data, entry);
                    // Writes the big-endian value 1 into the two bytes four from the end of the
                    // copied table; every other byte stays as in the source.
                    WriteUInt16(header, header.Length - 4, 1);
                    stream.Write(header, 0, header.Length);
                }
                else if (tag == StringTable.Get(873877961))
                {
                    byte[] horizontalHeader = CopyTable(data, entry);
                    // The last two bytes receive the number of compiled horizontal metrics; a
                    // count above 65535 would wrap in the cast.
                    WriteUInt16(horizontalHeader, horizontalHeader.Length - 2, (ushort)compiled.GetHorizontalMetrics().Length);
                    stream.Write(horizontalHeader, 0, horizontalHeader.Length);
                }
                else if (tag == StringTable.Get(873879047))
                {
                    byte[] profile = CopyTable(data, entry);
                    // Bytes 4 and 5 are overwritten with the subset's glyph count.
                    WriteUInt16(profile, 4, compiled.GetGlyphCount());
                    stream.Write(profile, 0, profile.Length);
                }
                else
                {
                    byte[] table = CopyTable(data, entry);
                    stream.Write(table, 0, table.Length);
                }

                // Taken before padding, so the stored byte count excludes the pad bytes.
                entry.SetChecksum((uint)(stream.Position - entry.GetLength()));

                // A table ending at 1030 leaves remainder 2, so two zero bytes move the stream to
                // 1032; a position that is already a multiple of four gets no padding.
                long remainder = stream.Position % 4L;
                if (remainder > 0L)
                    stream.Write(Padding, 0, (int)(4L - remainder));
            }

            using (StreamByteSource source = new StreamByteSource(stream, false))
            {
                foreach (TableEntry entry in entries)
                {
                    // A record with zero in the checksum position is handed to ChecksumCalculator,
                    // which reads the written stream through source; the returned value takes the
                    // zero's place in the record that is written back.
                    FourCcChunk blank = new FourCcChunk(entry.GetTag(), 0u, (uint)entry.GetLength(), entry.GetChecksum());
                    uint checksum = ChecksumCalculator.Compute((IByteStream2)source, blank);
                    FourCcChunk record = new FourCcChunk(entry.GetTag(), checksum, (uint)entry.GetLength(), entry.GetChecksum());

                    // Overwrites the placeholder at its remembered offset; where the stream ends
                    // up afterwards does not matter, since ToArray returns the whole buffer.
                    stream.Seek(entry.GetOffset(), SeekOrigin.Begin);
                    record.Write(stream);
                }
            }

            return stream.ToArray();
        }
    }

    /// <summary>
    /// Slot 0 holds '\0' with glyph 0 and index 0, and the i-th requested character goes to slot
    /// i+1 with index i+1. For 'A' and 'B' the result is ('\0',0,0), ('A',glyph of A,1), ('B',glyph
    /// of B,2).
    /// </summary>
    private static CharMapEntry[] BuildCharMap(DataTable font, GlyphSubset subset)
    {
        CharMapEntry[] map = new CharMapEntry[subset.GetCharacters().Count + 1];
        map[0] = new CharMapEntry(0, 0, '\0');

        // Tries the three lookups in this order and throws InvalidOperationException when all are
        // null.
        IVersionedSource lookup = font.GetUnicodeLookup() ?? font.GetSymbolLookup() ?? font.GetFallbackLookup();
        if (lookup == null)
            throw new InvalidOperationException(StringTable.Get(873878720));

        for (int i = 0; i < subset.GetCharacters().Count; i++)
        {
            char character = subset.GetCharacters()[i];
            ushort glyphId = (ushort)lookup.Lookup(character);
            map[i + 1] = new CharMapEntry(glyphId, (ushort)(i + 1), character);
        }

        return map;
    }

    private static CmapTable CreateCharMapTable(DataTable font, TableEntry entry, CharMapEntry[] charMap)
    {
        // Byte i receives charMap[i]'s index, which equals i, so the array reads 0, 1, 2, … up to
        // the last entry and stays zero after it; entries past 255 are left out.
        byte[] glyphIndices = new byte[256];
        for (int i = 0; i < glyphIndices.Length && i < charMap.Length; i++)
            glyphIndices[i] = charMap[i].GetIndex();

        // The platform id is reused from the source font's character map, and the single subtable
        // uses byte encoding with both remaining arguments zero.
        return new CmapTable(font.GetCmap().GetTable().GetPlatformId(), entry.GetInfo(),
            new CmapSubtable[] { new CmapSubtable(EncodingKind.ByteEncoding, 0, 0, glyphIndices) });
    }

    private static GlyphTable CreateMetricsTable(TableEntry entry, CompiledResult compiled)
    {
        return new GlyphTable(entry.GetInfo(), compiled.GetHorizontalMetrics(), EmptyArray<short>.Get());
    }

    private static byte[] CopyTable(byte[] data, TableEntry entry)
    {
        FourCcChunk source = entry.GetRawInfo();
        // Copies from the original bytes, starting at the source record's second value and
        // spanning its third value; a range beyond data makes Array.Copy throw.
        byte[] table = new byte[(int)source.GetThirdValue()];
        Array.Copy(data, (long)source.GetSecondValue(), table, 0L, table.Length);
        return table;
    }

    private static void WriteUInt16(byte[] buffer, int position, ushort value)
    {
        // Big-endian: 300 (0x012C) is stored as 0x01, then 0x2C; a position less than two bytes
        // from the end throws IndexOutOfRangeException.
        buffer[position] = (byte)(value >> 8);
        buffer[position + 1] = (byte)value;
    }

    /// <summary>
    /// Per-table state: the directory record's position, the source record used for copying, a
    /// fresh record built from the tag, and two numbers that Serialize sets while writing.
    /// </summary>
    private sealed class TableEntry
    {
        private readonly string tag;
        private readonly long offset;
        private readonly FourCcChunk rawInfo;
        private readonly FourCcChunk info;
        private long length;
        private uint checksum;

        public TableEntry(string tag, long offset, FourCcChunk rawInfo)
        {
            this.tag = tag;
            this.offset = offset;
            this.rawInfo = rawInfo;
            info = FourCcChunk.FromTag(tag);
        }

        public string GetTag()
        {
            return tag;
        }

        public long GetOffset()
        {
            return offset;
        }

        public FourCcChunk GetRawInfo()
        {
            return rawInfo;
        }

        public FourCcChunk GetInfo()
        {
            return info;
        }

        public long GetLength()
        {
            return length;
        }

        public void SetLength(long value)
        {
            length = value;
        }

        public uint GetChecksum()
        {
            return checksum;
        }

        public void SetChecksum(uint value)
        {
            checksum = value;
        }
    }

    public struct CharMapEntry
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ushort glyphId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly byte index;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly char character;

        public CharMapEntry(ushort glyphId, ushort index, char character)
        {
            this.glyphId = glyphId;
            // Indices above 255 wrap, so 256 is stored as 0.
            this.index = (byte)index;
            this.character = character;
        }

        public readonly ushort GetGlyphId()
        {
            return glyphId;
        }

        public readonly byte GetIndex()
        {
            return index;
        }

        public readonly char GetCharacter()
        {
            return character;
        }

        public override string ToString()
        {
            return string.Format(StringTable.Get(873878609), GetCharacter(), GetGlyphId(), GetIndex());
        }
    }
}
