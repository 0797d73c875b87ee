internal sealed partial class ChannelTableBuilder {
	// Methods
	public static void WriteCoordinates(WriteContext context, Vector33 vector, int code) {
		PrimitiveReader.WriteTriple(context, vector.X, vector.Y, vector.Z);
	}
	/// <summary>
	/// Each coordinate goes through CompareDoubles, with Y using code + 10, so the two results can
	/// be told apart; for code 40 the codes are 40 and 50.
	/// </summary>
	public static void ReportPosition(WriteContext context, Vector2d point, double expectedX, double expectedY, int code) {
		char resultX = CompareDoubles(context, point.X, expectedX, code);
		char resultY = CompareDoubles(context, point.Y, expectedY, code + 10);
		// When both comparisons return 3, only the coordinates and code are logged; any other pair
		// of results also logs both result characters as text.
		if (resultX == 3 && resultY == 3) {
			Log2.LogWriter3.Write(StringResources.GetString(922949333), point.X, point.Y, code);
		} else {
			Log2.LogWriter3.Write(StringResources.GetString(922949301), new object[] {
				point.X,
				point.Y,
				resultX.ToString(),
				resultY.ToString(),
				code
			});
		}
	}
	/// <summary>
	/// Same comparison and logging as the Vector2d overload above, for a Point2D3.
	/// </summary>
	public static void ReportPosition(WriteContext context, Point2D3 point, double expectedX, double expectedY, int code) {
		char resultX = CompareDoubles(context, point.X, expectedX, code);
		char resultY = CompareDoubles(context, point.Y, expectedY, code + 10);
		if (resultX == 3 && resultY == 3) {
			Log2.LogWriter3.Write(StringResources.GetString(922949333), point.X, point.Y, code);
		} else {
			Log2.LogWriter3.Write(StringResources.GetString(922949301), new object[] {
				point.X,
				point.Y,
				resultX.ToString(),
				resultY.ToString(),
				code
			});
		}
	}
	/// <summary>
	/// Compares each axis with its own code offset; for code 100 that is 100, 110 and 120. The
	/// comparison results are discarded, and the log line always prints the actual vector with the
	/// code.
	/// </summary>
	public static void WriteDifference(WriteContext context, Vector33 actual, Vector33 expected, int code) {
		CompareDoubles(context, actual.X, expected.X, code);
		CompareDoubles(context, actual.Y, expected.Y, code + 10);
		CompareDoubles(context, actual.Z, expected.Z, code + 20);
		Log2.LogWriter3.Write($"{StringResources.GetString(922949262)}{StringResources.GetString(922949252)}{actual.X}{StringResources.GetString(923163397)}{actual.Y}{StringResources.GetString(923163397)}{actual.Z}{StringResources.GetString(922949242)}{code}{StringResources.GetString(923228430)}");
	}
	public static bool IsAtMostTwo(uint value) {
		return value <= 2u;
	}
	public static void ShowMessage(WriteContext context, double value, string label, int code) {
		BlockEncoder.WriteDoubleAlt(context, value, StringResources.GetString(922894092), code);
	}
	public static void DumpRecord(WriteContext context, WriteContext source, TextStyle2 style, int code) {
		PrimitiveReader.WriteStyle(context, source, style);
		Log2.LogWriter3.Write(StringResources.GetString(922968874), style.Size, code);
		// Colour and leading are only logged from version 25 on. The colour code is shifted by
		// 358, so code 10 logs as 368.
		if ((int)context.Version >= 25) {
			Log2.LogWriter3.Write(StringResources.GetString(922968837), style.Color, code + 420 - 62);
			Log2.LogWriter3.Write(StringResources.GetString(922968802), style.Leading);
			// Bit 1 of Leading logs the font name and bit 2 logs the family; a value of 3 logs
			// both.
			if (System.Convert.ToBoolean(style.Leading & 1)) {
				Log2.LogWriter3.Write(StringResources.GetString(922968770), style.FontName);
			}
			if (System.Convert.ToBoolean(style.Leading & 2)) {
				Log2.LogWriter3.Write(StringResources.GetString(922968739), style.FontFamily);
			}
		}
	}
	public static void WriteIfNotNull(WriteContext context, string text, int code) {
		if (text != null) {
			PrimitiveReader.WriteText(context, text);
		}
	}
	public static void CopyBlock(WriteContext target, WriteContext source) {
		PrimitiveReader.Append(target, source);
	}
	/// <summary>
	/// Returns 0 without writing anything when the source version is below 21 or the kind is
	/// neither 0 nor 1. Only the kind 0 path can make the result non-zero, through
	/// DispatchOperation's flags.
	/// </summary>
	public static int ApplyTableEntry(SectionDescriptor section, WriteContext source, WriteContext target) {
		int result = 0;
		if (section.Kind == (SectionKind)1 && (int)source.Version >= 21) {
			// For kind 1 the frame record, the entry check and the final emit run in this order,
			// all against the target context.
			WriteRecord(target, section.Entries.Records.Frame, StringResources.GetString(922928119), 4, 330);
			CheckEntries(section, target, 4);
			EmitFinal(section, target, 3);
		} else if (section.Kind == 0 && (int)source.Version >= 21) {
			result |= DispatchOperation(source, target, section);
		}
		return result;
	}
	public static void WriteRecordField(WriteContext context, Frame2 frame, string label, int code, int index) {
		WriteRecordRef(context, frame, label, code, index);
	}
	public static void WriteNamedBlock(WriteContext context, string name, WriteContext block, int code) {
		WriteStringTo(context, name, block, code);
	}
	public static void WriteRealValue(WriteContext context, double value, string label, int code) {
		WriteDoubleAlt(context, value, label, code);
	}
	public static void WriteRealField(WriteContext context, double value, string label, int code) {
		WriteDoubleAlt(context, value, label, code);
	}
	public static void WriteChar2(WriteContext context, char value, string label, int code) {
		WriteCharAlt(context, value, label, code);
	}
	public static void WriteUShort(WriteContext context, ushort value, string label, int code) {
		WriteUInt16Alt(context, value, label, code);
	}
	public static void WriteBlockEntry(WriteContext context, WriteContext source, TextStyle2 style, int code) {
		WriteHeader(context, source, style, code);
	}
	public static void WriteCharLabel(WriteContext context, char value, string label, int code) {
		WriteChar(context, value, label, code);
	}
	/// <summary>
	/// The version is lowered or raised only for the call and is then restored, so the caller's
	/// context keeps its own version afterwards.
	/// </summary>
	public static void WriteRecordCompat(WriteContext context, WriteContext source, TextStyle2 style, int code) {
		FormatVersion savedVersion = context.Version;
		if ((int)context.Version < 25) {
			context.Version = FormatVersion.Release2004;
		}
		DumpRecord(context, source, style, code);
		context.Version = savedVersion;
	}
	public static void WriteObject(WriteContext context, object value, string label, int code) {
		WriteTagged(context, value, label, code);
	}
	public static void WriteObjectRecord(WriteContext context, object value, string label, int code) {
		WriteObjectL(context, value, label, code);
	}
	public static void WriteObjectItem(WriteContext context, object value, string label, int code) {
		WriteTagged(context, value, label, code);
	}
	public static int WriteEntries(WriteContext context, SectionDescriptor section, Point2D3[] points, uint count, int code) {
		// CheckCount receives the array by reference and may replace it before the loop indexes
		// into it.
		ServiceResolver.CheckCount(context, ref points, 32, count, section);
		// A zero count writes nothing and returns 64; otherwise every one of the count points is
		// written and 0 is returned.
		if (count > 0u) {
			for (uint i = 0u; i < count; i++) {
				WritePairDouble(context, points[(int)i], code);
			}
		} else {
			return 64;
		}
		return 0;
	}
	public static void WriteNamedSection(WriteContext context, string name, WriteContext block, int code) {
		WriteStringTo(context, name, block, code);
	}
	public static void WriteValueArray(WriteContext context, object[] values, string label, int code, int count) {
		WriteObjectItems(context, values, label, code, count);
	}
	public static void WriteBlockCompat(WriteContext context, WriteContext source, TextStyle2 style, int code) {
		FormatVersion savedVersion = context.Version;
		if ((int)context.Version < 25) {
			context.Version = FormatVersion.Release2004;
		}
		WriteHeader(context, source, style, code);
		context.Version = savedVersion;
	}
	public static void WriteObjectMarker(WriteContext context, object value, string label, int code) {
		WriteObjectM(context, value, label, code);
	}
	public static void WriteObjectTag(WriteContext context, object value, string label, int code) {
		WriteObjectN(context, value, label, code);
	}
	public static void WriteObjectLabel(WriteContext context, object value, string label, int code) {
		LogObjectValue(context, value, label, code);
	}
	public static bool HasPendingFlag(WriteContext context, FontFile file) {
		// True when the status is negative or bit 64 of Height is set; either condition alone is
		// enough.
		return (int)context.Status < 0 || (file.Height & 64) != 0;
	}
	public static bool IsNegativeState(WriteContext context) {
		return (int)context.Status < 0;
	}
	/// <summary>
	/// All work is limited to versions 21 through 24; other versions leave the file and context
	/// untouched and still return 0.
	/// </summary>
	public static int ReadHeader(FontFile file, WriteContext context) {
		int result = 0;
		char[] key = null;
		if ((int)file.CharMap.Version >= 21 && (int)file.CharMap.Version < 25 && file.CharMap.SectionCount > 3u) {
			file.CharMap.Blocks[3].Code = 3;
			// Block 3 gets its position handle only when a thumbnail is present; with a zero data
			// size, just its code is set.
			if (file.Thumbnail.DataSize != 0) {
				file.CharMap.Blocks[3].Handle = (ulong)context.Position;
				file.CharMap.Blocks[3].Flags = 53u;
				result |= BlockFlags.WriteBlock(context, file);
			}
		}
		if ((int)file.CharMap.Version >= 21 && (int)file.CharMap.Version < 25) {
			FontFile.LookupTable lookup = file.LookupData;
			long start = 0L;
			key = System.Array.ConvertAll(CodeTables.GetKeyBytes((CodeTables.KeyIndex)7), (byte value) => (char)value);
			PrimitiveReader.WriteChars(context, key);
			// The position after the opening key is the base for the header fields. Timestamp and
			// DataOffset both hold start minus 16, and the timestamp is masked to 32 bits.
			start = context.Position;
			file.LookupData.Timestamp = (uint)(start - 16 & 0xFFFFFFFFu);
			file.Header.DataOffset = (ulong)(start - 16);
			// FindIndex returns the slot count's array length when no match exists, so this is
			// non-zero unless slot 4 sits at index 0. When section 4 has no low value, block 4 and
			// the lookup section are zeroed together.
			if (lookup.Sections[4].LowValue == 0 && FindIndex(Slots, (ushort)file.CharMap.SectionCount, (CacheSlot)4) != 0) {
				file.CharMap.Blocks[4].Code = lookup.Sections[4].Key = (char)4;
				file.CharMap.Blocks[4].Handle = lookup.Sections[4].LowValue = 0u;
				file.CharMap.Blocks[4].Flags = lookup.Sections[4].HighValue = 0u;
			}
			// Only a fresh lookup, with no sequence and no sections, gets a version string and
			// signature. Six name characters are copied into seven, trailing NULs are trimmed, and
			// up to seven characters go into an 11-character buffer whose last four are NUL.
			if (lookup.Sequence == 0 && lookup.SectionCount == 0) {
				char[] versionChars = new char[7];
				TextUtilities.CopyChars(CodeTables.NameTable[(int)file.CharMap.Version].ToCharArray(), versionChars, 6);
				string text = new string(versionChars).Trim(default(char));
				lookup.Version = new char[11];
				System.Array.Copy(text.ToCharArray(), 0, lookup.Version, 0, global::System.Math.Min(text.Length, 7));
				for (uint i = 7u; i < 11u; i++) {
					lookup.Version[i] = '\0';
				}
				lookup.Signature = 10994768627884785697uL;
			}
			lookup.Revision = file.CharMap.Revision;
			lookup.CodePage = file.CharMap.CodePage;
			// Packs the high release byte above the low one; a ReleaseHigh of 1 and a Release of 2
			// give 258.
			lookup.Release = (ushort)((file.CharMap.ReleaseHigh << 8) | file.CharMap.Release);
			lookup.Flags = file.CharMap.Flags;
			// The section count is clamped to 6, so the copy loop below fills at most indices 0 to
			// 5 even though its bound allows 7.
			if (file.CharMap.Sections > 6) {
				file.CharMap.Sections = 6u;
			}
			for (uint i = 0u; i < global::System.Math.Min(file.CharMap.Sections, 7u); i++) {
				lookup.Sections[i].Key = (char)file.CharMap.Blocks[i].Code;
				lookup.Sections[i].LowValue = (uint)file.CharMap.Blocks[i].Handle;
				lookup.Sections[i].HighValue = file.CharMap.Blocks[i].Flags;
			}
			// A zero marker is replaced by 14 before the channel table is built from the lookup.
			if (lookup.Marker == 0) {
				lookup.Marker = 14;
			}
			BuildChannelTable(file, lookup);
			ExecuteSave(context, file);
			// The sequence is the length from 16 bytes before start to the current end, masked to
			// 32 bits. It is written back after the save so it covers the saved data.
			file.LookupData.Sequence = (uint)(context.Position - start + 16 & 0xFFFFFFFFu);
			// Stays at the end of the header data so the checksum over the header, from the offset
			// recorded before the save ran, follows it, with 0 as the initial value and 49345 as the seed.
			BlockEncoder.Seek(context, context.Position);
			PrimitiveReader.WriteCrc(context, 0u, start, 49345);
			// Only versions in the Release14 to Release2000 range get the low 32 bits of the
			// signature written after the checksum.
			if (CodeTables.IsWithinRange(FormatVersion.Release14, FormatVersion.Release2000, context)) {
				BlockEncoder.WriteFixedUInt32(context, (uint)lookup.Signature, StringResources.GetString(922893643), 0);
			}
			key = System.Array.ConvertAll(CodeTables.GetKeyBytes((CodeTables.KeyIndex)8), (byte value) => (char)value);
			PrimitiveReader.WriteChars(context, key);
		}
		return 0;
	}
	private static int ExecuteSave(WriteContext context, FontFile file) {
		// The validation gets both the live context and a copy made before any writing.
		WriteContext copy = new WriteContext(context);
		FontFile.LookupTable lookup = file.LookupData;
		SectionDescriptor section = new SectionDescriptor();
		section.Title = StringResources.GetString(922942274);
		int result = 0;
		// A missing stream or a zero length returns 1 before any validation; otherwise the result
		// is 0.
		if (context.Stream == null || context.Length == 0) {
			return 1;
		}
		RecordSerializer2.ValidateMessage(context, copy, file, lookup, section);
		return result;
	}
	/// <summary>
	/// Linear search over the first count slots, returning the first matching index. With no match
	/// it returns slots.Length, so count must not exceed the array length.
	/// </summary>
	private static uint FindIndex(CacheSlot[] slots, ushort count, CacheSlot target) {
		for (uint i = 0u; i < count; i++) {
			if (slots[i] == target) {
				return i;
			}
		}
		return (uint)slots.Length;
	}
}
