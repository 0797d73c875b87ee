/*
 * Extends an ExtendedRecord with five extra 16-bit values and writes them after the base fields
 * when serializing. The constructor passes every shared field to the base and keeps the five
 * extras in readonly fields, which the getters return. Serialize writes the base record first,
 * then the extras big-endian in a fixed order: the two signed shorts, then the three unsigned
 * ones.
 */
using System.Collections.Generic;
using System.IO;

internal class BinaryRecordBase : ExtendedRecord
{
	/// <summary>
	/// Set once in the constructor and never changed; Serialize reads them through the getters, so
	/// the written values always equal those passed in.
	/// </summary>
	private readonly short extraShortOne;
	private readonly short extraShortTwo;
	private readonly ushort extraUshortOne;
	private readonly ushort extraUshortTwo;
	private readonly ushort extraUshortThree;

	public BinaryRecordBase(GlyphTableRecord table, ushort version, short averageCharWidth, ushort weightClass, ushort widthClass, ushort embeddingFlags,
		short subscriptXSize, short subscriptYSize, short subscriptXOffset, short subscriptYOffset,
		short superscriptXSize, short superscriptYSize, short superscriptXOffset, short superscriptYOffset,
		short strikeoutSize, short strikeoutPosition, short familyClass,
		IReadOnlyList<byte> panose, IReadOnlyList<uint> unicodeRanges, string vendorId,
		ushort selectionFlags, ushort firstCharIndex, ushort lastCharIndex,
		short typoAscender, short typoDescender, short typoLineGap, ushort winAscent, ushort winDescent,
		uint codePageRange1, uint codePageRange2,
		short extraShortOne, short extraShortTwo, ushort extraUshortOne, ushort extraUshortTwo, ushort extraUshortThree)
		: base(table, version, averageCharWidth, weightClass, widthClass, embeddingFlags,
			subscriptXSize, subscriptYSize, subscriptXOffset, subscriptYOffset,
			superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset,
			strikeoutSize, strikeoutPosition, familyClass,
			panose, unicodeRanges, vendorId,
			selectionFlags, firstCharIndex, lastCharIndex,
			typoAscender, typoDescender, typoLineGap, winAscent, winDescent,
			codePageRange1, codePageRange2)
	{
		this.extraShortOne = extraShortOne;
		this.extraShortTwo = extraShortTwo;
		this.extraUshortOne = extraUshortOne;
		this.extraUshortTwo = extraUshortTwo;
		this.extraUshortThree = extraUshortThree;
	}

	public short GetExtraShortOne()
	{
		return extraShortOne;
	}

	public short GetExtraShortTwo()
	{
		return extraShortTwo;
	}

	public ushort GetExtraUshortOne()
	{
		return extraUshortOne;
	}

	public ushort GetExtraUshortTwo()
	{
		return extraUshortTwo;
	}

	public ushort GetExtraUshortThree()
	{
		return extraUshortThree;
	}

	public override void Serialize(Stream stream)
	{
		// The base fields must go out first, because the extras form a tail that a reader of this
		// layout expects only after them.
		base.Serialize(stream);
		// Each value takes two bytes with the most significant byte first, so the tail adds 10
		// bytes; for example, -2 as a short is written FF FE.
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetExtraShortOne());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetExtraShortTwo());
		StreamWriteExtensions.WriteUInt16BigEndian(stream, GetExtraUshortOne());
		StreamWriteExtensions.WriteUInt16BigEndian(stream, GetExtraUshortTwo());
		StreamWriteExtensions.WriteUInt16BigEndian(stream, GetExtraUshortThree());
	}
}
