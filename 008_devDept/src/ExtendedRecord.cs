/// <summary>
/// Extends the base font header record with two 32-bit code page range values and appends them to
/// the header's serialized bytes. The constructor passes every other field on to the base type, and
/// Write lets the base write its fields before adding these two values.
/// </summary>
internal class ExtendedRecord : FontHeaderExtended {
    private readonly uint codePageRange1;
    private readonly uint codePageRange2;
    public ExtendedRecord(GlyphTableRecord tableRecord, ushort version, short averageCharWidth, ushort weightClass, ushort widthClass, ushort embeddingType, short subscriptXSize, short subscriptYSize, short subscriptXOffset, short subscriptYOffset, short superscriptXSize, short superscriptYSize, short superscriptXOffset, short superscriptYOffset, short strikeoutSize, short strikeoutPosition, short familyClass, System.Collections.Generic.IReadOnlyList<byte> panose, System.Collections.Generic.IReadOnlyList<uint> unicodeRanges, string vendorId, ushort selection, ushort firstCharIndex, ushort lastCharIndex, short typoAscender, short typoDescender, short typoLineGap, ushort winAscent, ushort winDescent, uint codePageRange1, uint codePageRange2) : base(tableRecord, version, averageCharWidth, weightClass, widthClass, embeddingType, subscriptXSize, subscriptYSize, subscriptXOffset, subscriptYOffset, superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset, strikeoutSize, strikeoutPosition, familyClass, panose, unicodeRanges, vendorId, selection, firstCharIndex, lastCharIndex, typoAscender, typoDescender, typoLineGap, winAscent, winDescent) {
        this.codePageRange1 = codePageRange1;
        this.codePageRange2 = codePageRange2;
    }
    public uint GetExtraValue1() {
        return codePageRange1;
    }
    public uint GetExtraValue2() {
        return codePageRange2;
    }
    /// <summary>
    /// Output grows by 8 bytes over the base record. The two values follow the base fields in that
    /// fixed order, each as 4 big-endian bytes, so codePageRange1 = 1 becomes 00 00 00 01. Writing
    /// them before base.Write would misplace every field for a reader expecting this layout.
    /// </summary>
    public override void Write(System.IO.Stream stream) {
        base.Write(stream);
        StreamWriteExtensions.WriteUInt32BigEndian(stream, GetExtraValue1());
        StreamWriteExtensions.WriteUInt32BigEndian(stream, GetExtraValue2());
    }
}
