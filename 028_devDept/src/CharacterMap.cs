/*
 * Turns a high-byte subheader table, laid out like a TrueType cmap format 2 subtable, into a
 * character-to-glyph dictionary. Read parses the 256 subheader keys, the subheaders they select
 * and the glyph runs after them in one pass. It then wraps the finished map with the font and code
 * it was given, and GetShift answers lookups from that map afterwards.
 */
using System;
using System.Collections.Generic;

internal sealed class CharacterMap : IShapeInfo
{
    private readonly IReadOnlyDictionary<int, int> glyphs;

    private readonly TrueTypeFont font;

    private readonly ushort code;

    private CharacterMap(TrueTypeFont font, ushort code, IReadOnlyDictionary<int, int> glyphs)
    {
        this.glyphs = glyphs ?? throw new ArgumentNullException(StringResolver.GetString(-436568126));
        this.font = font;
        this.code = code;
    }

    public TrueTypeFont GetFont()
    {
        return font;
    }

    public ushort GetCode()
    {
        return code;
    }

    /// <summary>
    /// Returns 0 for characters absent from the map, so a missing character and one mapped to glyph
    /// 0 look the same.
    /// </summary>
    public int GetShift(int character)
    {
        int glyph;

        if (!glyphs.TryGetValue(character, out glyph))
            return 0;

        return glyph;
    }

    public static CharacterMap Read(ByteReader reader, int glyphCount, TrueTypeFont font, ushort code)
    {
        // Two leading 16-bit values are read and discarded.
        reader.ReadUInt16();
        reader.ReadUInt16();

        int[] subHeaderKeys = new int[256];
        int maxIndex = 0;

        for (int i = 0; i < 256; i++)
        {
            ushort key = reader.ReadUInt16();
            // Keys are byte offsets into the array of 8-byte subheaders, so key 24 means subheader
            // 3. The largest key fixes how many subheaders follow.
            maxIndex = Math.Max(maxIndex, key / 8);
            subHeaderKeys[i] = key;
        }

        int headerCount = maxIndex + 1;
        SegmentHeader[] headers = new SegmentHeader[headerCount];

        for (int i = 0; i < headerCount; i++)
        {
            ushort startCode = reader.ReadUInt16();
            ushort entryCount = reader.ReadUInt16();
            short idDelta = reader.ReadInt16();
            // The stored offset counts from this field's own position. Subtracting the remaining
            // subheaders (8 bytes each) and the 2-byte field rebases it onto the start of the
            // glyph array. With 3 subheaders, i = 0 and a stored 18, the result is 18 - 16 - 2 =
            // 0.
            int idRangeOffset = reader.ReadUInt16() - (headerCount - i - 1) * 8 - 2;

            headers[i] = new SegmentHeader(startCode, entryCount, idDelta, idRangeOffset);
        }

        long start = reader.GetPosition();
        Dictionary<int, int> map = new Dictionary<int, int>();

        for (int i = 0; i < headerCount; i++)
        {
            SegmentHeader header = headers[i];

            // Each high byte keyed to this subheader becomes the high byte of the code; subheader
            // 0 holds the one-byte codes.
            for (int high = 0; high < 256; high++)
            {
                if (i == 0 ? high != 0 : subHeaderKeys[high] / 8 != i)
                    continue;

                // Seeking again for every high byte lets several high bytes that share a subheader
                // read the same glyph run.
                reader.Seek(start + header.IdRangeOffset());

                for (int j = 0; j < header.EndCode(); j++)
                {
                    // For example, high 0x81, StartCode 0x40 and j = 2 give character 0x8142.
                    int character = (high << 8) + (header.StartCode() + j);
                    int glyph = reader.ReadUInt16();

                    if (glyph > 0)
                        glyph = (glyph + header.IdDelta()) % 65536;

                    // Glyph ids outside the font are dropped. A later subheader that writes the
                    // same character overwrites the earlier entry.
                    if (glyph < glyphCount)
                        map[character] = glyph;
                }
            }
        }

        return new CharacterMap(font, code, map);
    }

    public struct SegmentHeader
    {
        private readonly int startCode;

        private readonly int endCode;

        private readonly short idDelta;

        private readonly int idRangeOffset;

        public SegmentHeader(int startCode, int endCode, short idDelta, int idRangeOffset)
        {
            this.startCode = startCode;
            this.endCode = endCode;
            this.idDelta = idDelta;
            this.idRangeOffset = idRangeOffset;
        }

        public int StartCode()
        {
            return startCode;
        }

        public int EndCode()
        {
            return endCode;
        }

        public short IdDelta()
        {
            return idDelta;
        }

        public int IdRangeOffset()
        {
            return idRangeOffset;
        }
    }
}
