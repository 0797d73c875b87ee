internal sealed partial class FontHeaderTable : INamedNode
{
    private readonly GlyphTableRecord content;
    private readonly float scaleX;
    private readonly float scaleY;
    private readonly uint flags;
    private readonly uint magic;
    private readonly ushort fontFlags;
    private readonly ushort unitsPerEm;
    private readonly System.DateTime created;
    private readonly System.DateTime modified;
    private readonly PdfRectangle bounds;
    private readonly FontHeaderTable.czf macStyle;
    private readonly ushort lowestRecPpem;
    private readonly FontHeaderTable.cze indexToLocFormat;
    private readonly GlyphOffsets.bkq glyphFormat;
    private readonly short fontDirectionHint;
    public FontHeaderTable(GlyphTableRecord content, float scaleX, float scaleY, uint flags, uint magic, ushort fontFlags, ushort unitsPerEm, System.DateTime created, System.DateTime modified, short xMin, short yMin, short xMax, short yMax, ushort macStyle, ushort lowestRecPpem, short indexToLocFormat, GlyphOffsets.bkq glyphFormat, short fontDirectionHint)
    {
        this.content = content;
        this.scaleX = scaleX;
        this.scaleY = scaleY;
        this.flags = flags;
        this.magic = magic;
        this.fontFlags = fontFlags;
        this.unitsPerEm = unitsPerEm;
        this.created = created;
        this.modified = modified;
        bounds = new PdfRectangle(xMin, yMin, xMax, yMax);
        this.macStyle = (FontHeaderTable.czf)macStyle;
        this.lowestRecPpem = lowestRecPpem;
        this.indexToLocFormat = (FontHeaderTable.cze)indexToLocFormat;
        this.glyphFormat = glyphFormat;
        this.fontDirectionHint = fontDirectionHint;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Name()
    {
        return ResourceStrings.GetString(984704421);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public GlyphTableRecord GetContent()
    {
        return content;
    }
    public float ScaleX()
    {
        return scaleX;
    }
    public float ScaleY()
    {
        return scaleY;
    }
    public uint Flags()
    {
        return flags;
    }
    public uint Magic()
    {
        return magic;
    }
    public ushort FontFlags()
    {
        return fontFlags;
    }
    public ushort UnitsPerEm()
    {
        return unitsPerEm;
    }
    public System.DateTime Created()
    {
        return created;
    }
    public System.DateTime Modified()
    {
        return modified;
    }
    public PdfRectangle Bounds()
    {
        return bounds;
    }
    public FontHeaderTable.czf MacStyle()
    {
        return macStyle;
    }
    public ushort LowestRecPpem()
    {
        return lowestRecPpem;
    }
    public FontHeaderTable.cze IndexToLocFormat()
    {
        return indexToLocFormat;
    }
    public GlyphOffsets.bkq GlyphFormat()
    {
        return glyphFormat;
    }
    public short FontDirectionHint()
    {
        return fontDirectionHint;
    }
    public static FontHeaderTable Read(BigEndianReader reader, GlyphTableRecord record)
    {
        reader.Seek(record.sll());
        ushort unitsPerEm;
        uint magic;
        System.DateTime created, modified;
        float scaleX = reader.ReadFixed();
        float scaleY = reader.ReadFixed();
        uint flags = reader.ReadUInt32();
        magic = reader.ReadUInt32();
        // A header whose magic value differs is rejected before any other field is trusted.
        if (magic != 1594834165u)
        {
            throw new System.InvalidOperationException(ResourceStrings.GetString(984709896) + magic.ToString());
        }
        ushort fontFlags = reader.ReadUInt16();
        unitsPerEm = reader.ReadUInt16();
        // unitsPerEm must be between 16 and 16384 inclusive.
        if (unitsPerEm < 16 || unitsPerEm > 16384)
        {
            throw new System.InvalidOperationException(string.Format(ResourceStrings.GetString(984710083), unitsPerEm));
        }
        try
        {
            // A date the reader cannot represent becomes DateTime.MinValue, so one bad timestamp
            // does not reject the whole header.
            created = reader.ReadMacDate();
        }
        catch (DateRangeException)
        {
            created = System.DateTime.MinValue;
        }
        try
        {
            modified = reader.ReadMacDate();
        }
        catch (DateRangeException)
        {
            modified = System.DateTime.MinValue;
        }
        short xMin = reader.ReadInt16();
        short yMin = reader.ReadInt16();
        short xMax = reader.ReadInt16();
        short yMax = reader.ReadInt16();
        ushort macStyle = reader.ReadUInt16();
        ushort lowestRecPpem = reader.ReadUInt16();
        // Fields are read in file order, so this sequence must not be reordered.
        short directionHint = reader.ReadInt16();
        GlyphOffsets.bkq locFormat = (GlyphOffsets.bkq)reader.ReadInt16();
        short dataFormat = reader.ReadInt16();
        // Arguments go in by position. The reader's directionHint lands in the constructor's
        // indexToLocFormat, and dataFormat lands in fontDirectionHint.
        return new FontHeaderTable(record, scaleX, scaleY, flags, magic, fontFlags, unitsPerEm, created, modified, xMin, yMin, xMax, yMax, macStyle, lowestRecPpem, directionHint, locFormat, dataFormat);
    }
}
