/// <summary>
/// Adds the typographic ascender, descender and line gap and the Windows ascent and descent to the
/// base font header record, all fixed at construction. Write serializes the base fields first and
/// then these five values in a fixed big-endian order, so a reader must take them in that same
/// order.
/// </summary>
internal class Os2Table : FontHeaderRecord
{
    private readonly short typoAscender;
    private readonly short typoDescender;
    private readonly short typoLineGap;
    private readonly ushort winAscent;
    private readonly ushort winDescent;

    public Os2Table(
        FourCcChunk tag,
        ushort version,
        short xAvgCharWidth,
        ushort weightClass,
        ushort widthClass,
        ushort fsType,
        short ySubscriptXSize,
        short ySubscriptYSize,
        short ySubscriptXOffset,
        short ySubscriptYOffset,
        short ySuperscriptXSize,
        short ySuperscriptYSize,
        short ySuperscriptXOffset,
        short ySuperscriptYOffset,
        short yStrikeoutSize,
        short yStrikeoutPosition,
        short familyClass,
        System.Collections.Generic.IReadOnlyList<byte> panose,
        System.Collections.Generic.IReadOnlyList<uint> unicodeRange,
        string achVendId,
        ushort fsSelection,
        ushort firstCharIndex,
        ushort lastCharIndex,
        short typoAscender,
        short typoDescender,
        short typoLineGap,
        ushort winAscent,
        ushort winDescent)
        : base(
            tag,
            version,
            xAvgCharWidth,
            weightClass,
            widthClass,
            fsType,
            ySubscriptXSize,
            ySubscriptYSize,
            ySubscriptXOffset,
            ySubscriptYOffset,
            ySuperscriptXSize,
            ySuperscriptYSize,
            ySuperscriptXOffset,
            ySuperscriptYOffset,
            yStrikeoutSize,
            yStrikeoutPosition,
            familyClass,
            panose,
            unicodeRange,
            achVendId,
            fsSelection,
            firstCharIndex,
            lastCharIndex)
    {
        // Every other argument goes to the base constructor unchanged; only these five metrics are
        // kept here. The typographic values are signed, so a descender below the baseline is
        // stored as a negative number, while the Windows values are unsigned.
        this.typoAscender = typoAscender;
        this.typoDescender = typoDescender;
        this.typoLineGap = typoLineGap;
        this.winAscent = winAscent;
        this.winDescent = winDescent;
    }

    public short TypoAscender()
    {
        return typoAscender;
    }

    public short TypoDescender()
    {
        return typoDescender;
    }

    public short TypoLineGap()
    {
        return typoLineGap;
    }

    public ushort WinAscent()
    {
        return winAscent;
    }

    public ushort WinDescent()
    {
        return winDescent;
    }

    /// <inheritdoc/>
    public override void Write(System.IO.Stream stream)
    {
        base.Write(stream);
        // The three typographic values go through the Int32 writer and the two Windows values
        // through the UInt16 writer, in the order ascender, descender, line gap, ascent, descent.
        BinaryHelper.WriteInt32BigEndian(stream, this.TypoAscender());
        BinaryHelper.WriteInt32BigEndian(stream, this.TypoDescender());
        BinaryHelper.WriteInt32BigEndian(stream, this.TypoLineGap());
        BinaryHelper.WriteUInt16BigEndian(stream, this.WinAscent());
        BinaryHelper.WriteUInt16BigEndian(stream, this.WinDescent());
    }
}
