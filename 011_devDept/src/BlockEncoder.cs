internal sealed partial class BlockEncoder
{
	public static int UnusedCounter;
	public BlockEncoder()
	{
	}

	private static CacheSlot[] ItemPool = new CacheSlot[7];

	public static int DefaultDepth = 3;

	public static string Label = StringResources.GetString(922930516);

	public static int NoValueMarker = -1;

	public static uint WriteCount = 0u;
	public static uint ErrorTally = 0u;
	public static int SingleFlag = 1;

	public static int ErrorCode = 64;

	public static int MaxSmallSize = 128;

	public static int MaxBufferSize = 1048576;

	/// <summary>
	/// Each typed writer from here through WriteCharAlt ignores its format and indent arguments. It
	/// picks a fixed key and routes the value through WriteByFormat, so the key alone decides which
	/// primitive is written.
	/// </summary>
	public static void WriteDouble(WriteContext writer, double value, string format, int indent)
	{
		WriteByFormat(writer, value, StringResources.GetString(922927708), 0);
	}

	public static void WriteChar(WriteContext writer, char value, string format, int indent)
	{
		WriteByFormat(writer, value, StringResources.GetString(922894083), 0);
	}

	public static void WriteUInt16(WriteContext writer, ushort value, string format, int indent)
	{
		WriteByFormat(writer, value, StringResources.GetString(922893993), 0);
	}

	/// <summary>
	/// This shares its key with WriteUInt16, so the value is passed as its 16-bit pattern: -2 is written as 0xFFFE.
	/// </summary>
	public static void WriteInt16(WriteContext writer, short value, string format, int indent)
	{
		// The unchecked cast keeps all 16 bits of the value instead of throwing on a negative one.
		WriteByFormat(writer, unchecked((ushort)value), StringResources.GetString(922893993), 0);
	}

	public static void WriteUInt32(WriteContext writer, uint value, string format, int indent)
	{
		WriteByFormat(writer, value, StringResources.GetString(922893828), 0);
	}

	public static void WriteUInt64(WriteContext writer, ulong value, string format, int indent)
	{
		WriteByFormat(writer, value, StringResources.GetString(922928138), 0);
	}

	public static void WriteFixedUInt32(WriteContext writer, uint value, string format, int indent)
	{
		WriteByFormat(writer, value, StringResources.GetString(922893643), 0);
	}

	/// <summary>
	/// This writer skips the key lookup entirely and hands the value straight to PutInt64.
	/// </summary>
	public static void WriteRawUInt64(WriteContext writer, ulong value, string format, int indent)
	{
		PrimitiveReader.PutInt64(writer, value);
	}

	public static void WriteDoubleAlt(WriteContext writer, double value, string format, int indent)
	{
		WriteByFormat(writer, value, StringResources.GetString(922894092), 0);
	}

	public static void WriteUInt32Alt(WriteContext writer, uint value, string format, int indent)
	{
		WriteByFormat(writer, value, StringResources.GetString(922894101), 0);
	}

	public static void WriteUInt16Alt(WriteContext writer, ushort value, string format, int indent)
	{
		WriteByFormat(writer, value, StringResources.GetString(922894110), 0);
	}

	public static void WriteCharAlt(WriteContext writer, char value, string format, int indent)
	{
		WriteByFormat(writer, value, StringResources.GetString(923160805), 0);
	}

	/// <summary>
	/// Dispatch is by key length first, then by one character, then by comparing the whole key. A
	/// null key, or one that matches no branch, writes nothing and does not throw.
	/// </summary>
	public static void WriteByFormat(WriteContext writer, object value, string format, int indent)
	{
		if (format == null)
		{
			return;
		}
		switch (format.Length)
		{
		// One-character keys are matched on the character alone, with no full string comparison.
		// Convert.ToChar accepts a char or a number in the char range.
		case 1:
			switch (format[0])
			{
			case 'B':
				PrimitiveReader.PutByteChar(writer, System.Convert.ToChar(value));
				break;
			case 'T':
				PrimitiveReader.PutText(writer, System.Convert.ToString(value));
				break;
			}
			break;
		// Two-character keys branch on their second character, so several keys share a case and
		// are told apart by the string comparison inside it.
		case 2:
			switch (format[1])
			{
			case 'B':
				if (format == StringResources.GetString(922928128))
				{
					PrimitiveReader.PutByteCharAlt(writer, System.Convert.ToChar(value));
				}
				break;
			case 'C':
				if (format == StringResources.GetString(922894083))
				{
					PrimitiveReader.PutChar(writer, System.Convert.ToChar(value));
				}
				break;
			case 'D':
				if (format == StringResources.GetString(922894092))
				{
					PrimitiveReader.PutDouble(writer, System.Convert.ToDouble(value));
				}
				else if (format == StringResources.GetString(922927708))
				{
					PrimitiveReader.PutDoubleAlt(writer, System.Convert.ToDouble(value));
				}
				break;
			case 'L':
				if (format == StringResources.GetString(922893828))
				{
					PrimitiveReader.PutUInt32(writer, System.Convert.ToUInt32(value));
				}
				else if (format == StringResources.GetString(922894101))
				{
					// Convert.ToUInt32 throws an OverflowException on a negative number, so a
					// value whose text contains '-' is unboxed as an int instead and reinterpreted
					// bit for bit. For example, -1 is written as 0xFFFFFFFF. That branch needs the
					// value to be boxed as exactly int.
					if (System.Convert.ToString(value).Contains('-'))
					{
						PrimitiveReader.PutUInt32Alt(writer, (uint)(int)value);
					}
					else
					{
						PrimitiveReader.PutUInt32Alt(writer, System.Convert.ToUInt32(value));
					}
				}
				break;
			case 'S':
				if (format == StringResources.GetString(922894110))
				{
					// This is the same negative-number path as the 32-bit case, but the value must
					// be boxed as short. For example, -1 is written as 0xFFFF.
					if (System.Convert.ToString(value).Contains('-'))
					{
						PrimitiveReader.PutUInt16Alt(writer, (ushort)(short)value);
					}
					else
					{
						PrimitiveReader.PutUInt16Alt(writer, System.Convert.ToUInt16(value));
					}
				}
				else if (format == StringResources.GetString(922893993))
				{
					PrimitiveReader.PutUInt16(writer, System.Convert.ToUInt16(value));
				}
				break;
			case 'T':
				if (format == StringResources.GetString(922927592))
				{
					PrimitiveReader.PutScaledDouble(writer, System.Convert.ToDouble(value));
				}
				break;
			}
			break;
		// Three-character keys branch on their first character and use direct unboxing, so the
		// boxed type must match exactly. 'B' needs a boxed ulong.
		case 3:
			switch (format[0])
			{
			case 'B':
				if (format == StringResources.GetString(922928138))
				{
					PrimitiveReader.PutUInt64(writer, (ulong)value);
				}
				break;
			case 'R':
				if (format == StringResources.GetString(922893643))
				{
					// The value must be a boxed uint. It is zero-extended to long, so 0xFFFFFFFF
					// is written as 4294967295 rather than as -1.
					PrimitiveReader.PutInt64(writer, (long)(uint)value);
				}
				break;
			}
			break;
		}
	}

	public static void WriteByFormatForward(WriteContext writer, object value, string format, int indent)
	{
		WriteTypedValue(writer, value, format, indent);
	}

	/// <summary>
	/// Unlike WriteByFormat, this uses plain unboxing casts, so a boxed int passed with the uint
	/// key throws InvalidCastException. Its one-character branch compares the full key and always
	/// calls PutByteChar.
	/// </summary>
	public static void WriteTypedValue(WriteContext writer, object value, string format, int indent)
	{
		if (format != null)
		{
			switch (format.Length)
			{
			case 2:
				switch (format[1])
				{
				case 'C':
					if (format == StringResources.GetString(922894083))
					{
						PrimitiveReader.PutChar(writer, (char)value);
					}
					break;
				case 'L':
					if (format == StringResources.GetString(922893828))
					{
						PrimitiveReader.PutUInt32(writer, (uint)value);
					}
					else if (format == StringResources.GetString(922894101))
					{
						PrimitiveReader.PutUInt32Alt(writer, (uint)value);
					}
					break;
				case 'B':
					if (format == StringResources.GetString(922928128))
					{
						PrimitiveReader.PutByteCharAlt(writer, (char)value);
					}
					break;
				case 'S':
					if (format == StringResources.GetString(922894110))
					{
						PrimitiveReader.PutUInt16Alt(writer, (ushort)value);
					}
					else if (format == StringResources.GetString(922893993))
					{
						PrimitiveReader.PutUInt16(writer, (ushort)value);
					}
					break;
				case 'D':
					if (format == StringResources.GetString(922894092))
					{
						PrimitiveReader.PutDouble(writer, (double)value);
					}
					break;
				}
				break;
			case 1:
				if (format == StringResources.GetString(923160805))
				{
					PrimitiveReader.PutByteChar(writer, (char)value);
				}
				break;
			case 3:
				if (format == StringResources.GetString(922928138))
				{
					PrimitiveReader.PutUInt64(writer, (ulong)value);
				}
				break;
			}
		}
		// The log line runs even when the key is null or matched nothing. It calls ToString on the
		// value, so a null value throws here.
		Log2.LogWriter3.Write(StringResources.GetString(922969148) + format + StringResources.GetString(922969134), value.ToString(), indent);
	}

	public static void WriteStringValue(WriteContext writer, string text, int indent)
	{
		// In both branches a null string ends up empty, and in strict mode through CloneString. As
		// a result, a null is written as zero characters rather than rejected.
		if (FeatureFlags.IsStrict() && text == null)
		{
			text = TextUtilities.CloneString(string.Empty);
		}
		if (text == null)
		{
			text = string.Empty;
		}
		PrimitiveReader.PutChars(writer, text.ToCharArray());
		Log2.LogWriter3.Write(StringResources.GetString(922969122), text, indent);
	}

	public static void WriteObjectArrayForward(WriteContext writer, object[] values, string format, int count, int indent)
	{
		WriteObjects(writer, values, format, count, indent);
	}

	public static void WriteRecordForward(WriteContext writer, Frame2 record, string format, int marker, int indent)
	{
		WriteRecord(writer, record, format, marker, indent);
	}

	/// <summary>
	/// Nothing is written or logged unless CanWrite approves the writer. StoreLimit is called
	/// before either branch.
	/// </summary>
	public static void WriteRecord(WriteContext writer, Frame2 record, string format, int marker, int indent)
	{
		if (FeatureFlags.CanWrite(writer))
		{
			TextUtilities.StoreLimit(writer);
			// A null record is still written, as a TaggedValue that carries only the marker
			// converted to a char, so the reader sees an entry in that position.
			if (record == null)
			{
				TaggedValue tag = new TaggedValue();
				tag.Marker = (char)marker;
				PrimitiveReader.PutTagged(writer, tag, true);
				Log2.LogWriter3.Write(StringResources.GetString(922969096), marker, indent);
				return;
			}
			PrimitiveReader.PutTagged(writer, record.Buffer, true);
			Log2.LogWriter3.Write(StringResources.GetString(922969061) + ObjectFactory.GetFormatTag() + StringResources.GetString(922969049) + indent.ToString() + StringResources.GetString(923228430), ObjectFactory.GetFormatArgs(record));
		}
	}

	public static void WriteIndexedRecord(WriteContext writer, Frame2 record, int index, int marker, int indent)
	{
		if (FeatureFlags.CanWrite(writer))
		{
			TextUtilities.StoreLimit(writer);
			if (record == null)
			{
				// Unlike WriteRecord, a null record here is written as a null tagged value, and
				// the marker goes only to the log. WriteRecordArray never reaches this branch,
				// because it skips null entries.
				PrimitiveReader.PutTagged(writer, null, true);
				Log2.LogWriter3.Write(StringResources.GetString(922969038), index, marker, indent);
				return;
			}
			PrimitiveReader.PutTagged(writer, record.Buffer, true);
			Log2.LogWriter3.Write(StringResources.GetString(922969004) + index.ToString() + StringResources.GetString(922968993) + ObjectFactory.GetFormatTag() + StringResources.GetString(922968983) + indent.ToString() + StringResources.GetString(923228430), ObjectFactory.GetFormatArgs(record));
		}
	}

	/// <summary>
	/// Nothing is written when count is zero or negative, or when the array is null. Null entries
	/// are skipped without leaving a placeholder, so the written indices can have gaps. For
	/// example, with entries A, null, C, only indices 0 and 2 are written.
	/// </summary>
	public static void WriteRecordArray(WriteContext writer, Frame2[] records, int count, int marker, int indent)
	{
		if (count > 0 && records != null)
		{
			ValidateArrayArgs(records, count);
			for (int i = 0; i < count; i++)
			{
				if (records[i] != null)
				{
					WriteIndexedRecord(writer, records[i], i, marker, indent);
				}
			}
		}
	}

	public static void WriteRecordArrayForward(WriteContext writer, Frame2[] records, int count, int marker, int indent)
	{
		WriteRecordArray(writer, records, count, marker, indent);
	}

	/// <summary>
	/// WriteRange and WriteRangeAlt log under the same key and differ only in which PrimitiveReader
	/// call encodes the range.
	/// </summary>
	public static void WriteRange(WriteContext writer, ScaledSample range, int indent)
	{
		PrimitiveReader.PutRange(writer, range);
		Log2.LogWriter3.Write(StringResources.GetString(922968971), range.Minimum, range.Maximum, indent);
	}

	public static void WriteRangeAlt(WriteContext writer, ScaledSample range, int indent)
	{
		PrimitiveReader.PutRangeAlt(writer, range);
		Log2.LogWriter3.Write(StringResources.GetString(922968971), range.Minimum, range.Maximum, indent);
	}

	/// <summary>
	/// Every element goes through the same key, and each one is written before its log line. A key
	/// that matches nothing still produces a log line but no data.
	/// </summary>
	public static void WriteObjects(WriteContext writer, object[] values, string format, int count, int indent)
	{
		if (count > 0 && values != null)
		{
			ValidateArrayArgs(values, count);
			for (int i = 0; i < count; i++)
			{
				WriteByFormat(writer, values[i], format, indent);
				// A null element is logged as an empty string.
				Log2.LogWriter3.Write(StringResources.GetString(922968937), (long)i, System.Convert.ToString(values[i]), format, indent);
			}
		}
	}

	/// <summary>
	/// The result is 64 when count exceeds 65280 or when values is null, since the two null tests
	/// together cover every count. Otherwise it is 0. For example, 65281 gives 64 and 65280 gives
	/// 0.
	/// </summary>
	public static int ValidateArrayArgs(object[] values, int count)
	{
		if (count > 65280 || (values == null && count != 0) || (values == null && count == 0))
		{
			return 64;
		}
		return 0;
	}

	public static void WriteStrings(WriteContext writer, string[] values, string format, int count, int indent)
	{
		if (count > 0 && values != null)
		{
			ValidateArrayArgs(values, count);
			for (int i = 0; i < count; i++)
			{
				// Strings go through the key only when the writer's version differs from its
				// target. When they match, versions below 26 write raw characters and log each
				// index, and 26 and above use the key.
				if (writer.Version != writer.TargetVersion)
				{
					WriteByFormat(writer, values[i], format, indent);
				}
				else if ((int)writer.Version < 26)
				{
					// On this path each element must be non-null, because ToCharArray is called on
					// it directly.
					PrimitiveReader.PutChars(writer, values[i].ToCharArray());
					Log2.LogWriter3.Write(StringResources.GetString(922968906), i, values[i], indent);
				}
				else
				{
					WriteByFormat(writer, values[i], format, indent);
				}
			}
			// StoreLimit runs once after the whole loop, not after each element.
			TextUtilities.StoreLimit(writer);
		}
	}

	/// <summary>
	/// Every WriteObject variant replaces the caller's indent with 0 and ends in WriteByFormat.
	/// </summary>
	public static void WriteObject(WriteContext writer, object value, string format, int indent)
	{
		WriteObjectCore(writer, value, format, 0);
	}

	public static void WriteObjectAlt(WriteContext writer, object value, string format, int indent)
	{
		WriteObjectCore(writer, value, format, 0);
	}

	public static void WriteObjectCore(WriteContext writer, object value, string format, int indent)
	{
		WriteByFormat(writer, value, format, 0);
	}

	public static void WriteBoxed(WriteContext writer, object value, string format, int indent)
	{
		WriteObjectCore(writer, value, format, 0);
	}

	public static void WriteAnyValue(WriteContext writer, object value, string format, int indent)
	{
		WriteObjectCore(writer, value, format, 0);
	}

	public static void WriteGenericValue(WriteContext writer, object value, string format, int indent)
	{
		WriteObjectCore(writer, value, format, 0);
	}

	public static void WriteHeader(WriteContext writer, WriteContext target, TextStyle2 style, int indent)
	{
		// The style is written in a single call. What follows here only logs it.
		PrimitiveReader.PutStyle(writer, target, style);
		Log2.LogWriter3.Write(StringResources.GetString(922968874), style.Size, indent);
		// The extra fields are logged only for versions 25 and above. Leading is a bit set: bit 1
		// adds the font name, and bit 2 adds the family. For example, a Leading of 3 logs both.
		if ((int)writer.Version >= 25)
		{
			// The logged indent is offset by 358, which is 420 minus 62.
			Log2.LogWriter3.Write(StringResources.GetString(922968837), style.Color, indent + 420 - 62);
			Log2.LogWriter3.Write(StringResources.GetString(922968802), style.Leading);
			if ((style.Leading & 1) != 0)
			{
				Log2.LogWriter3.Write(StringResources.GetString(922968770), style.FontName);
			}
			if ((style.Leading & 2) != 0)
			{
				Log2.LogWriter3.Write(StringResources.GetString(922968739), style.FontFamily);
			}
		}
	}

	/// <summary>
	/// A null record becomes a null tagged value. Unlike WriteRecord, there is no CanWrite check,
	/// no StoreLimit and no log line.
	/// </summary>
	public static void WriteOptionalRecord(WriteContext writer, Frame2 record, int index, int marker)
	{
		PrimitiveReader.PutTagged(writer, (record != null) ? record.Buffer : null, true);
	}

	/// <summary>
	/// X, Y and Z are written in that fixed order with PutDouble, so a reader must take them back
	/// in the same order.
	/// </summary>
	public static void WriteTriple(WriteContext writer, Vector33 vector, int indent)
	{
		PrimitiveReader.PutDouble(writer, vector.X);
		PrimitiveReader.PutDouble(writer, vector.Y);
		PrimitiveReader.PutDouble(writer, vector.Z);
		Log2.LogWriter3.Write(StringResources.GetString(922968704), vector.X, vector.Y, vector.Z, indent);
	}

	public static void WriteTripleAlt(WriteContext writer, Vector33 vector, int indent)
	{
		PrimitiveReader.PutDouble(writer, vector.X);
		PrimitiveReader.PutDouble(writer, vector.Y);
		PrimitiveReader.PutDouble(writer, vector.Z);
		Log2.LogWriter3.Write(StringResources.GetString(922968667), vector.X, vector.Y, vector.Z, indent);
	}

	/// <summary>
	/// The pair is written with PutDoubleAlt, unlike the triples, which use PutDouble.
	/// </summary>
	public static void WritePair(WriteContext writer, Point2D3 point, int indent)
	{
		PrimitiveReader.PutDoubleAlt(writer, point.X);
		PrimitiveReader.PutDoubleAlt(writer, point.Y);
		Log2.LogWriter3.Write(StringResources.GetString(922968628), point.X, point.Y, indent);
	}

	/// <summary>
	/// The first context is returned as is, and the second is not read.
	/// </summary>
	public static WriteContext SwapWriter(WriteContext first, WriteContext second)
	{
		WriteContext result = first;
		return result;
	}

	/// <summary>
	/// The terminator is always written first and the limit stored, and only a non-zero terminator
	/// leads on to Dispatch. A zero terminator writes the single byte and stops.
	/// </summary>
	public static void WriteFlagged(ObjectRecord header, WriteContext writer)
	{
		PrimitiveReader.PutByteChar(writer, header.Terminator);
		TextUtilities.StoreLimit(writer);
		if (header.Terminator != 0)
		{
			Dispatcher3.Dispatch(writer, header, writer);
		}
	}

	public static void Noop(WriteContext first, WriteContext second)
	{
	}

	/// <summary>
	/// Below version 26 the text goes to the given writer and is logged. From 26 on it goes to the
	/// fallback context instead, with no log line.
	/// </summary>
	public static void WriteStringTo(WriteContext writer, string text, WriteContext fallback, int indent)
	{
		if ((int)writer.Version < 26)
		{
			PrimitiveReader.PutText(writer, text);
			Log2.LogWriter3.Write(StringResources.GetString(922968596), text, indent);
			return;
		}
		PrimitiveReader.PutText(fallback, text);
	}
}
