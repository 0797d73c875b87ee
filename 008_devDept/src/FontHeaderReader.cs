/*
 * Parses an OpenType OS/2 table at the record's offset and returns the richest header type that
 * its version and length allow. Fields are read in table order through a big-endian reader. Each
 * later version appends fields, so the method reads the common prefix and returns as soon as the
 * version's layout ends. Version 0 gives FontHeaderBase or FontHeaderExtended, 1 gives
 * ExtendedRecord, 2 to 4 give BinaryRecordBase, and 5 or higher gives ExtraFieldsRecord.
 */
using System.Text;

internal sealed class FontHeaderReader : INodeBuilder<FontHeaderBase>
{
	public FontHeaderBase Build(GlyphTableRecord record, BigEndianReader reader, chm.ReadContext context)
	{
		reader.Seek(record.GetOffset());
		ushort version = reader.ReadUInt16();
		short averageCharWidth = reader.ReadInt16();
		ushort weightClass = reader.ReadUInt16();
		ushort widthClass = reader.ReadUInt16();
		ushort typeFlags = reader.ReadUInt16();
		short subscriptXSize = reader.ReadInt16();
		short subscriptYSize = reader.ReadInt16();
		short subscriptXOffset = reader.ReadInt16();
		short subscriptYOffset = reader.ReadInt16();
		short superscriptXSize = reader.ReadInt16();
		short superscriptYSize = reader.ReadInt16();
		short superscriptXOffset = reader.ReadInt16();
		short superscriptYOffset = reader.ReadInt16();
		short strikeoutSize = reader.ReadInt16();
		short strikeoutPosition = reader.ReadInt16();
		short familyClass = reader.ReadInt16();
		byte[] panose = reader.ReadBytes(10);
		uint unicodeRange1 = reader.ReadUInt32();
		uint unicodeRange2 = reader.ReadUInt32();
		uint unicodeRange3 = reader.ReadUInt32();
		uint unicodeRange4 = reader.ReadUInt32();
		// Four-byte vendor tag, decoded as ASCII below.
		byte[] vendorBytes = reader.ReadBytes(4);
		ushort selection = reader.ReadUInt16();
		ushort firstCharIndex = reader.ReadUInt16();
		ushort lastCharIndex = reader.ReadUInt16();
		uint[] unicodeRanges = new uint[] { unicodeRange1, unicodeRange2, unicodeRange3, unicodeRange4 };
		string vendorId = Encoding.ASCII.GetString(vendorBytes);
		// The fields read so far total 68 bytes: 32 of metrics and flags, 10 of PANOSE, 16 of
		// Unicode ranges, 4 of vendor tag and 6 of selection and character indices. A 68-byte
		// version 0 table therefore ends here, and the typographic metrics must not be read.
		if (version == 0 && record.GetLength() == 68u)
		{
			return new FontHeaderBase(record, version, averageCharWidth, weightClass, widthClass, typeFlags, subscriptXSize, subscriptYSize, subscriptXOffset, subscriptYOffset, superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset, strikeoutSize, strikeoutPosition, familyClass, panose, unicodeRanges, vendorId, selection, firstCharIndex, lastCharIndex);
		}

		short typoAscender;
		short typoDescender;
		short typoLineGap;
		ushort winAscent;
		ushort winDescent;
		// A version 0 table without the 68-byte length may still be short. If any of these five
		// reads fails, the header falls back to the base fields. Only these reads are guarded, so
		// failures further on propagate.
		try
		{
			typoAscender = reader.ReadInt16();
			typoDescender = reader.ReadInt16();
			typoLineGap = reader.ReadInt16();
			winAscent = reader.ReadUInt16();
			winDescent = reader.ReadUInt16();
		}
		catch
		{
			return new FontHeaderBase(record, version, averageCharWidth, weightClass, widthClass, typeFlags, subscriptXSize, subscriptYSize, subscriptXOffset, subscriptYOffset, superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset, strikeoutSize, strikeoutPosition, familyClass, panose, unicodeRanges, vendorId, selection, firstCharIndex, lastCharIndex);
		}

		// Version 0 ends after these 10 bytes, at 78 bytes.
		if (version == 0)
		{
			return new FontHeaderExtended(record, version, averageCharWidth, weightClass, widthClass, typeFlags, subscriptXSize, subscriptYSize, subscriptXOffset, subscriptYOffset, superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset, strikeoutSize, strikeoutPosition, familyClass, panose, unicodeRanges, vendorId, selection, firstCharIndex, lastCharIndex, typoAscender, typoDescender, typoLineGap, winAscent, winDescent);
		}

		// Code page ranges add 8 bytes, so version 1 ends at 86.
		uint codePageRange1 = reader.ReadUInt32();
		uint codePageRange2 = reader.ReadUInt32();
		if (version == 1)
		{
			return new ExtendedRecord(record, version, averageCharWidth, weightClass, widthClass, typeFlags, subscriptXSize, subscriptYSize, subscriptXOffset, subscriptYOffset, superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset, strikeoutSize, strikeoutPosition, familyClass, panose, unicodeRanges, vendorId, selection, firstCharIndex, lastCharIndex, typoAscender, typoDescender, typoLineGap, winAscent, winDescent, codePageRange1, codePageRange2);
		}

		// Versions 2 to 4 add 10 more bytes, ending at 96.
		short xHeight = reader.ReadInt16();
		short capHeight = reader.ReadInt16();
		ushort defaultChar = reader.ReadUInt16();
		ushort breakChar = reader.ReadUInt16();
		ushort maxContext = reader.ReadUInt16();
		if (version < 5)
		{
			return new BinaryRecordBase(record, version, averageCharWidth, weightClass, widthClass, typeFlags, subscriptXSize, subscriptYSize, subscriptXOffset, subscriptYOffset, superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset, strikeoutSize, strikeoutPosition, familyClass, panose, unicodeRanges, vendorId, selection, firstCharIndex, lastCharIndex, typoAscender, typoDescender, typoLineGap, winAscent, winDescent, codePageRange1, codePageRange2, xHeight, capHeight, defaultChar, breakChar, maxContext);
		}

		// Version 5 adds the optical point size range and ends at 100 bytes; any higher version is
		// read with the same layout.
		ushort lowerOpticalPointSize = reader.ReadUInt16();
		ushort upperOpticalPointSize = reader.ReadUInt16();
		return new ExtraFieldsRecord(record, version, averageCharWidth, weightClass, widthClass, typeFlags, subscriptXSize, subscriptYSize, subscriptXOffset, subscriptYOffset, superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset, strikeoutSize, strikeoutPosition, familyClass, panose, unicodeRanges, vendorId, selection, firstCharIndex, lastCharIndex, typoAscender, typoDescender, typoLineGap, winAscent, winDescent, codePageRange1, codePageRange2, xHeight, capHeight, defaultChar, breakChar, maxContext, lowerOpticalPointSize, upperOpticalPointSize);
	}
}
