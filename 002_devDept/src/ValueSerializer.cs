/// <summary>
/// Serializes a tree of Expression2 values to a byte stream in PDF syntax and writes the closing
/// cross-reference table and trailer. WriteValue picks a writer by runtime type and recurses
/// through lists, dictionaries and indirect objects. Numbers, names, booleans, references and
/// strings end with the separator byte, tokens and blocks end with a line end, and dictionaries,
/// byte strings and streams end at their closing bytes. The byte constants are built from table
/// strings when the type is initialized. WriteDocument, given each object's key and byte offset,
/// writes the table, the trailer and the recorded table position.
/// </summary>
internal sealed class ValueSerializer
{
	public ValueSerializer()
    {
    }

	/// <summary>
	/// The single-byte fields go through ToSingleByte during type initialization, so a table string
	/// that encodes to more than one byte makes the first use of ValueSerializer fail with
	/// TypeInitializationException.
	/// </summary>
	private static readonly byte escapeByte = ToSingleByte(StringTable.Get(-908951051));

	private static readonly byte arrayStart = ToSingleByte(StringTable.Get(-909073993));

	private static readonly byte arrayEnd = ToSingleByte(StringTable.Get(-909074001));

	private static readonly byte[] dictionaryStart = ByteEncoder.GetBytes(StringTable.Get(-908897006));

	private static readonly byte[] dictionaryEnd = ByteEncoder.GetBytes(StringTable.Get(-908897013));

	private static readonly byte tokenPrefix = ToSingleByte(StringTable.Get(-909059130));

	private static readonly byte[] fileEnd = ByteEncoder.GetBytes(StringTable.Get(-909080913));

	private static readonly byte[] falseBytes = ByteEncoder.GetBytes(StringTable.Get(-908948479));

	private static readonly byte hexStringStart = ToSingleByte(StringTable.Get(-909074342));

	private static readonly byte hexStringEnd = ToSingleByte(StringTable.Get(-908904416));

	private static readonly byte inUseMarker = ToSingleByte(StringTable.Get(-908914308));

	private static readonly byte nameStart = ToSingleByte(StringTable.Get(-908975457));

	private static readonly byte[] nullBytes = ByteEncoder.GetBytes(StringTable.Get(-909067398));

	private static readonly byte[] objectStart = ByteEncoder.GetBytes(StringTable.Get(-908939500));

	private static readonly byte[] objectEnd = ByteEncoder.GetBytes(StringTable.Get(-909080902));

	private static readonly byte referenceMarker = ToSingleByte(StringTable.Get(-908914108));

	private static readonly byte[] startXrefBytes = ByteEncoder.GetBytes(StringTable.Get(-909078837));

	private static readonly byte[] streamStart = ByteEncoder.GetBytes(StringTable.Get(-908940711));

	private static readonly byte[] streamEnd = ByteEncoder.GetBytes(StringTable.Get(-909062344));

	private static readonly byte literalStart = ToSingleByte(StringTable.Get(-908939393));

	private static readonly byte literalEnd = ToSingleByte(StringTable.Get(-908939401));

	private static readonly byte[] trailerBytes = ByteEncoder.GetBytes(StringTable.Get(-909080435));

	private static readonly byte[] trueBytes = ByteEncoder.GetBytes(StringTable.Get(-908947495));

	private static readonly byte separator = ToSingleByte(StringTable.Get(-908921030));

	private static readonly byte[] xrefBytes = ByteEncoder.GetBytes(StringTable.Get(-909079720));

	/// <summary>
	/// Besides these, WriteName escapes any character below '!' or above '~'.
	/// </summary>
	private static readonly System.Collections.Generic.HashSet<char> delimiters = new System.Collections.Generic.HashSet<char>()
	{
		'(',
		')',
		'<',
		'>',
		'[',
		']',
		'{',
		'}',
		'/',
		'%'
	};

