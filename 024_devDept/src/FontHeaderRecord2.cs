/*
 * Parses a fixed sequence of header fields from a byte reader and keeps them in an immutable
 * record with one getter per field. Read seeks to the position given by the table chunk and reads
 * the fields in stored order. It rejects a wrong magic number or an out-of-range units-per-em
 * value and uses DateTime.MinValue for dates the reader cannot decode. It then hands the raw
 * values to the constructor.
 */
using System;

/// <summary>
/// Font header table.
/// </summary>
internal sealed partial class FontHeaderRecord2 : IDescribable
{
    /// <summary>
    /// The directory chunk the header was read from: Read seeks to its second value, and
    /// GetChannels returns it unchanged.
    /// </summary>
    private readonly FourCcChunk chunk;
    private readonly float fontRevisionMajor;
    private readonly float fontRevisionMinor;
    private readonly uint checksumAdjustment;
    private readonly uint magicNumber;
    private readonly ushort flags;
    private readonly ushort unitsPerEm;
    private readonly DateTime created;
    private readonly DateTime modified;
    private readonly RotatedRectangle boundingBox;
    private readonly ReaderFlag macStyle;
    private readonly ushort lowestRecPpem;
    private readonly DirectionHint fontDirectionHint;
    private readonly OffsetTable.IndexFormat indexToLocFormat;
    private readonly short glyphDataFormat;

    public FontHeaderRecord2(FourCcChunk chunk, float fontRevisionMajor, float fontRevisionMinor, uint checksumAdjustment,
        uint magicNumber, ushort flags, ushort unitsPerEm, DateTime created, DateTime modified,
        short xMin, short yMin, short xMax, short yMax, ushort macStyle, ushort lowestRecPpem,
        short fontDirectionHint, OffsetTable.IndexFormat indexToLocFormat, short glyphDataFormat)
    {
        this.chunk = chunk;
        this.fontRevisionMajor = fontRevisionMajor;
        this.fontRevisionMinor = fontRevisionMinor;
        this.checksumAdjustment = checksumAdjustment;
        this.magicNumber = magicNumber;
        this.flags = flags;
        this.unitsPerEm = unitsPerEm;
        this.created = created;
        this.modified = modified;
        // The four bounds are folded into one RotatedRectangle in the order xMin, yMin, xMax,
        // yMax; the separate shorts are not kept.
        boundingBox = new RotatedRectangle(xMin, yMin, xMax, yMax);
        // Enum casts accept any numeric value, so bits or values not named in ReaderFlag or
        // DirectionHint are stored as they are, without error.
        this.macStyle = (ReaderFlag)macStyle;
        this.lowestRecPpem = lowestRecPpem;
        this.fontDirectionHint = (DirectionHint)fontDirectionHint;
        this.indexToLocFormat = indexToLocFormat;
        this.glyphDataFormat = glyphDataFormat;
    }

    public string GetName()
    {
        return StringTable.Get(873878012);
    }

    public FourCcChunk GetChannels()
    {
        return chunk;
    }

    public float GetFontRevisionMajor()
    {
        return fontRevisionMajor;
    }

    public float GetFontRevisionMinor()
    {
        return fontRevisionMinor;
    }

    public uint GetChecksumAdjustment()
    {
        return checksumAdjustment;
    }

    public uint GetMagicNumber()
    {
        return magicNumber;
    }

    public ushort GetFlags()
    {
        return flags;
    }

    public ushort GetUnitsPerEm()
    {
        return unitsPerEm;
    }

    public DateTime GetCreated()
    {
        return created;
    }

    public DateTime GetModified()
    {
        return modified;
    }

    public RotatedRectangle GetBoundingBox()
    {
        return boundingBox;
    }

    public ReaderFlag GetMacStyle()
    {
        return macStyle;
    }

    public ushort GetLowestRecPpem()
    {
        return lowestRecPpem;
    }

    public DirectionHint GetFontDirectionHint()
    {
        return fontDirectionHint;
    }

    public OffsetTable.IndexFormat GetIndexToLocFormat()
    {
        return indexToLocFormat;
    }

    public short GetGlyphDataFormat()
    {
        return glyphDataFormat;
    }

    public static FontHeaderRecord2 Read(ByteReader reader, FourCcChunk chunk)
    {
        // Every later read depends on this position: the fields follow one another with no further
        // seeks, so the read order below must match the stored layout exactly.
        reader.Seek(chunk.GetSecondValue());

        float fontRevisionMajor = reader.ReadFixed();
        float fontRevisionMinor = reader.ReadFixed();
        uint checksumAdjustment = reader.ReadUInt32();

        uint magicNumber = reader.ReadUInt32();
        // Any other value, 0 included, stops parsing with an InvalidOperationException whose
        // message ends with the value that was read.
        if (magicNumber != 0x5F0F3CF5u)
            throw new InvalidOperationException(StringTable.Get(873876249) + magicNumber.ToString());

        ushort flags = reader.ReadUInt16();

        ushort unitsPerEm = reader.ReadUInt16();
        // Accepts 16 through 16384 inclusive: 2048 passes, while 8 or 20000 throws
        // InvalidOperationException.
        if (unitsPerEm < 16 || unitsPerEm > 16384)
            throw new InvalidOperationException(string.Format(StringTable.Get(873876294), unitsPerEm));

        DateTime created;
        // Only DataFormatException is absorbed, turning an undecodable creation date into
        // DateTime.MinValue; any other exception from the reader still propagates.
        try
        {
            created = reader.ReadDateTime();
        }
        catch (DataFormatException)
        {
            created = DateTime.MinValue;
        }

        DateTime modified;
        try
        {
            modified = reader.ReadDateTime();
        }
        catch (DataFormatException)
        {
            modified = DateTime.MinValue;
        }

        short xMin = reader.ReadInt16();
        short yMin = reader.ReadInt16();
        short xMax = reader.ReadInt16();
        short yMax = reader.ReadInt16();
        ushort macStyle = reader.ReadUInt16();
        ushort lowestRecPpem = reader.ReadUInt16();
        short fontDirectionHint = reader.ReadInt16();
        // The raw Int16 is cast straight to the enum with no range check and is stored unchanged.
        OffsetTable.IndexFormat indexToLocFormat = (OffsetTable.IndexFormat)reader.ReadInt16();
        short glyphDataFormat = reader.ReadInt16();

        return new FontHeaderRecord2(chunk, fontRevisionMajor, fontRevisionMinor, checksumAdjustment, magicNumber,
            flags, unitsPerEm, created, modified, xMin, yMin, xMax, yMax, macStyle, lowestRecPpem,
            fontDirectionHint, indexToLocFormat, glyphDataFormat);
    }
}
