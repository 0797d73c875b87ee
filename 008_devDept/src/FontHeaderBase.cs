/*
 * Holds the metric and classification fields of a font table, together with its table record, and
 * serializes them with Write. All values are captured once in the constructor and exposed by
 * getters. Write emits them in a fixed order: the 16-bit fields big-endian, then the panose bytes,
 * the Unicode range words, the vendor id characters and three trailing 16-bit fields. The output
 * length follows the list sizes: with 10 panose bytes, 4 ranges and a 4-character vendor id it is
 * 32 + 10 + 16 + 4 + 6 = 68 bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal class FontHeaderBase : INamedNode, IStreamWriter
{
	private readonly GlyphTableRecord record;

	private readonly ushort version;

	private readonly short averageCharWidth;

	private readonly ushort weightClass;

	private readonly ushort widthClass;

	private readonly ushort fsType;

	private readonly short subscriptXSize;

	private readonly short subscriptYSize;

	private readonly short subscriptXOffset;

	private readonly short subscriptYOffset;

	private readonly short superscriptXSize;

	private readonly short superscriptYSize;

	private readonly short superscriptXOffset;

	private readonly short superscriptYOffset;

	private readonly short strikeoutSize;

	private readonly short strikeoutPosition;

	private readonly short familyClass;

	private readonly IReadOnlyList<byte> panose;

	private readonly IReadOnlyList<uint> unicodeRanges;

	private readonly string vendorId;

	private readonly ushort selection;

	private readonly ushort firstCharIndex;

	private readonly ushort lastCharIndex;

	public string Name()
	{
		return ResourceStrings.GetString(984704752);
	}

	public GlyphTableRecord GetContent()
	{
		return record;
	}

	/// <summary>
	/// Stores every argument as given. Lists are kept by reference and no length or range checks
	/// are made, so what is passed here is exactly what Write emits.
	/// </summary>
	public FontHeaderBase(GlyphTableRecord record, ushort version, short averageCharWidth, ushort weightClass, ushort widthClass, ushort fsType, short subscriptXSize, short subscriptYSize, short subscriptXOffset, short subscriptYOffset, short superscriptXSize, short superscriptYSize, short superscriptXOffset, short superscriptYOffset, short strikeoutSize, short strikeoutPosition, short familyClass, IReadOnlyList<byte> panose, IReadOnlyList<uint> unicodeRanges, string vendorId, ushort selection, ushort firstCharIndex, ushort lastCharIndex)
	{
		this.record = record;
		this.version = version;
		this.averageCharWidth = averageCharWidth;
		this.weightClass = weightClass;
		this.widthClass = widthClass;
		this.fsType = fsType;
		this.subscriptXSize = subscriptXSize;
		this.subscriptYSize = subscriptYSize;
		this.subscriptXOffset = subscriptXOffset;
		this.subscriptYOffset = subscriptYOffset;
		this.superscriptXSize = superscriptXSize;
		this.superscriptYSize = superscriptYSize;
		this.superscriptXOffset = superscriptXOffset;
		this.superscriptYOffset = superscriptYOffset;
		this.strikeoutSize = strikeoutSize;
		this.strikeoutPosition = strikeoutPosition;
		this.familyClass = familyClass;
		this.panose = panose;
		this.unicodeRanges = unicodeRanges;
		this.vendorId = vendorId;
		this.selection = selection;
		this.firstCharIndex = firstCharIndex;
		this.lastCharIndex = lastCharIndex;
	}

	public ushort GetVersion()
	{
		return version;
	}

	public short GetAverageCharWidth()
	{
		return averageCharWidth;
	}

	public ushort GetWeightClass()
	{
		return weightClass;
	}

	public ushort GetWidthClass()
	{
		return widthClass;
	}

	public ushort GetFsType()
	{
		return fsType;
	}

	public short GetSubscriptXSize()
	{
		return subscriptXSize;
	}

	public short GetSubscriptYSize()
	{
		return subscriptYSize;
	}

	public short GetSubscriptXOffset()
	{
		return subscriptXOffset;
	}

	public short GetSubscriptYOffset()
	{
		return subscriptYOffset;
	}

	public short GetSuperscriptXSize()
	{
		return superscriptXSize;
	}

	public short GetSuperscriptYSize()
	{
		return superscriptYSize;
	}

	public short GetSuperscriptXOffset()
	{
		return superscriptXOffset;
	}

	public short GetSuperscriptYOffset()
	{
		return superscriptYOffset;
	}

	public short GetStrikeoutSize()
	{
		return strikeoutSize;
	}

	public short GetStrikeoutPosition()
	{
		return strikeoutPosition;
	}

	public short GetFamilyClass()
	{
		return familyClass;
	}

	public IReadOnlyList<byte> GetPanose()
	{
		return panose;
	}

	public IReadOnlyList<uint> GetUnicodeRanges()
	{
		return unicodeRanges;
	}

	public string GetVendorId()
	{
		return vendorId;
	}

	public ushort GetSelection()
	{
		return selection;
	}

	public ushort GetFirstCharIndex()
	{
		return firstCharIndex;
	}

	public ushort GetLastCharIndex()
	{
		return lastCharIndex;
	}

	/// <summary>
	/// Virtual, so a subclass can change or extend the layout. The order of these calls is the byte
	/// layout of the output; reordering them changes the format.
	/// </summary>
	public virtual void Write(Stream stream)
	{
		StreamWriteExtensions.WriteUInt16BigEndian(stream, GetVersion());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetAverageCharWidth());
		StreamWriteExtensions.WriteUInt16BigEndian(stream, GetWeightClass());
		StreamWriteExtensions.WriteUInt16BigEndian(stream, GetWidthClass());
		StreamWriteExtensions.WriteInt16FromUInt16(stream, GetFsType());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetSubscriptXSize());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetSubscriptYSize());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetSubscriptXOffset());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetSubscriptYOffset());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetSuperscriptXSize());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetSuperscriptYSize());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetSuperscriptXOffset());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetSuperscriptYOffset());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetStrikeoutSize());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetStrikeoutPosition());
		StreamWriteExtensions.WriteInt16BigEndian(stream, GetFamilyClass());
		// Writes every panose byte with no length prefix; ToArray makes the array that
		// Stream.Write needs.
		stream.Write(GetPanose().ToArray(), 0, GetPanose().Count);
		// Each range is one 32-bit big-endian word, 4 bytes per entry.
		for (int i = 0; i < GetUnicodeRanges().Count; i++)
		{
			StreamWriteExtensions.WriteUInt32BigEndian(stream, GetUnicodeRanges()[i]);
		}
		// Each character becomes one byte holding only its low 8 bits, so only single-byte
		// characters round-trip.
		for (int j = 0; j < GetVendorId().Length; j++)
		{
			stream.WriteByte((byte)GetVendorId()[j]);
		}
		StreamWriteExtensions.WriteUInt16BigEndian(stream, GetSelection());
		StreamWriteExtensions.WriteUInt16BigEndian(stream, GetFirstCharIndex());
		StreamWriteExtensions.WriteUInt16BigEndian(stream, GetLastCharIndex());
	}
}
