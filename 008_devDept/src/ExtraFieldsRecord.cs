/*
 * Holds a binary record that carries two unsigned 16-bit values on top of everything the base
 * record stores. The constructor passes every other field to BinaryRecordBase unchanged and keeps
 * the last two itself. Serialize writes the base record's bytes first and then these two values,
 * so the extra data always sits at the end of the stream.
 */
using System.IO;

internal sealed class ExtraFieldsRecord : BinaryRecordBase
{
    /// <summary>
    /// Set only by the constructor, returned by GetFirstExtra, and written first of the two
    /// trailing values.
    /// </summary>
    private readonly ushort unitsOfMeasurement;
    private readonly ushort unitVariant;

    /// <summary>
    /// Every parameter up to baseExtra goes to the base constructor in the same order; only the
    /// final two are stored here.
    /// </summary>
    public ExtraFieldsRecord(
      GlyphTableRecord itemKind,
      ushort fileType,
      short fileSubType,
      ushort iconWidth,
      ushort iconHeight,
      ushort lineBrightness,
      short screenEntryX,
      short screenEntryY,
      short screenWidth,
      short screenHeight,
      short userEntryX,
      short userEntryY,
      short userWidth,
      short userHeight,
      short userOriginX,
      short userOriginY,
      short userRotation,
      System.Collections.Generic.IReadOnlyList<byte> resColors,
      System.Collections.Generic.IReadOnlyList<uint> sgiPalette,
      string iconBitmap,
      ushort parXScaleNumerator,
      ushort parXScaleDenominator,
      ushort parYScaleNumerator,
      short parXOffset,
      short parYOffset,
      short parAngOffset,
      ushort lineExtensionLength,
      ushort lineFontIndex,
      uint creationDate,
      uint modificationDate,
      short dashOffset,
      short dashLength,
      ushort startWidth,
      ushort endWidth,
      ushort baseExtra,
      ushort unitsOfMeasurement,
      ushort unitVariant) : base(itemKind, fileType, fileSubType, iconWidth, iconHeight, lineBrightness,
              screenEntryX, screenEntryY, screenWidth, screenHeight,
              userEntryX, userEntryY, userWidth, userHeight, userOriginX, userOriginY, userRotation,
              resColors, sgiPalette, iconBitmap,
              parXScaleNumerator, parXScaleDenominator, parYScaleNumerator, parXOffset, parYOffset, parAngOffset,
              lineExtensionLength, lineFontIndex, creationDate, modificationDate, dashOffset, dashLength,
              startWidth, endWidth, baseExtra)
    {
        this.unitsOfMeasurement = unitsOfMeasurement;
        this.unitVariant = unitVariant;
    }

    public ushort GetFirstExtra() => unitsOfMeasurement;
    public ushort GetSecondExtra() => unitVariant;

    public override void Serialize(Stream stream)
    {
        // The base fields must be written before the extras, and both extras are big-endian, so a
        // reader must take them in this same order after the base layout.
        base.Serialize(stream);
        StreamWriteExtensions.WriteUInt16BigEndian(stream, GetFirstExtra());
        StreamWriteExtensions.WriteUInt16BigEndian(stream, GetSecondExtra());
    }
}
