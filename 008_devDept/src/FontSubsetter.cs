/*
 * Builds a reduced font from parsed font data and a character set. BuildSubsetFont first maps each
 * character to a glyph and collects the tag list: every required tag must exist in the source, and
 * optional tags are kept only when present. It then writes a header and a directory of placeholder
 * records, and writes each table body in tag order, recording its start and byte count. A final
 * pass computes each table's checksum over the written bytes and seeks back to overwrite its
 * placeholder record, so the directory is right only after that pass.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Builds a font that holds only the glyphs of a character set
/// </summary>
internal static class FontSubsetter
{
    /// <summary>
    /// Every tag here must appear in the source font or BuildSubsetFont throws. Each one has its
    /// own branch in the table loop that rebuilds or patches its data.
    /// </summary>
    private static readonly IReadOnlyList<string> RequiredTables = new string[]
    {
        ResourceStrings.GetString(984704783),
        ResourceStrings.GetString(984704447),
        ResourceStrings.GetString(984704421),
        ResourceStrings.GetString(984704632),
        ResourceStrings.GetString(984704768),
        ResourceStrings.GetString(984704741),
        ResourceStrings.GetString(984704514)
    };

    /// <summary>
    /// These tags are copied unchanged when the source font has them and are skipped otherwise.
    /// </summary>
    private static readonly IReadOnlyList<string> OptionalTables = new string[]
    {
        ResourceStrings.GetString(984709364),
        ResourceStrings.GetString(984709353),
        ResourceStrings.GetString(984709346),
        ResourceStrings.GetString(984704767)
    };

    /// <summary>
    /// Zero bytes used to pad each table to a four-byte boundary.
    /// </summary>
    private static readonly byte[] Padding = new byte[4];

    public static byte[] BuildSubsetFont(byte[] fontData, CharacterSet characters)
    {
        if (fontData == null)
            throw new ArgumentNullException(ResourceStrings.GetString(984709271));

        if (characters == null)
            throw new ArgumentNullException(ResourceStrings.GetString(984709256));

        GlyphLookup font = FontReader.pld(new BigEndianReader(fontData));
        GlyphMapping[] mappings = BuildGlyphMappings(font, characters);

        using (MemoryStream output = new MemoryStream())
        {
            // Ordinal sorting fixes the order of both the directory records and the table bodies.
            // Duplicate tags collapse into one entry.
            SortedSet<string> tags = new SortedSet<string>(StringComparer.Ordinal);

            foreach (string tag in RequiredTables)
            {
                if (!font.GetFonts().ContainsKey(tag))
                    throw new DateRangeException(ResourceStrings.GetString(984709309) + tag + ResourceStrings.GetString(984722594));

                tags.Add(tag);
            }

            foreach (string tag in OptionalTables)
            {
                if (font.GetFonts().ContainsKey(tag))
                    tags.Add(tag);
            }

            // The table count is passed as a byte. With at most eleven tags, it always fits.
            IconHeaderWriter header = new IconHeaderWriter((byte)tags.Count);
            header.Write(output);

            // Table directory with placeholder records
            TableEntry[] entries = new TableEntry[tags.Count];
            int count = 0;
            // Each entry remembers where its directory record sits, so the last pass can seek back
            // to it. The empty record written now is only a placeholder.
            foreach (string tag in tags)
            {
                TableEntry entry = new TableEntry(tag, output.Position, font.GetFonts()[tag]);
                entry.GetRecord().Write(output);
                entries[count++] = entry;
            }

            // Glyphs are compiled once before the loop because several tables below read the same
            // result: the glyph bytes, the offsets, the metrics, and the values patched into
            // copied tables.
            GlyphProgram glyphs = GlyphCompiler.CompileGlyphs(font, fontData, mappings);

            foreach (TableEntry entry in entries)
            {
                // The start is recorded before writing so the byte count and the checksum pass can
                // find the table in the output.
                entry.SetStart(output.Position);
                string tag = entry.GetTag();

                if (tag == ResourceStrings.GetString(984704783))
                {
                    BuildCMapTable(font, entry, mappings).Write(output);
                }
                else if (tag == ResourceStrings.GetString(984704447))
                {
                    output.Write(glyphs.jiy(), 0, glyphs.jiy().Length);
                }
                else if (tag == ResourceStrings.GetString(984704768))
                {
                    BuildMetricsTable(entry, glyphs).Write(output);
                }
                else if (tag == ResourceStrings.GetString(984704741))
                {
                    GlyphOffsets offsets = new GlyphOffsets(entry.GetRecord(), GlyphOffsets.bkq.Long, glyphs.jiz());
                    offsets.Write(output);
                }
                else if (tag == ResourceStrings.GetString(984704421))
                {
                    // This table is copied from the source and then patched: the big-endian value
                    // 1 goes into the two bytes that begin four bytes before its end.
                    byte[] data = CopyTableData(fontData, entry);
                    WriteUInt16(data, data.Length - 4, 1);
                    output.Write(data, 0, data.Length);
                }
                else if (tag == ResourceStrings.GetString(984704632))
                {
                    byte[] data = CopyTableData(fontData, entry);
                    // The length of glyphs.jja() overwrites the last two bytes of the copied
                    // table.
                    WriteUInt16(data, data.Length - 2, (ushort)glyphs.jja().Length);
                    output.Write(data, 0, data.Length);
                }
                else if (tag == ResourceStrings.GetString(984704514))
                {
                    byte[] data = CopyTableData(fontData, entry);
                    // The two bytes at offset 4 of the copied table receive glyphs.jjb().
                    WriteUInt16(data, 4, glyphs.jjb());
                    output.Write(data, 0, data.Length);
                }
                else
                {
                    byte[] data = CopyTableData(fontData, entry);
                    output.Write(data, 0, data.Length);
                }

                // The value stored through SetChecksum is the table's byte count before padding.
                // The final pass hands it to GlyphTableRecord as the last argument.
                entry.SetChecksum((uint)(output.Position - entry.GetStart()));

                // Tables are aligned to four bytes
                long remainder = output.Position % 4L;
                if (remainder > 0L)
                    output.Write(Padding, 0, (int)(4L - remainder));
            }

            using (ViewStream view = new ViewStream(output, false))
            {
                // The checksum is computed from a record whose checksum field is 0. A second
                // record carrying that value then replaces the placeholder at the entry's
                // directory offset. The stream position is left there, which does not matter
                // because ToArray returns the whole buffer.
                foreach (TableEntry entry in entries)
                {
                    GlyphTableRecord unchecked0 = new GlyphTableRecord(entry.GetTag(), 0u, (uint)entry.GetStart(), entry.GetChecksum());
                    uint checksum = ChecksumCalculator.ywn(view, unchecked0);
                    GlyphTableRecord record = new GlyphTableRecord(entry.GetTag(), checksum, (uint)entry.GetStart(), entry.GetChecksum());
                    output.Seek(entry.GetOffset(), SeekOrigin.Begin);
                    record.Write(output);
                }
            }

            return output.ToArray();
        }
    }

    private static GlyphMapping[] BuildGlyphMappings(GlyphLookup font, CharacterSet characters)
    {
        // Slot 0 holds glyph 0 with index 0 and the null character, so the character at position i
        // lands in slot i + 1. For the set "AB", 'A' gets index 1 and 'B' gets index 2.
        GlyphMapping[] mappings = new GlyphMapping[characters.hai().Count + 1];
        mappings[0] = new GlyphMapping(0, 0, '\0');

        // The first non-null of the three lookup sources turns characters into glyph ids. Without
        // any of them, no mapping can be made.
        IRecordSource source = font.GetEndMarker() ?? font.GetStartMarker() ?? font.GetSizeMarker();
        if (source == null)
            throw new InvalidOperationException(ResourceStrings.GetString(984709441));

        for (int i = 0; i < characters.hai().Count; i++)
        {
            char character = characters.hai()[i];
            ushort glyphId = (ushort)source.GetCode(character);
            mappings[i + 1] = new GlyphMapping(glyphId, (ushort)(i + 1), character);
        }

        return mappings;
    }

    private static CMapTable BuildCMapTable(GlyphLookup font, TableEntry entry, GlyphMapping[] mappings)
    {
        // At most 256 entries are filled. Entry i receives the index of mappings[i], which is i
        // itself, and entries past the mapping count stay 0.
        byte[] indices = new byte[256];
        for (int i = 0; i < indices.Length && i < mappings.Length; i++)
            indices[i] = mappings[i].GetIndex();

        return new CMapTable(font.GetLayoutData().adch().msn(), entry.GetRecord(), new CMapRange[] { new CMapRange(EncodingFormat.Macintosh, 0, 0, indices) });
    }

    private static MetricsEntry BuildMetricsTable(TableEntry entry, GlyphProgram glyphs)
    {
        return new MetricsEntry(entry.GetRecord(), glyphs.jja(), EmptyCollections<short>.GetEmpty());
    }

    /// <summary>
    /// Starts the output table as an exact copy of the source table's bytes, using the length and
    /// the start position (sll) held in the source record.
    /// </summary>
    private static byte[] CopyTableData(byte[] fontData, TableEntry entry)
    {
        GlyphTableRecord record = entry.GetSourceRecord();
        byte[] data = new byte[(int)record.GetLength()];
        Array.Copy(fontData, (long)record.sll(), data, 0L, data.Length);
        return data;
    }

    /// <summary>
    /// Writes the value big-endian: 0x0102 puts 0x01 at offset and 0x02 at offset + 1.
    /// </summary>
    private static void WriteUInt16(byte[] data, int offset, ushort value)
    {
        data[offset] = (byte)(value >> 8);
        data[offset + 1] = (byte)value;
    }

    /// <summary>
    /// Tracks one output table. Its directory offset and source record are fixed at creation. The
    /// start and byte count are set during the body loop and read back in the final pass.
    /// </summary>
    private sealed class TableEntry
    {
        private readonly string _tag;
        private readonly long _offset;
        private readonly GlyphTableRecord _sourceRecord;
        private readonly GlyphTableRecord _record;
        private long _start;
        private uint _checksum;

        public TableEntry(string tag, long offset, GlyphTableRecord sourceRecord)
        {
            _tag = tag;
            _offset = offset;
            _sourceRecord = sourceRecord;
            _record = GlyphTableRecord.CreateEmpty(tag);
        }

        public string GetTag()
        {
            return _tag;
        }

        public long GetOffset()
        {
            return _offset;
        }

        public GlyphTableRecord GetSourceRecord()
        {
            return _sourceRecord;
        }

        public GlyphTableRecord GetRecord()
        {
            return _record;
        }

        public long GetStart()
        {
            return _start;
        }

        public void SetStart(long start)
        {
            _start = start;
        }

        public uint GetChecksum()
        {
            return _checksum;
        }

        public void SetChecksum(uint checksum)
        {
            _checksum = checksum;
        }
    }

    public struct GlyphMapping
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly ushort _glyphId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly byte _index;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly char _character;

        public GlyphMapping(ushort glyphId, ushort index, char character)
        {
            _glyphId = glyphId;
            // The index is narrowed to a byte, keeping only its low eight bits, so 257 becomes 1.
            _index = (byte)index;
            _character = character;
        }

        public ushort GetGlyphId()
        {
            return _glyphId;
        }

        public byte GetIndex()
        {
            return _index;
        }

        public char GetCharacter()
        {
            return _character;
        }

        public override string ToString()
        {
            return string.Format(ResourceStrings.GetString(984709328), GetCharacter(), GetGlyphId(), GetIndex());
        }
    }
}
