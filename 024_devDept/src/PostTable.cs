/*
 * Holds the header fields and glyph names of a font's OpenType "post" table, exposed through plain
 * getters. Read reads the header in the table's fixed order: version, italic angle, underline
 * position, underline thickness, fixed-pitch flag and four memory hints. It then hands the version
 * to ReadGlyphNames, which picks the name layout per format. Format 1 copies cmc.abki. Format 2
 * mixes cmc.abki entries with custom strings stored in the table. Format 2.5 derives indexes from
 * signed offsets. Format 3 and unknown versions give no names.
 */
using System;
using System.Collections.Generic;

internal sealed class PostTable : IDescribable
{
    private readonly FourCcChunk _fontProgram;

    private readonly float _version;

    private readonly float _italicAngle;

    private readonly short _underlinePosition;

    private readonly short _underlineThickness;

    private readonly uint _isFixedPitch;

    private readonly uint _minMemType42;

    private readonly uint _maxMemType42;

    private readonly uint _minMemType1;

    private readonly uint _maxMemType1;

    private readonly IReadOnlyList<string> _glyphNames;

    public PostTable(FourCcChunk fontProgram, float version, float italicAngle, short underlinePosition, short underlineThickness, uint isFixedPitch, uint minMemType42, uint maxMemType42, uint minMemType1, uint maxMemType1, string[] filteredGlyphNames)
    {
        _fontProgram = fontProgram;
        _version = version;
        _italicAngle = italicAngle;
        _underlinePosition = underlinePosition;
        _underlineThickness = underlineThickness;
        _isFixedPitch = isFixedPitch;
        _minMemType42 = minMemType42;
        _maxMemType42 = maxMemType42;
        _minMemType1 = minMemType1;
        _maxMemType1 = maxMemType1;
        // A null name array is rejected here, so GetGlyphNames never returns null.
        _glyphNames = filteredGlyphNames ?? throw new ArgumentNullException("filteredGlyphNames");
    }

    public string GetName()
    {
        return "TableTagPost";
    }

    public FourCcChunk GetChannels()
    {
        return _fontProgram;
    }

    public float GetVersion()
    {
        return _version;
    }

    public float GetItalicAngle()
    {
        return _italicAngle;
    }

    public short GetUnderlinePosition()
    {
        return _underlinePosition;
    }

    public short GetUnderlineThickness()
    {
        return _underlineThickness;
    }

    public uint GetIsFixedPitch()
    {
        return _isFixedPitch;
    }

    public uint GetMinMemType42()
    {
        return _minMemType42;
    }

    public uint GetMaxMemType42()
    {
        return _maxMemType42;
    }

    public uint GetMinMemType1()
    {
        return _minMemType1;
    }

    public uint GetMaxMemType1()
    {
        return _maxMemType1;
    }

    public IReadOnlyList<string> GetGlyphNames()
    {
        return _glyphNames;
    }

    internal static PostTable Read(ByteReader input, FourCcChunk fontProgram, aba tag)
    {
        // Called before any field is read, so that every later read depends on it.
        input.uyq(fontProgram.GetSecondValue());
        float num = input.uyg();
        float num2 = input.uyg();
        short num3 = input.uyh();
        short num4 = input.uyh();
        uint num5 = input.uym();
        uint num6 = input.uym();
        uint num7 = input.uym();
        uint num8 = input.uym();
        uint num9 = input.uym();
        // The version just read chooses the name layout, so the header must be fully consumed
        // before this call.
        string[] filteredGlyphNames = ReadGlyphNames(input, tag, num);
        return new PostTable(fontProgram, num, num2, num3, num4, num5, num6, num7, num8, num9, filteredGlyphNames);
    }

    private static string[] ReadGlyphNames(ByteReader input, aba otTableInformation, float version)
    {
        string[] array;
        // Each comparison against float.Epsilon works as an exact match. A version such as 2.1
        // falls through to the empty result.
        if (Math.Abs(version - 1f) < float.Epsilon)
        {
            // The result has cmc.abkh slots filled in order from cmc.abki.
            array = new string[cmc.abkh];
            for (int i = 0; i < cmc.abki.Count; i++)
            {
                array[i] = cmc.abki[i];
            }
        }
        else if (Math.Abs(version - 2f) < float.Epsilon)
        {
            array = ReadFormat2GlyphNames(input);
        }
        else if (Math.Abs(version - 2.5) < float.Epsilon)
        {
            int i, j;
            // One entry per count from the table information. A null tag gives a count of 0 and an
            // empty array.
            int[] array2 = new int[otTableInformation?.jwr() ?? 0];
            string text;
            for (i = 0; i < array2.Length; i++)
            {
                // Each index is the position plus one plus a signed offset read from the input.
                // Worked example: position 2 with offset 5 gives index 8.
                array2[i] = i + 1 + input.uyr();
            }

            array = new string[array2.Length];
            for (j = 0; j < array.Length; j++)
            {
                // An index outside cmc.abki leaves that name null instead of failing.
                if (array2[j] < 0 || array2[j] >= cmc.abki.Count)
                {
                    continue;
                }

                text = cmc.abki[array2[j]];
                if (text != null)
                {
                    array[j] = text;
                }
            }
        }
        else if (Math.Abs(version - 3f) < float.Epsilon)
        {
            array = Array.Empty<string>();
        }
        else
        {
            array = Array.Empty<string>();
        }

        return array;
    }

    private static string[] ReadFormat2GlyphNames(ByteReader input)
    {
        int i, j;
        // The glyph count comes first, followed by one 16-bit name index per glyph.
        ushort num = input.uyi();
        int[] array = new int[num];
        string[] array2 = new string[num];
        // Tracks the largest index below 32768. It starts at int.MinValue, so a table with no such
        // index reads no custom strings.
        int num2 = int.MinValue;
        for (i = 0; i < num; i++)
        {
            ushort num3 = input.uyi();
            array[i] = num3;
            if (num3 < 32768)
            {
                num2 = Math.Max(num2, num3);
            }
        }

        string[] array3 = null;
        // Custom strings are present only when some index reaches past the cmc.abki range. Their
        // count is the largest index minus cmc.abkh plus one. Worked example: a maximum of
        // cmc.abkh + 2 reads three strings.
        if (num2 >= cmc.abkh)
        {
            int num4 = num2 - cmc.abkh + 1;
            array3 = new string[num4];
            for (j = 0; j < num4; j++)
            {
                // Each custom string is a length byte followed by that many bytes decoded as
                // UTF-8. A failed read leaves the slot null.
                byte length = input.uyj();
                if (input.uyl(length, System.Text.Encoding.UTF8, out string @string))
                {
                    array3[j] = @string;
                }
            }
        }

        for (i = 0; i < num; i++)
        {
            int i2 = array[i];
            // Indexes below cmc.abkh name a standard glyph. Indexes from cmc.abkh up to 32767
            // select custom string i2 - cmc.abkh.
            if (i2 < cmc.abkh)
            {
                array2[i] = cmc.abki[i2];
            }
            else if (i2 >= cmc.abkh && i2 < 32768)
            {
                if (array3 == null)
                {
                    throw new InvalidOperationException("Post3Table customs glyph readed before Post2Table.");
                }
                array2[i] = array3[i2 - cmc.abkh];
            }
            else
            {
                // Indexes of 32768 and above get the literal name "undefined".
                array2[i] = "undefined";
            }
        }

        return array2;
    }
}
