/*
 * Builds a reduced glyph data block from font bytes for a list of glyph mappings. ReadBlocks first
 * walks the offset list from the lookup's layout data and parses each glyph that has data,
 * recording its start, kind and byte length and, for composites, where each component's glyph
 * index is stored. CompileGlyphs then assigns new indexes in mapping order and appends any
 * referenced component glyph not yet included, so that glyph is emitted too. Each glyph's bytes
 * are copied with component indexes rewritten to their new positions and padded to four bytes. The
 * result pairs the new bytes with one offset per emitted glyph plus a closing offset, and with the
 * matching entries of the adcc() table's jmg() list.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal static class GlyphCompiler
{
    /// <summary>
    /// Classifies a glyph record: None when the next offset-list entry is not greater than its own,
    /// so no bytes are copied; Simple for a non-negative contour count; Composite for a negative
    /// one.
    /// </summary>
    private enum BlockKind
    {
        None,
        Simple,
        Composite,
    }

    public static GlyphProgram CompileGlyphs(GlyphLookup lookup, byte[] data, FontSubsetter.GlyphMapping[] mappings)
    {
        if (lookup == null)
            throw new ArgumentNullException(nameof(lookup));

        if (data == null)
            throw new ArgumentNullException(nameof(data));

        if (mappings == null)
            throw new ArgumentNullException(nameof(mappings));

        var reader = new BigEndianReader(data);

        // The adcc() table must exist before any glyph is read, because its jmg() list supplies
        // one entry per emitted glyph further down.
        var headTable = lookup.GetLayoutData().adcc();
        if (headTable == null)
            throw new DateRangeException($"CMapTable not found in '{lookup}'.");

        // This array is indexed by original glyph id, so a mapping id at or beyond its length
        // throws IndexOutOfRangeException in the loop below.
        var glyfInfoList = ReadBlocks(lookup, reader);
        var count = mappings.Length;

        // These two lists stay parallel: position l is the new glyph index and tagsList[l] is the
        // original id it came from. Mapping order therefore decides the new indexes, and a glyph
        // id that appears twice in mappings is emitted twice.
        var tableOffsetsList = new List<CodeBlock>(count);
        var tagsList = new List<int>(count);

        foreach (var mapping in mappings)
        {
            var glyfInfo = glyfInfoList[(int)mapping.GetGlyphId()];
            tableOffsetsList.Add(glyfInfo);
            tagsList.Add((int)mapping.GetGlyphId());
        }

        var locationEntriesList = new List<uint>();
        var glyfInfoTablesList = new List<KeyOffset>();
        var subRecords = new List<(uint Offset, ushort GlyphRef)>();

        using (var memory = new MemoryStream())
        {
            // Count is re-read on each pass, so glyphs appended for components are processed in
            // turn, including components of components.
            for (var l = 0; l < tableOffsetsList.Count; l++)
            {
                subRecords.Clear();

                var glyfInfo = tableOffsetsList[l];
                if (glyfInfo.Kind() == BlockKind.Composite)
                {
                    foreach (var component in glyfInfo.References())
                    {
                        // A linear search returns the first new index whose original id matches,
                        // and null means the component glyph is not yet part of the output.
                        var index = TryGetGlyphIndex(component, tagsList);
                        if (index == null)
                        {
                            if (component.TargetOffset() >= (uint)glyfInfoList.Length)
                                throw new InvalidOperationException($"Composite glyph {tagsList[l]} references glyph {component.TargetOffset()}, which is not in the font.");

                            var newGlyfInfo = glyfInfoList[(int)component.TargetOffset()];
                            // The appended glyph takes the next new index; for example, with three
                            // glyphs already in the list, a missing component becomes index 3.
                            index = tableOffsetsList.Count;
                            tableOffsetsList.Add(newGlyfInfo);
                            tagsList.Add((int)component.TargetOffset());
                        }

                        // This is the position of the component's glyph-index field relative to
                        // the glyph start; for example, a glyph at 1000 whose field was read at
                        // 1012 gives 12.
                        var offset = component.Offset() - glyfInfo.StartOffset();
                        subRecords.Add(((uint) offset, (ushort) index.Value));
                    }
                }

                // The offset is recorded before writing and also for None glyphs, so an empty
                // glyph gets two equal consecutive offsets.
                locationEntriesList.Add((uint)memory.Position);

                // The entry is looked up by original id, so it stays with the glyph at its new
                // position.
                var glyfInfoTable = headTable.jmg()[tagsList[l]];
                glyfInfoTablesList.Add(glyfInfoTable);
                if (glyfInfo.Kind() != BlockKind.None)
                {
                    reader.Seek(glyfInfo.StartOffset());

                    var bytes = reader.ReadBytes(glyfInfo.Length());
                    foreach (var (offset, index) in subRecords)
                    {
                        // The component index is rewritten big-endian: index 300 (0x012C) becomes
                        // 0x01 followed by 0x2C.
                        bytes[offset] = (byte) (index >> 8);
                        bytes[offset + 1] = (byte) index;
                    }

                    memory.Write(bytes, 0, bytes.Length);

                    // Padding bytes for 4 byte align
                    var lengthMod4 = bytes.Length % 4;
                    // For example, 13 bytes gives 13 % 4 = 1 and three zero bytes, while 12 bytes
                    // needs none.
                    var paddingBytes = lengthMod4 == 0 ? 0 : 4 - lengthMod4;
                    for (var k = 0; k < paddingBytes; k++)
                    {
                        memory.WriteByte(0);
                    }
                }
            }

            var newData = memory.ToArray();
            // The closing offset equals the total length, which makes this list one longer than
            // the glyph list, so glyph i spans entries i to i+1.
            locationEntriesList.Add((uint)newData.Length);

            var locationEntries = locationEntriesList.ToArray();
            var tables = new GlyphProgram(newData, locationEntries, glyfInfoTablesList.ToArray());

            return tables;
        }
    }

    private static CodeBlock[] ReadBlocks(GlyphLookup lookup, BigEndianReader reader)
    {
        var glyphOffsets = lookup.GetLayoutData().adcd();
        // The offset list holds one more entry than there are glyphs, hence Count - 1 blocks.
        var count = glyphOffsets.yjq().Count - 1;
        var record = lookup.GetLayoutData().adca().__nd9ae2864d8ea8911d131d886();
        reader.Seek(record.sll());

        var blocks = new CodeBlock[count];
        for (var i = 0; i < count; i++)
        {
            // This is the absolute start of glyph i inside data: the record's sll() offset plus
            // the list entry.
            var start = (int)(record.sll() + glyphOffsets.yjq()[i]);
            // A following entry that is not greater than this one marks a glyph without data.
            if (glyphOffsets.yjq()[i + 1] <= glyphOffsets.yjq()[i])
            {
                blocks[i] = new CodeBlock(start);
            }
            else
            {
                reader.Seek(start);
                // A start at or past the record's end throws, with count and i formatted into the
                // resource message.
                if (start >= record.sll() + record.GetLength())
                    throw new InvalidOperationException(string.Format(ResourceStrings.GetString(984704898), count, i));

                var numberOfContours = reader.ReadInt16();
                var kind = numberOfContours >= 0 ? BlockKind.Simple : BlockKind.Composite;
                // These reads skip the four 16-bit bounding-box values of the glyph header,
                // leaving the reader at the contour data.
                reader.ReadInt16();
                reader.ReadInt16();
                reader.ReadInt16();
                reader.ReadInt16();

                if (kind == BlockKind.Simple)
                {
                    // ReadGlyph is run to move the reader to the glyph's end, so the length is the
                    // parsed size without padding.
                    ReadGlyph(reader, numberOfContours);
                    blocks[i] = new CodeBlock(start, kind, (int)(reader.Position() - start), null);
                }
                else
                {
                    var references = ReadComponents(reader);
                    var next = glyphOffsets.yjq()[i + 1];
                    // The composite length is taken from the next loca entry, not from
                    // the parsed components, so any instructions after the components stay inside
                    // the copied bytes.
                    reader.Seek(record.sll() + next);
                    blocks[i] = new CodeBlock(start, kind, (int)(reader.Position() - start), references);
                }
            }
        }

        return blocks;
    }

    static Int32? TryGetGlyphIndex(CodeReference componen, IReadOnlyList<Int32> glyphIndices)
    {
        for (var i = 0; i < glyphIndices.Count; i++)
        {
            if (glyphIndices[i] == componen.TargetOffset())
                return i;
        }

        return null;
    }

    private static void ReadGlyph(BigEndianReader reader, Int32 numberOfContours)
    {
        // With zero contours nothing follows the header, so the glyph's length stays at its 10
        // header bytes.
        if (numberOfContours == 0)
            return;

        var endPointIndices = new UInt16[numberOfContours];
        for (var i = 0; i < numberOfContours; i++)
        {
            endPointIndices[i] = reader.ReadUInt16();
        }

        var instructionLength = reader.ReadUInt16();
        var instructionReader = new byte[instructionLength];
        for (var i = 0; i < instructionLength; i++)
        {
            instructionReader[i] = reader.ReadByte();
        }

        // The point count is the last contour's end-point index plus one; for example, end points
        // 3 and 9 mean 10 points.
        var numberOfPoints = endPointIndices[numberOfContours - 1] + 1;
        var flagsReader = new GlyphFlags[numberOfPoints];
        for (var i = 0; i < numberOfPoints; i++)
        {
            var flag = (GlyphFlags)reader.ReadByte();
            flagsReader[i] = flag;
            if (HasRepeatFlag(flag, GlyphFlags.Repeat))
            {
                // This flag indicates that the next byte in the flags array is the number of additional times this flag should be repeated.
                // So, for example, if a flag value is 0x9 (onCurve and repeat flags set), the next byte indicates how many times this flag should be
                // repeated.So 0x9 would indicate that theflag should appearn + 1 times in the logical flags array.
                // This can be a significant form of compression for repeated flags.
                var repeatCount = reader.ReadByte();
                // The clamp stops repetition at the last point, while the repeat-count byte itself
                // is always consumed.
                for (var j = 0; j < repeatCount && i + 1 < numberOfPoints; j++)
                {
                    i++;
                    flagsReader[i] = flag;
                }
            }
        }

        // All X values are stored before all Y values, so both passes must run in this order to
        // bring the reader to the glyph's end.
        var xCoordinates = ReadCoordinates(flagsReader, reader, GlyphFlags.XShortVector, GlyphFlags.XIsSameOrPositive);
        var yCoordinates = ReadCoordinates(flagsReader, reader, GlyphFlags.YShortVector, GlyphFlags.YIsSameOrPositive);
    }

    private static Int16[] ReadCoordinates(GlyphFlags[] flagsReader, BigEndianReader reader, GlyphFlags byteHeader, GlyphFlags bitHeader)
    {
        var coordinates = new Int16[flagsReader.Length];
        var location = 0;

        for (var i = 0; i < flagsReader.Length; i++)
        {
            var flag = flagsReader[i];
            // With the short flag, one unsigned byte is read and its sign comes from the second
            // flag. Without it, a set second flag means the value repeats and nothing is read;
            // otherwise a signed 16-bit delta follows. For example, byte 5 (positive), then a
            // repeat, then word -3 gives 5, 5, 2.
            if (HasFlagBit(flag, byteHeader))
            {
                var result = reader.ReadByte();
                if (HasFlagBit(flag, bitHeader))
                    location += result;
                else
                    location -= result;
            }
            else
            {
                if (!HasFlagBit(flag, bitHeader))
                {
                    var result = reader.ReadInt16();
                    location += result;
                }
            }
            // Each coordinate is the running sum of deltas, truncated to 16 bits.
            coordinates[i] = (Int16)location;
        }
        return coordinates;
    }

    private static IReadOnlyList<CodeReference> ReadComponents(BigEndianReader reader)
    {
        var references = new List<CodeReference>();
        ComponentFlags flags;
        do
        {
            // Each component record holds flags, a glyph index, two arguments and optional
            // transform values, and the loop continues while MoreComponents is set.
            flags = (ComponentFlags)reader.ReadUInt16();
            // This is the position of the glyph-index field, which CompileGlyphs later uses to
            // patch the copied bytes.
            var position = reader.Position();
            var glyphIndex = reader.ReadUInt16();
            references.Add(new CodeReference(glyphIndex, (uint)position));

            if (HasComponentFlag(flags, ComponentFlags.ArgsAreWords))
            {
                reader.ReadInt16();
                reader.ReadInt16();
            }
            else
            {
                reader.ReadByte();
                reader.ReadByte();
            }

            // Only the first matching transform flag is used, consuming one, two or four 16-bit
            // values.
            if (HasComponentFlag(flags, ComponentFlags.WeHaveAScale))
            {
                reader.ReadInt16();
            }
            else if (HasComponentFlag(flags, ComponentFlags.WeHaveAnXAndYScale))
            {
                reader.ReadInt16();
                reader.ReadInt16();
            }
            else if (HasComponentFlag(flags, ComponentFlags.WeHaveATwoByTwo))
            {
                reader.ReadInt16();
                reader.ReadInt16();
                reader.ReadInt16();
                reader.ReadInt16();
            }
        }
        while (HasComponentFlag(flags, ComponentFlags.MoreComponents));

        return references;
    }

    /// <summary>
    /// All three helpers return true when any bit of the given flag is set in flags.
    /// </summary>
    internal static bool HasRepeatFlag(GlyphFlags flags, GlyphFlags flag)
    {
        return (flags & flag) != 0;
    }

    internal static bool HasFlagBit(GlyphFlags flags, GlyphFlags flag)
    {
        return (flags & flag) != 0;
    }

    internal static bool HasComponentFlag(ComponentFlags flags, ComponentFlags flag)
    {
        return (flags & flag) != 0;
    }

    /// <summary>
    /// Holds a component's glyph index as read (TargetOffset) and the absolute data position of
    /// that index field (Offset).
    /// </summary>
    private struct CodeReference
    {
        private readonly uint targetOffset;
        private readonly uint offset;

        public CodeReference(uint targetOffset, uint offset)
        {
            this.targetOffset = targetOffset;
            this.offset = offset;
        }

        public uint TargetOffset()
        {
            return targetOffset;
        }

        public uint Offset()
        {
            return offset;
        }
    }

    /// <summary>
    /// Describes one original glyph: its absolute start in data, its kind, the byte length to copy,
    /// and its component references.
    /// </summary>
    private sealed class CodeBlock
    {
        private readonly int startOffset;
        private readonly BlockKind kind;
        private readonly int length;
        private readonly IReadOnlyList<CodeReference> references;

        public CodeBlock(int startOffset, BlockKind kind, int length, IReadOnlyList<CodeReference> references = null)
        {
            this.startOffset = startOffset;
            this.kind = kind;
            this.length = length;
            // A null reference list becomes an empty one, so callers can enumerate it without a
            // check.
            this.references = references ?? EmptyCollections<CodeReference>.GetEmpty();
        }

        /// <summary>
        /// Used for glyphs without data: kind None, length 0 and no references.
        /// </summary>
        public CodeBlock(int startOffset)
        {
            this.startOffset = startOffset;
            kind = BlockKind.None;
            length = 0;
            references = EmptyCollections<CodeReference>.GetEmpty();
        }

        public int StartOffset()
        {
            return startOffset;
        }

        public BlockKind Kind()
        {
            return kind;
        }

        public int Length()
        {
            return length;
        }

        public IReadOnlyList<CodeReference> References()
        {
            return references;
        }
    }
}
