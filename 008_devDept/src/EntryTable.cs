using System.Collections.Generic;

/// <summary>
/// Holds the kerning subtables read from a font's kern table.
/// </summary>
internal sealed class KerningTable
{
    private readonly IReadOnlyList<SegmentGroup> entries;

    /// <summary>
    /// Null groups are dropped, so the entry count can be lower than the subtable count in the
    /// header.
    /// </summary>
    public KerningTable(IReadOnlyList<SegmentGroup> groups)
    {
        List<SegmentGroup> list = new List<SegmentGroup>();
        foreach (SegmentGroup group in groups)
        {
            if (group != null)
            {
                list.Add(group);
            }
        }
        entries = list;
    }

    public IReadOnlyList<SegmentGroup> GetEntries()
    {
        return entries;
    }

    public static KerningTable ReadFrom(BigEndianReader reader, GlyphTableRecord record)
    {
        // The table version is skipped; the next value is the number of subtables.
        reader.Seek(record.GetOffset());
        reader.ReadUInt16();
        ushort tableCount = reader.ReadUInt16();
        SegmentGroup[] groups = new SegmentGroup[tableCount];
        for (int index = 0; index < tableCount; index++)
        {
            // Records the subtable's start for the format 2 reader.
            long start = reader.Position();
            ushort version = reader.ReadUInt16();
            // The subtable length is used to move past subtables that are not format 0.
            ushort length = reader.ReadUInt16();
            ushort coverage = reader.ReadUInt16();
            RecordKind kind = (RecordKind)coverage;
            // The format is the high byte of coverage; for example, 0x0201 gives format 2.
            // RecordKind receives the whole coverage value.
            int format = (coverage & 0xFF00) >> 8;
            // Formats other than 0 and 2 leave their slot null, and the constructor removes those
            // slots.
            switch (format)
            {
                case 0:
                    groups[index] = ReadFormat0(version, reader, kind);
                    break;
                case 2:
                    groups[index] = ReadFormat2(version, reader, kind, start);
                    break;
            }
            if (format != 0)
            {
                reader.Seek(start + length);
            }
        }
        return new KerningTable(groups);
    }

    private static SegmentGroup ReadFormat0(int version, BigEndianReader reader, RecordKind kind)
    {
        // This is the number of pairs; the next three values (search range, entry selector and
        // range shift) are skipped.
        ushort pairCount = reader.ReadUInt16();
        reader.ReadUInt16();
        reader.ReadUInt16();
        reader.ReadUInt16();
        Triple[] pairs = new Triple[pairCount];
        // Each pair takes 6 bytes: the left glyph, the right glyph and a signed adjustment.
        for (int index = 0; index < pairCount; index++)
        {
            ushort left = reader.ReadUInt16();
            ushort right = reader.ReadUInt16();
            short value = reader.ReadInt16();
            pairs[index] = new Triple(left, right, value);
        }
        return new SegmentGroup(version, kind, pairs);
    }

    private static SegmentGroup ReadFormat2(int version, BigEndianReader reader, RecordKind kind, long start)
    {
        return null;
    }
}
