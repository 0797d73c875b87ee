/*
 * An Os2Table that keeps two extra unsigned 32-bit values as given and serializes them after
 * everything the base writes.
 */
using System.Collections.Generic;
using System.IO;

internal class ExtendedTable : Os2Table
{
    private readonly uint extensionFlags;

    private readonly uint extensionSize;

    /// <summary>
    /// The first 28 parameters go straight to Os2Table; only the last two are kept here.
    /// </summary>
    public ExtendedTable(FourCcChunk tag, ushort version, short averageCharWidth, ushort weightClass, ushort widthClass, ushort embeddingType, short subscriptXSize, short subscriptYSize, short subscriptXOffset, short subscriptYOffset, short superscriptXSize, short superscriptYSize, short superscriptXOffset, short superscriptYOffset, short strikeoutSize, short strikeoutPosition, short familyClass, IReadOnlyList<byte> panose, IReadOnlyList<uint> unicodeRanges, string vendorId, ushort selection, ushort firstCharIndex, ushort lastCharIndex, short typoAscender, short typoDescender, short typoLineGap, ushort winAscent, ushort winDescent, uint extensionFlags, uint extensionSize)
        : base(tag, version, averageCharWidth, weightClass, widthClass, embeddingType, subscriptXSize, subscriptYSize, subscriptXOffset, subscriptYOffset, superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset, strikeoutSize, strikeoutPosition, familyClass, panose, unicodeRanges, vendorId, selection, firstCharIndex, lastCharIndex, typoAscender, typoDescender, typoLineGap, winAscent, winDescent)
    {
        this.extensionFlags = extensionFlags;
        this.extensionSize = extensionSize;
    }

    public uint GetExtensionFlags()
    {
        return extensionFlags;
    }

    public uint GetExtensionSize()
    {
        return extensionSize;
    }

    public override void Write(Stream stream)
    {
        // The base fields are written first, so the two extra values land at the end in a fixed
        // order, flags then size. Each takes four big-endian bytes; for example, flags 0x00000102
        // is written as 00 00 01 02.
        base.Write(stream);
        BinaryHelper.WriteUInt32BigEndian(stream, GetExtensionFlags());
        BinaryHelper.WriteUInt32BigEndian(stream, GetExtensionSize());
    }
}
