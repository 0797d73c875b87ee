/*
 * Extends the base font header record with five more metrics: minimum x and y, maximum x, an
 * advance width and a line gap. The constructor passes every other field straight to the base and
 * stores the five extras here. Write emits the base fields first and then appends the extras, each
 * as a two-byte big-endian value.
 */
using System.Collections.Generic;
using System.IO;

internal class FontHeaderExtended : FontHeaderBase
{
    private readonly short MinX;
    private readonly short MinY;
    private readonly short MaxX;
    private readonly ushort AdvanceWidth;
    private readonly ushort LineGap;

    public FontHeaderExtended(
        GlyphTableRecord tableRecord,
        ushort version,
        short averageWidth,
        ushort weightClass,
        ushort widthClass,
        ushort embeddingFlags,
        short subscriptXSize,
        short subscriptYSize,
        short subscriptXOffset,
        short subscriptYOffset,
        short superscriptXSize,
        short superscriptYSize,
        short superscriptXOffset,
        short superscriptYOffset,
        short strikeoutSize,
        short strikeoutPosition,
        short familyClass,
        IReadOnlyList<byte> panose,
        IReadOnlyList<uint> unicodeRanges,
        string vendorId,
        ushort selectionFlags,
        ushort firstCharIndex,
        ushort lastCharIndex,
        short minX,
        short minY,
        short maxX,
        ushort advanceWidth,
        ushort lineGap)
        : base(
            tableRecord,
            version,
            averageWidth,
            weightClass,
            widthClass,
            embeddingFlags,
            subscriptXSize,
            subscriptYSize,
            subscriptXOffset,
            subscriptYOffset,
            superscriptXSize,
            superscriptYSize,
            superscriptXOffset,
            superscriptYOffset,
            strikeoutSize,
            strikeoutPosition,
            familyClass,
            panose,
            unicodeRanges,
            vendorId,
            selectionFlags,
            firstCharIndex,
            lastCharIndex)
    {
        // The extras are stored as given, with no range or consistency check between minX and
        // maxX.
        MinX = minX;
        MinY = minY;
        MaxX = maxX;
        AdvanceWidth = advanceWidth;
        LineGap = lineGap;
    }

    public short GetMinX() => MinX;

    public short GetMinY() => MinY;

    public short GetMaxX() => MaxX;

    public ushort GetAdvanceWidth() => AdvanceWidth;

    public ushort GetLineGap() => LineGap;

    /// <summary>
    /// Writes the base table followed by the extended fields in big-endian order.
    /// </summary>
    /// <param name="stream">The destination stream.</param>
    public override void Write(Stream stream)
    {
        // Order matters here. The extras are written at the stream position left by base.Write, so
        // swapping these steps would place them ahead of the base fields.
        base.Write(stream);
        // Each extra takes two bytes with the most significant byte first, so the extension adds
        // ten bytes. For example, a MinX of -2 is written as 0xFF 0xFE.
        StreamWriteExtensions.WriteInt16BigEndian(stream, GetMinX());
        StreamWriteExtensions.WriteInt16BigEndian(stream, GetMinY());
        StreamWriteExtensions.WriteInt16BigEndian(stream, GetMaxX());
        // AdvanceWidth and LineGap are unsigned, so values from 32768 to 65535 are written as they
        // are and not as negatives.
        StreamWriteExtensions.WriteUInt16BigEndian(stream, GetAdvanceWidth());
        StreamWriteExtensions.WriteUInt16BigEndian(stream, GetLineGap());
    }
}