	/// <summary>
	/// The first matching type test wins, so the order of the checks decides which writer handles a
	/// value that is an instance of more than one of these types. A value matching none, null
	/// included, writes nothing.
	/// </summary>
	public static void WriteValue(Expression2 value, System.IO.Stream stream)
	{
		ExpressionList list = value as ExpressionList;
		if (list != null)
		{
			WriteList(list, stream);
			return;
		}

		BooleanValue boolean = value as BooleanValue;
		if (boolean != null)
		{
			WriteBoolean(boolean, stream);
			return;
		}

		StringToken token = value as StringToken;
		if (token != null)
		{
			WriteToken(token, stream);
			return;
		}

		PdfDictionary dictionary = value as PdfDictionary;
		if (dictionary != null)
		{
			WriteDictionary(dictionary, stream);
			return;
		}

		ByteStringValue byteString = value as ByteStringValue;
		if (byteString != null)
		{
			WriteByteString(byteString, stream);
			return;
		}

		PdfReference integer = value as PdfReference;
		if (integer != null)
		{
			WriteInteger(integer, stream);
			return;
		}

		PdfName name = value as PdfName;
		if (name != null)
		{
			WriteName(name, stream);
			return;
		}

		if (value is UnitValue)
		{
			stream.Write(nullBytes, 0, nullBytes.Length);
			WriteSpace(stream);
		}
		else
		{
			ArgumentNode argument = value as ArgumentNode;
			if (argument != null)
			{
				WriteArgument(argument, stream);
			}
			else
			{
				PdfObject named = value as PdfObject;
				if (named != null)
				{
					WriteBlock(named, stream);
				}
				else
				{
					PdfStream blob = value as PdfStream;
					if (blob != null)
					{
						WriteBlob(blob, stream);
					}
					else
					{
						ITextArgument text = value as ITextArgument;
						if (text != null)
						{
							WriteText(text, stream);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// offsets maps each object key to its byte offset in stream. It must be non-empty, and its
	/// primary numbers must be contiguous, checked as max - min == Count - 1: keys 3, 4, 5 pass (5
	/// - 3 = 2), while keys 3 and 5 fail with NotSupportedException.
	/// </summary>
	internal static void WriteDocument(System.Collections.Generic.IReadOnlyDictionary<CompositeKey, long> offsets, CompositeKey root, System.IO.Stream stream, System.Nullable<CompositeKey> info)
	{
		if (offsets.Count == 0)
		{
			throw new System.InvalidOperationException(StringTable.Get(-909059522));
		}

		WriteLineEnd(stream);
		// The table's start position is captured after the leading line end and written again
		// after startXrefBytes, so a reader can find the table from the end of the file.
		long xrefPosition = stream.Position;
		stream.Write(xrefBytes, 0, xrefBytes.Length);
		WriteLineEnd(stream);
		long first = System.Linq.Enumerable.Min(offsets, SortKeySelectors.MinSelector ?? (SortKeySelectors.MinSelector = new System.Func<System.Collections.Generic.KeyValuePair<CompositeKey, long>, long>(SortKeySelectors.Instance.SelectMinKey)));
		if (System.Linq.Enumerable.Max(offsets, SortKeySelectors.MaxSelector ?? (SortKeySelectors.MaxSelector = new System.Func<System.Collections.Generic.KeyValuePair<CompositeKey, long>, long>(SortKeySelectors.Instance.SelectMaxKey))) - first != offsets.Count - 1)
		{
			throw new System.NotSupportedException(StringTable.Get(-909059575));
		}

		// The subsection begins at object 0 with the free entry. Numbers that start at 1 follow in
		// the same subsection; otherwise a second subsection begins at the lowest object number.
		WriteInt64(0L, stream);
		WriteSpace(stream);
		// With keys 1 to 3, the header is 0 4, followed by four entries (the free entry plus
		// three). With keys 5 and 6, it is 0 1 and the free entry, then 5 2 and two entries.
		WriteInt64(first == 1 ? offsets.Count + 1 : 1L, stream);
		WriteSpace(stream);
		WriteLineEnd(stream);
		WriteFreeEntry(stream);
		if (first != 1)
		{
			WriteInt64(first, stream);
			WriteSpace(stream);
			WriteInt64(offsets.Count, stream);
			WriteSpace(stream);
			WriteLineEnd(stream);
		}
		// Entries follow ascending primary number, so each line lines up with its object number
		// within the subsection. Each line holds the offset, the secondary value, inUseMarker, a
		// separator and a line end.
		foreach (System.Collections.Generic.KeyValuePair<CompositeKey, long> entry in System.Linq.Enumerable.OrderBy(offsets, SortKeySelectors.OrderSelector ?? (SortKeySelectors.OrderSelector = new System.Func<System.Collections.Generic.KeyValuePair<CompositeKey, long>, long>(SortKeySelectors.Instance.SelectOrderKey))))
		{
			byte[] offsetBytes = ByteEncoder.GetBytes(entry.Value.ToString(StringTable.Get(-909059493)));
			stream.Write(offsetBytes, 0, offsetBytes.Length);
			WriteSpace(stream);
			byte[] generationBytes = ByteEncoder.GetBytes(entry.Key.GetSecondaryValue().ToString(StringTable.Get(-909059507)));
			stream.Write(generationBytes, 0, generationBytes.Length);
			WriteSpace(stream);
			stream.WriteByte(inUseMarker);
			WriteSpace(stream);
			WriteLineEnd(stream);
		}

		stream.Write(trailerBytes, 0, trailerBytes.Length);
		WriteLineEnd(stream);
		Expression2[] identifiers = new Expression2[2];
		Expression2[] firstTarget = identifiers;
		int firstIndex = 0;
		// Two fresh GUIDs form the identifier array, so two calls with the same input produce
		// different trailers.
		System.Guid guid = System.Guid.NewGuid();
		firstTarget[firstIndex] = new ByteStringValue(guid.ToString(StringTable.Get(-908950506)).ToCharArray());
		Expression2[] secondTarget = identifiers;
		int secondIndex = 1;
		guid = System.Guid.NewGuid();
		secondTarget[secondIndex] = new ByteStringValue(guid.ToString(StringTable.Get(-908950506)).ToCharArray());
		ExpressionList identifierList = new ExpressionList(identifiers);
		// The size value is one past the highest object number.
		System.Collections.Generic.Dictionary<PdfName, Expression2> trailer = new System.Collections.Generic.Dictionary<PdfName, Expression2>()
		{
			{ PdfName.Size, new ArgumentNode((decimal)(first + offsets.Count)) },
			{ PdfName.Root, new PdfReference(root) },
			{ PdfName.Id, identifierList }
		};
		// Info is added only when a key is given; the finished dictionary is written by
		// WriteDictionary like any other value.
		if (info.HasValue)
		{
			trailer[PdfName.Info] = new PdfReference(info.Value);
		}

		WriteDictionary(new PdfDictionary(trailer), stream);
		WriteLineEnd(stream);
		stream.Write(startXrefBytes, 0, startXrefBytes.Length);
		WriteLineEnd(stream);
		WriteInt64(xrefPosition, stream);
		WriteLineEnd(stream);
		stream.Write(fileEnd, 0, fileEnd.Length);
	}

	/// <summary>
	/// Writes an indirect object whose content is already serialized, with the same framing as the
	/// PdfObject overload: number, generation, objectStart, the raw bytes, then objectEnd.
	/// </summary>
	internal static void WriteBlock(long number, int generation, byte[] content, System.IO.Stream stream)
	{
		WriteInt64(number, stream);
		WriteSpace(stream);
		WriteInt32(generation, stream);
		WriteSpace(stream);
		stream.Write(objectStart, 0, objectStart.Length);
		WriteLineEnd(stream);
		stream.Write(content, 0, content.Length);
		WriteLineEnd(stream);
		stream.Write(objectEnd, 0, objectEnd.Length);
		WriteLineEnd(stream);
	}

	private static void WriteByteString(ByteStringValue value, System.IO.Stream stream)
	{
		stream.WriteByte(hexStringStart);
		StreamWriterExtensions.WriteText(stream, value.GetText(), false);
		stream.WriteByte(hexStringEnd);
	}

	/// <summary>
	/// Elements are written back to back; any gap between them comes from each element's own
	/// trailing bytes.
	/// </summary>
	private static void WriteList(ExpressionList list, System.IO.Stream stream)
	{
		stream.WriteByte(arrayStart);
		WriteSpace(stream);
		for (int index = 0; index < list.GetItem().Count; index++)
		{
			WriteValue(list.GetItem()[index], stream);
		}

		stream.WriteByte(arrayEnd);
		WriteSpace(stream);
	}

	private static void WriteBoolean(BooleanValue value, System.IO.Stream stream)
	{
		byte[] bytes = value.GetValue() ? trueBytes : falseBytes;
		stream.Write(bytes, 0, bytes.Length);
		WriteSpace(stream);
	}

	/// <summary>
	/// A token ends with a line end rather than a separator.
	/// </summary>
	private static void WriteToken(StringToken token, System.IO.Stream stream)
	{
		byte[] bytes = ByteEncoder.GetBytes(token.GetItem());
		stream.WriteByte(tokenPrefix);
		stream.Write(bytes, 0, bytes.Length);
		WriteLineEnd(stream);
	}

	/// <summary>
	/// Keys are plain strings and go through the string overload of WriteName, so they get the same
	/// hex escaping as PdfName values.
	/// </summary>
	private static void WriteDictionary(PdfDictionary dictionary, System.IO.Stream stream)
	{
		stream.Write(dictionaryStart, 0, dictionaryStart.Length);
		foreach (System.Collections.Generic.KeyValuePair<string, Expression2> entry in dictionary.GetItem())
		{
			WriteName(entry.Key, stream);
			WriteValue(entry.Value, stream);
		}

		stream.Write(dictionaryEnd, 0, dictionaryEnd.Length);
	}

	/// <summary>
	/// Writes a PdfReference as its primary value, secondary value and referenceMarker, each
	/// followed by a separator.
	/// </summary>
	private static void WriteInteger(PdfReference value, System.IO.Stream stream)
	{
		WriteInt64(value.GetItem().GetPrimaryValue(), stream);
		WriteSpace(stream);
		WriteInt32(value.GetItem().GetSecondaryValue(), stream);
		WriteSpace(stream);
		stream.WriteByte(referenceMarker);
		WriteSpace(stream);
	}

	private static void WriteName(PdfName name, System.IO.Stream stream)
	{
		WriteName(name.GetItem(), stream);
	}

	/// <summary>
	/// Characters below '!', above '~' or in delimiters become '#' followed by HexEncoder's form of
	/// the character cast to a byte; a space, for example, becomes '#' plus the hex of 0x20. The
	/// result is preceded by nameStart and followed by a separator.
	/// </summary>
	private static void WriteName(string name, System.IO.Stream stream)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		for (int index = 0; index < name.Length; index++)
		{
			char current = name[index];
			if (current < '!' || current > '~' || delimiters.Contains(current))
			{
				string hex = HexEncoder.ToHexString(new byte[]
				{
					(byte)current
				});
				builder.Append('#').Append(hex);
			}
			else
			{
				builder.Append(current);
			}
		}

		byte[] bytes = ByteEncoder.GetBytes(builder.ToString());
		stream.WriteByte(nameStart);
		stream.Write(bytes, 0, bytes.Length);
		WriteSpace(stream);
	}

	private static void WriteArgument(ArgumentNode argument, System.IO.Stream stream)
	{
		// Whole numbers go through GetInt. Decimals are formatted with the invariant culture, so
		// the decimal separator does not follow the current culture.
		if (!argument.IsDecimal())
		{
			WriteInt32(argument.GetInt(), stream);
		}
		else
		{
			decimal value = argument.GetItem();
			byte[] bytes = ByteEncoder.GetBytes(value.ToString(StringTable.Get(-908914060), System.Globalization.CultureInfo.InvariantCulture));
			stream.Write(bytes, 0, bytes.Length);
		}

		WriteSpace(stream);
	}

	private static void WriteBlock(PdfObject named, System.IO.Stream stream)
	{
		WriteInt64(named.GetKey().GetPrimaryValue(), stream);
		WriteSpace(stream);
		WriteInt32(named.GetKey().GetSecondaryValue(), stream);
		WriteSpace(stream);
		stream.Write(objectStart, 0, objectStart.Length);
		WriteLineEnd(stream);
		WriteValue(named.GetItem(), stream);
		WriteLineEnd(stream);
		stream.Write(objectEnd, 0, objectEnd.Length);
		WriteLineEnd(stream);
	}

	private static void WriteBlob(PdfStream blob, System.IO.Stream stream)
	{
		WriteDictionary(blob.GetDictionary(), stream);
		WriteLineEnd(stream);
		stream.Write(streamStart, 0, streamStart.Length);
		WriteLineEnd(stream);
		// The byte list is copied to an array and written in full, with line ends around it and no
		// separator after streamEnd.
		stream.Write(System.Linq.Enumerable.ToArray(blob.GetItem()), 0, blob.GetItem().Count);
		WriteLineEnd(stream);
		stream.Write(streamEnd, 0, streamEnd.Length);
	}

	private static void WriteText(ITextArgument text, System.IO.Stream stream)
	{
		if (text.GetEncoding() == ITextArgument.StringEncoding.Default)
		{
			bool needsUnicode = false;
			for (int index = 0; index < text.GetItem().Length; index++)
			{
				char current = text.GetItem()[index];
				if (current == literalStart || current == literalEnd || current == escapeByte)
				{
					// The escape text is inserted before the current character. With a
					// one-character escape text, the post-increment plus the loop's own increment
					// step past that character, now one place to the right, so it is not escaped
					// twice. The loop rereads text.GetItem() each time and so runs over the grown
					// string.
					text = new ITextArgument(text.GetItem().Insert(index++, StringTable.Get(-908951051)), text.GetEncoding());
				}

				// A character above 250 switches the whole string to Unicode. Escaping continues,
				// so delimiters after it are escaped too.
				if (current > 250)
				{
					needsUnicode = true;
				}
			}

			// The Unicode switch happens after escaping, so the escaped string is the one that
			// gets encoded.
			if (needsUnicode)
			{
				text = new ITextArgument(text.GetItem(), ITextArgument.StringEncoding.Unicode);
			}
		}

		// GetEncodedBytes supplies the bytes for the chosen encoding, while the literal delimiters
		// are written as single bytes around them.
		stream.WriteByte(literalStart);
		byte[] bytes = text.GetEncodedBytes();
		stream.Write(bytes, 0, bytes.Length);
		stream.WriteByte(literalEnd);
		WriteSpace(stream);
	}

	private static void WriteInt32(int value, System.IO.Stream stream)
	{
		byte[] bytes = ByteEncoder.GetBytes(value.ToString(StringTable.Get(-908914060), System.Globalization.CultureInfo.InvariantCulture));
		stream.Write(bytes, 0, bytes.Length);
	}

	private static void WriteLineEnd(System.IO.Stream stream)
	{
		StreamWriterExtensions.WriteTerminator(stream);
	}

	private static void WriteInt64(long value, System.IO.Stream stream)
	{
		byte[] bytes = ByteEncoder.GetBytes(value.ToString(StringTable.Get(-908914060), System.Globalization.CultureInfo.InvariantCulture));
		stream.Write(bytes, 0, bytes.Length);
	}

	private static void WriteSpace(System.IO.Stream stream)
	{
		stream.WriteByte(separator);
	}

	/// <summary>
	/// The free entry is ten '0' characters and two table strings, each followed by WriteSeparator,
	/// then a terminator. These go through StreamWriterExtensions rather than the separator byte.
	/// </summary>
	private static void WriteFreeEntry(System.IO.Stream stream)
	{
		StreamWriterExtensions.WriteText(stream, new string('0', 10), false);
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteText(stream, StringTable.Get(-909059514), false);
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteText(stream, StringTable.Get(-908923125), false);
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteTerminator(stream);
	}

	/// <summary>
	/// Throws InvalidOperationException when the text encodes to more than one byte; an empty
	/// encoding fails at the index with IndexOutOfRangeException.
	/// </summary>
	private static byte ToSingleByte(string text)
	{
		byte[] bytes = ByteEncoder.GetBytes(text);
		if (bytes.Length > 1)
		{
			throw new System.InvalidOperationException();
		}

		return bytes[0];
	}

	/// <summary>
	/// Holds delegates that WriteDocument creates on first use and caches in static fields. All
	/// three select the key's primary value, used for the minimum, the maximum and the sort order.
	/// </summary>
	[System.Serializable]
	private sealed class SortKeySelectors
	{
		public static System.Func<System.Collections.Generic.KeyValuePair<CompositeKey, long>, long> MinSelector;

		public static System.Func<System.Collections.Generic.KeyValuePair<CompositeKey, long>, long> MaxSelector;

		public static System.Func<System.Collections.Generic.KeyValuePair<CompositeKey, long>, long> OrderSelector;

		public static readonly ValueSerializer.SortKeySelectors Instance = new ValueSerializer.SortKeySelectors();

		public SortKeySelectors()
        {
        }

		internal long SelectMinKey(System.Collections.Generic.KeyValuePair<CompositeKey, long> entry)
		{
			return entry.Key.GetPrimaryValue();
		}

		internal long SelectMaxKey(System.Collections.Generic.KeyValuePair<CompositeKey, long> entry)
		{
			return entry.Key.GetPrimaryValue();
		}

		internal long SelectOrderKey(System.Collections.Generic.KeyValuePair<CompositeKey, long> entry)
		{
			return entry.Key.GetPrimaryValue();
		}
	}
}
