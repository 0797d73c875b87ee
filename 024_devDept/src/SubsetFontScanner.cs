/*
 * Hands out one-byte codes to characters on first use and later writes a subset font to a document
 * context. GetByteValue fills the character-to-code map under a lock; ResolveReference serializes
 * the font bytes limited to those characters, adds a descriptor, a width array and a character
 * map, and returns a reference to the font object. Bounds, widths and the font matrix come from
 * fontData.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SubsetFontScanner : ITextScanner
{
	private readonly DataTable fontData;

	private readonly IReadOnlyList<byte> fontBytes;

	private readonly object syncRoot = new object();

	private readonly Dictionary<char, byte> glyphCodes = new Dictionary<char, byte>();

	/// <summary>
	/// Code 0 is never assigned; the first new character gets 1.
	/// </summary>
	private int nextCode = 1;

	private readonly bool hasMore = true;

	public SubsetFontScanner(DataTable data, IReadOnlyList<byte> bytes)
	{
		fontData = data;
		fontBytes = bytes;
	}

	public bool TryReadPosition(char character, out RotatedRectangle bounds)
	{
		return fontData.aahs(character, out bounds);
	}

	public bool TryReadNumber(char character, out double width)
	{
		return fontData.aahu(character, out width);
	}

	public TransformMatrix ReadStyle()
	{
		int unitsPerEm = fontData.aahv();
		// Scales glyph units to text space, so 2048 units per em gives 1/2048 on both axes.
		return TransformMatrix.iwg(1.0 / (double)unitsPerEm, 0.0, 0.0, 1.0 / (double)unitsPerEm, 0.0, 0.0);
	}

	public KeyWrapper ResolveReference(IDataBuffer context, KeyWrapper state = null)
	{
		// Only characters already passed to GetByteValue are kept in the subset, so all text must
		// be mapped before this call.
		bno usedCharacters = new bno(glyphCodes.Keys.ToList());
		CachedValue fontFile = BlobFactory.CreateBlob(PackageSerializer.Serialize(fontBytes.ToArray(), usedCharacters));
		KeyWrapper fontFileReference = context.__nbe7971179e183db403eab336((Expression2)fontFile);
		InternedString baseFont = InternedString.Intern(fontData.aahm().juh().vku());
		PostTable postTable = fontData.aahm().jui();
		brg horizontalHeader = fontData.aahm().jud();
		RotatedRectangle boundingBox = fontData.aahm().jub().eyt();
		// Converts font units to a 1000-unit scale, so 2048 units per em gives 0.48828125.
		decimal scale = 1000m / (decimal)fontData.aahm().jub().eyq();
		Dictionary<InternedString, Expression2> descriptor = new Dictionary<InternedString, Expression2>
		{
			{ InternedString.Key495, InternedString.Key212 },
			{ InternedString.Key218, baseFont },
			{ InternedString.Key207, new NumericObject(4m) },
			{ InternedString.Key211, CreateBoundingBoxArray(boundingBox, scale) },
			{ InternedString.Key267, new NumericObject((decimal)postTable.GetItalicAngle()) },
			{ InternedString.Key23, new NumericObject(decimal.Round((decimal)horizontalHeader.xha() * scale, 2)) },
			{ InternedString.Key127, new NumericObject(decimal.Round((decimal)horizontalHeader.xhb() * scale, 2)) },
			{ InternedString.Key65, new NumericObject(90m) },
			{ InternedString.Key451, new NumericObject(90m) },
			{ InternedString.Key215, fontFileReference }
		};
		FontHeaderRecord header = fontData.aahm().jul();
		if (header == null)
		{
			throw new DataFormatException(StringTable.lha(873972693));
		}
		BinaryRecord record = header as BinaryRecord;
		// Only a BinaryRecord header overrides the Key65 entry and adds Key531.
		if (record != null)
		{
			descriptor[InternedString.Key65] = new NumericObject((decimal)record.GetShortTwo());
			descriptor[InternedString.Key531] = new NumericObject((decimal)record.GetShortOne());
		}
		// Key451 is always replaced by 13% of the scaled box width, so 2000 units at 0.48828125
		// gives 126.953125.
		descriptor[InternedString.Key451] = new NumericObject((decimal)boundingBox.Width() * scale * 0.13m);
		int lastCode = 0;
		// The list starts with one fixed entry, matching the first code 0 written below, then gets
		// one width per assigned character in the map's enumeration order, while lastCode ends as
		// the highest code handed out.
		List<NumericObject> widths = new List<NumericObject> { NumericObject.krk };
		foreach (KeyValuePair<char, byte> pair in glyphCodes)
		{
			if (pair.Value > lastCode)
			{
				lastCode = pair.Value;
			}
			int glyphIndex = fontData.aaho().__nbd61df6b9f43e82b2289279f(pair.Key);
			decimal width = decimal.Round((decimal)fontData.aahm().jue().oaj(glyphIndex) * scale, 2);
			widths.Add(new NumericObject(width));
		}
		KeyWrapper descriptorReference = context.__nbe7971179e183db403eab336(new PropertyMap(descriptor));
		CachedValue toUnicode = BlobFactory.CreateBlob(PayloadWriter.SerializeCharMap(glyphCodes));
		KeyWrapper toUnicodeReference = context.__nbe7971179e183db403eab336((Expression2)toUnicode);
		PropertyMap font = new PropertyMap(new Dictionary<InternedString, Expression2>
		{
			{ InternedString.Key495, InternedString.Key210 },
			{ InternedString.Key463, InternedString.Key491 },
			{ InternedString.Key35, baseFont },
			{ InternedString.Key212, descriptorReference },
			{ InternedString.Key196, new NumericObject(0m) },
			{ InternedString.Key280, new NumericObject((decimal)lastCode) },
			{ InternedString.Key528, new ReadOnlyCommandList(widths) },
			{ InternedString.Key482, toUnicodeReference }
		});
		// With a state, the font object is registered through the two-argument overload; otherwise
		// the one-argument overload is used.
		if (state != null)
		{
			return context.__nbe7971179e183db403eab336(font, state);
		}
		return context.__nbe7971179e183db403eab336(font);
	}

	public string ReadToken()
	{
		return fontData.aahn();
	}

	private static ReadOnlyCommandList CreateBoundingBoxArray(RotatedRectangle box, decimal scale)
	{
		// The box is written as MinX, MaxY, MaxX, MinY, each scaled and rounded to two decimals.
		return new ReadOnlyCommandList((IReadOnlyList<NumericObject>)new NumericObject[4]
		{
			new NumericObject(decimal.Round((decimal)box.MinX() * scale, 2)),
			new NumericObject(decimal.Round((decimal)box.MaxY() * scale, 2)),
			new NumericObject(decimal.Round((decimal)box.MaxX() * scale, 2)),
			new NumericObject(decimal.Round((decimal)box.MinY() * scale, 2))
		});
	}

	public byte GetByteValue(char character)
	{
		lock (syncRoot)
		{
			if (glyphCodes.TryGetValue(character, out var code))
			{
				return code;
			}
			// After 255 codes, a new character throws NotSupportedException, while characters
			// already mapped still return their codes.
			if (nextCode > byte.MaxValue)
			{
				throw new NotSupportedException("The number of unique characters exceeded the available glyph IDs.");
			}
			code = (byte)nextCode++;
			glyphCodes[character] = code;
			return code;
		}
	}

	public bool HasMore()
	{
		// Always true, since the field is read-only and set only at its declaration.
		return hasMore;
	}
}
