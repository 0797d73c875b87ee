/*
 * Static helpers for reading and writing DWG-style object data: six public bool switches,
 * capability checks that return constants, version gates on a WriteContext's RightTree or
 * LeftTree, and many thin wrappers. The wrappers forward to Emitter, BlockEncoder, ServiceResolver
 * and PrimitiveReader, often with fixed type-name strings or dropped arguments. The methods with
 * their own logic pick a layout by FormatVersion (ReadEntityData, its two writers,
 * CopyObjectHeader), round bit counts up to whole bytes for handle data, check array sizes before
 * reading, or raise the version for a single call and restore it. Of the six switches, only
 * TraceEnabled is read here.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class FeatureFlags
{
	public static bool TraceEnabled;

	public static bool SkipChecks;

	public static bool IsPreview;

	public static bool AllowPartial;

	public static bool StrictMode;

	public static bool VerboseOutput;

	/// <summary>
	/// Reverses the eight bytes by masking each one and shifting it to the mirrored position, e.g.
	/// 0x0102030405060708 becomes 0x0807060504030201; applying it twice returns the input.
	/// </summary>
	public static ulong SwapUInt64Bytes(ulong value)
	{
		return (value & 0xFF00000000000000uL) >> 56 | (value & 0xFF000000000000uL) >> 40 | (value & 0xFF0000000000uL) >> 24 | (value & 0xFF00000000uL) >> 8 | (value & 0xFF000000uL) << 8 | (value & 0xFF0000uL) << 24 | (value & 0xFF00uL) << 40 | (value & 0xFFuL) << 56;
	}

	/// <summary>
	/// This and the other parameterless Can and Is checks in this class return false, so any caller
	/// branch gated on them always sees the same answer.
	/// </summary>
	public static bool CanWriteHandles()
	{
		return false;
	}

	public static bool CanWriteLayers()
	{
		return false;
	}

	public static bool CanWriteBlocks()
	{
		return false;
	}

	public static bool CanWriteStyles()
	{
		return false;
	}

	/// <summary>
	/// Despite the flag names, these three only forward comparisons of the writer's version against
	/// the given FormatVersion values.
	/// </summary>
	public static bool HasEntityFlag(FormatVersion version, WriteContext writer)
	{
		return ServiceResolver.IsAtLeast(version, writer);
	}

	public static bool HasObjectFlag(FormatVersion version, WriteContext writer)
	{
		return CodeTables.IsAtOrAbove(version, writer);
	}

	public static bool HasEntityFlagPair(FormatVersion first, FormatVersion second, WriteContext writer)
	{
		return ServiceResolver.IsBetween(first, second, writer);
	}

	public static bool CanSkipEntity()
	{
		return false;
	}

	/// <summary>
	/// Returns true for every writer and font; neither argument is read.
	/// </summary>
	public static bool IsLayerWritable(WriteContext writer, FontFile font)
	{
		return true;
	}

	public static bool IsLayerExcluded()
	{
		return false;
	}

	/// <summary>
	/// True when RightTree is non-zero and below BlockEncoder.ReadCount, or when the font's Height
	/// has OptionFlags.Bit64 set. A zero RightTree can pass only through the font bit.
	/// </summary>
	public static bool IsLayerSupported(WriteContext writer, FontFile font)
	{
		if ((int)writer.RightTree != 0 && (int)writer.RightTree < BlockEncoder.ReadCount)
		{
			return true;
		}
		if ((font.Height & OptionFlags.Bit64) != 0)
		{
			return true;
		}
		return false;
	}

	public static bool IsVersionLegacy()
	{
		return false;
	}

	/// <summary>
	/// For any non-zero RightTree, this method and IsVersion21OrLater give opposite answers (20
	/// passes here, 21 passes there). Zero fails both, and the font is not read.
	/// </summary>
	public static bool IsVersionSupported(WriteContext writer, FontFile font)
	{
		if ((int)writer.RightTree != 0 && (int)writer.RightTree < 21)
		{
			return true;
		}
		return false;
	}

	public static bool CanWriteRecords()
	{
		return false;
	}

	public static bool CanWriteTables()
	{
		return false;
	}

	public static bool CanWriteObjects()
	{
		return false;
	}

	public static bool CanWriteAttributes()
	{
		return false;
	}

	public static bool IsVersion21OrLater(WriteContext writer)
	{
		if ((int)writer.RightTree != 0 && (int)writer.RightTree >= 21)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The code argument is dropped; only flags reaches Emitter.mnr.
	/// </summary>
	public static void WriteMessageLine(string key, string text, WriteContext writer, int code, int flags)
	{
		Emitter.mnr(key, text, writer, flags);
	}

	public static void WriteFieldLine(WriteContext writer, string text, WriteContext target, int code)
	{
		BlockEncoder.WriteStringTo(writer, text, target, code);
	}

	public static void WriteFormattedText(string key, string text, WriteContext writer, int code, int flags)
	{
		Emitter.mod(key, text, writer, code, flags);
	}

	/// <summary>
	/// Unlike WriteFormattedText, this passes flags in the position where that method passes code,
	/// and 0 in the last position.
	/// </summary>
	public static void WriteFormattedTextDefault(string key, string text, WriteContext writer, int code, int flags)
	{
		Emitter.mod(key, text, writer, flags, 0);
	}

	public static void WriteCharBuffer(WriteContext writer, char[] chars, int length, int code)
	{
		BlockEncoder.WriteCharBuffer(writer, chars, length, code);
	}

	public static void WriteUShortField(string key, ushort value, WriteContext writer, int code)
	{
		Emitter.mog(key, value, writer, code);
	}

	/// <summary>
	/// The name argument is not used; a fixed type string from StringResources is passed instead.
	/// WriteUIntValue below also drops code and passes 0.
	/// </summary>
	public static void WriteUShortValue(WriteContext writer, ushort value, string name, int code)
	{
		BlockEncoder.WriteUInt16Alt(writer, value, StringResources.GetString(922894110), code);
	}

	public static void WriteUIntField(string key, uint value, WriteContext writer, int code)
	{
		Emitter.moh(key, value, writer, code);
	}

	public static void WriteIntField(string key, int value, WriteContext writer, int code)
	{
		Emitter.moi(key, value, writer, code);
	}

	/// <summary>
	/// Makes the same Emitter.moh call as WriteUIntField and WriteUIntCode.
	/// </summary>
	public static void WriteUIntHexField(string key, uint value, WriteContext writer, int code)
	{
		Emitter.moh(key, value, writer, code);
	}

	public static void WriteUIntValue(WriteContext writer, uint value, string name, int code)
	{
		BlockEncoder.WriteUInt32Alt(writer, value, StringResources.GetString(922894101), 0);
	}

	public static void WriteShortField(string key, short value, WriteContext writer, int code)
	{
		Emitter.mog(key, value, writer, code);
	}

	public static void WriteUShortCode(string key, ushort value, WriteContext writer, int code)
	{
		Emitter.mog(key, value, writer, code);
	}

	public static void WriteDoubleField(string key, double value, WriteContext writer, int code)
	{
		Emitter.mpr(writer, key, value, code);
	}

	public static void WriteDoubleValue(WriteContext writer, double value, int flags)
	{
		BlockEncoder.WriteDoubleAlt(writer, value, StringResources.GetString(922894092), flags);
	}

	public static void WriteUIntCode(string key, uint value, WriteContext writer, int code)
	{
		Emitter.moh(key, value, writer, code);
	}

	public static void WriteCharField(string key, char value, WriteContext writer, int code)
	{
		Emitter.moe(key, value, writer, code);
	}

	public static void WriteCharValue(WriteContext writer, char value, string name, int code)
	{
		BlockEncoder.WriteChar(writer, value, StringResources.GetString(922894083), code);
	}

	public static void WriteUShortCodeField(string key, ushort value, WriteContext writer, int code)
	{
		Emitter.moc(key, value, writer, code);
	}

	public static void WriteUIntAddress(string key, uint value, WriteContext writer, int code)
	{
		Emitter.mof(key, value, writer, code);
	}

	/// <summary>
	/// Versions before Release2007 copy the buffer end and first character position from source to
	/// target. Release13 and later then run the three ServiceResolver calls with codes 4 and 3 on
	/// the target, so versions from Release13 up to but not including Release2007 get both steps,
	/// in that order.
	/// </summary>
	public static void CopyObjectHeader(ObjectRecord obj, WriteContext source, WriteContext target, FontFile font, ref Frame2 frame)
	{
		if (ServiceResolver.IsBefore(FormatVersion.Release2007, source))
		{
			target.BufferEnd = source.BufferEnd;
			target.FirstChar = source.FirstChar;
		}
		if (ServiceResolver.IsAtLeast(FormatVersion.Release13, source))
		{
			ServiceResolver.qsm(target, 4, font, obj, ref frame, 0);
			ServiceResolver.qsn(4, obj, target, font);
			ServiceResolver.qss(target, 3, font, obj, ref frame);
		}
	}

	/// <summary>
	/// Reads one entry whose layout depends on the format version; a qrw call on reader ends both
	/// branches.
	/// </summary>
	public static void ReadEntityData(ObjectRecord obj, WriteContext reader, WriteContext handleReader, WriteContext stringReader, FontFile font, ref ExtendedItem item)
	{
		if (ServiceResolver.IsBefore(FormatVersion.Release13, reader))
		{
			// Before Release13, the 16-bit code is read typed for layers and through qru with a
			// fixed type name for other kinds, followed by a 32-character Note and the Shift
			// value.
			if (obj.Kind == ObjectType.DWG_TYPE_LAYER)
			{
				ServiceResolver.ReadUShortTyped(reader, ref item.Code16, 0);
			}
			else
			{
				item.Code16 = (ushort)ServiceResolver.qru(reader, StringResources.GetString(922894110));
			}
			ServiceResolver.ReadStringField(reader, obj, 32u, ref item.Note, 0);
			ServiceResolver.ReadUShortTyped(reader, ref item.Shift, 0);
		}
		else
		{
			// From Release13 on, the note comes through the string reader. Up to Release2004,
			// Kind, Code16b and Flag are read separately. Later versions store no Kind or Flag:
			// Kind is set to 1, and Flag is set to 1 only when Code16b is 256, otherwise keeping
			// its earlier value.
			ServiceResolver.qrv(reader, ref item.Note, obj, stringReader, 0);
			if (ServiceResolver.IsAtMost(FormatVersion.Release2004, reader))
			{
				ServiceResolver.ReadCharCode(reader, ref item.Kind, 0);
				ServiceResolver.ReadUShortField(reader, ref item.Code16b, 0);
				ServiceResolver.ReadCharCode(reader, ref item.Flag, 0);
			}
			else
			{
				item.Kind = Convert.ToChar(1);
				ServiceResolver.ReadUShortField(reader, ref item.Code16b, 0);
				if (item.Code16b == 256)
				{
					item.Flag = Convert.ToChar(1);
				}
			}
			// Detail is read from the handle reader with code 5 before the two bits are folded in.
			ServiceResolver.qsk(handleReader, 5, font, obj, ref item.Detail, 0);
			// ORs Flag shifted left by 4 and Kind shifted left by 6 into Code16, leaving its other
			// bits; e.g. Kind 1 and Flag 1 add 0x10 | 0x40 = 0x50.
			item.Code16 |= Convert.ToUInt16(item.Flag << 4 | item.Kind << 6);
		}
		ServiceResolver.qrw(reader);
	}

	/// <summary>
	/// Mirrors ReadEntityData field by field through Emitter. Because item is passed by ref, it
	/// also sets Kind, possibly sets Flag, and ORs both into Code16 in the caller's copy, just as
	/// the reader does.
	/// </summary>
	public static void WriteEntityData(ObjectRecord obj, WriteContext writer, WriteContext handleWriter, FontFile font, ref ExtendedItem item)
	{
		if (ServiceResolver.IsBefore(FormatVersion.Release13, writer))
		{
			if (obj.Kind == ObjectType.DWG_TYPE_LAYER)
			{
				Emitter.moc(StringResources.GetString(922894074), item.Code16, writer, 70);
			}
			else
			{
				Emitter.mob(StringResources.GetString(922894074), item.Code16, writer, StringResources.GetString(922894110), 70);
			}
			WriteFormattedTextDefault(StringResources.GetString(923145239), item.Note, writer, 2, 0);
			Emitter.moc(StringResources.GetString(923227830), item.Shift, writer, 0);
		}
		else
		{
			Emitter.mnr(StringResources.GetString(923145239), item.Note, writer, 2);
			if (ServiceResolver.IsAtMost(FormatVersion.Release2004, writer))
			{
				Emitter.mok(StringResources.GetString(922894063), item.Kind, writer, 0);
				Emitter.mog(StringResources.GetString(922894045), item.Code16b, writer, 0);
				Emitter.mok(StringResources.GetString(922894022), item.Flag, writer, 0);
			}
			else
			{
				item.Kind = Convert.ToChar(1);
				Emitter.mog(StringResources.GetString(922894045), item.Code16b, writer, 0);
				if (item.Code16b == 256)
				{
					item.Flag = Convert.ToChar(1);
				}
			}
			Emitter.mna(writer, item.Detail, StringResources.GetString(922894004), 5, 0);
			item.Code16 |= Convert.ToUInt16(item.Flag << 4 | item.Kind << 6);
		}
		ServiceResolver.qrw(writer);
	}

	/// <summary>
	/// Same layout as WriteEntityData, but written through BlockEncoder, with the note written as a
	/// 32-character buffer before Release13 and Detail sent to handleWriter. Unlike the other two
	/// methods, it leaves Code16 unchanged.
	/// </summary>
	public static void WriteEntityDataText(ObjectRecord obj, WriteContext writer, WriteContext handleWriter, FontFile font, ref ExtendedItem item)
	{
		if (ServiceResolver.IsBefore(FormatVersion.Release13, writer))
		{
			if (obj.Kind == ObjectType.DWG_TYPE_LAYER)
			{
				BlockEncoder.WriteUInt16(writer, item.Code16, StringResources.GetString(922893993), 70);
			}
			else
			{
				BlockEncoder.WriteObjectCore(writer, item.Code16, StringResources.GetString(922894110), 0);
			}
			WriteCharBuffer(writer, item.Note.ToCharArray(), 32, 0);
			BlockEncoder.WriteUInt16(writer, item.Shift, StringResources.GetString(922893993), 0);
		}
		else
		{
			BlockEncoder.WriteStringTo(writer, item.Note, null, 2);
			if (ServiceResolver.IsAtMost(FormatVersion.Release2004, writer))
			{
				BlockEncoder.WriteCharAlt(writer, item.Kind, StringResources.GetString(923160805), 0);
				BlockEncoder.WriteUInt16Alt(writer, item.Code16b, StringResources.GetString(922894110), 0);
				BlockEncoder.WriteCharAlt(writer, item.Flag, StringResources.GetString(923160805), 0);
			}
			else
			{
				item.Kind = Convert.ToChar(1);
				BlockEncoder.WriteUInt16Alt(writer, item.Code16b, StringResources.GetString(922894110), 0);
				if (item.Code16b == 256)
				{
					item.Flag = Convert.ToChar(1);
				}
			}
			BlockEncoder.WriteRecordForward(handleWriter, item.Detail, StringResources.GetString(922894004), 5, 0);
		}
		ServiceResolver.qrw(writer);
	}

	/// <summary>
	/// Marshal.SizeOf of a uint is 4, so the third test holds and this returns true for every
	/// input; limit is read only by the first two tests.
	/// </summary>
	public static bool IsWithinRange(uint value, int limit)
	{
		if ((Marshal.SizeOf(value) == 1 && limit <= 255) || (Marshal.SizeOf(value) == 2 && limit <= 65535) || Marshal.SizeOf(value) >= 4)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns 64 when value exceeds limit and 0 otherwise. The uint and int are compared as long,
	/// so 300 against 255 gives 64, 255 against 255 gives 0, and a limit of -1 gives 64 even for a
	/// value of 0.
	/// </summary>
	public static int ClampValue(uint value, int limit)
	{
		if (IsWithinRange(value, limit) && value > limit)
		{
			value = 0u;
			return 64;
		}
		return 0;
	}

	public static void WriteFormattedMessage(string key, string text, WriteContext writer, int code)
	{
		Emitter.mod(key, text, writer, code, 0);
	}

	/// <summary>
	/// Drops code and passes 0.
	/// </summary>
	public static void ReadStringField(ref string text, int length, WriteContext reader, int code)
	{
		ReadStringValue(ref text, length, reader, 0);
	}

	public static void WriteCharArrayField(WriteContext writer, char[] chars, int length, int code)
	{
		BlockEncoder.WriteCharBuffer(writer, chars, length, code);
	}

	/// <summary>
	/// In every version, the caller gets back the text PrimitiveReader.rmt returns for length read
	/// as a uint.
	/// </summary>
	public static void ReadStringValue(ref string text, int length, WriteContext reader, int code)
	{
		if (ServiceResolver.IsAtLeast(FormatVersion.Release13, reader))
		{
			text = null;
		}
		text = PrimitiveReader.rmt(reader, (uint)length);
	}

	/// <summary>
	/// Rounds the bit count in Version up to whole bytes, e.g. 13 bits is 1 byte with a remainder
	/// of 5, so 2 bytes. It then writes a labelled bit count and that many bytes of Label.
	/// </summary>
	public static void WriteHandleReference(WriteContext writer, ObjectRecord obj)
	{
		uint byteCount = obj.Version / 8u;
		if ((obj.Version & 7u) != 0u)
		{
			byteCount++;
		}
		Emitter.mmq(writer, StringResources.GetString(922893984));
		Emitter.mmh(obj.Version, writer, 0);
		Emitter.mmq(writer, StringResources.GetString(922893961));
		Emitter.mml(obj.Label, (int)byteCount, writer, 0);
	}

	public static void WriteObjectTrace(WriteContext writer, ObjectRecord obj)
	{
		// Copies the remaining bits only while the static TraceEnabled switch is on.
		if (TraceEnabled)
		{
			DwgReader.CopyRemainingBits(writer, obj);
		}
		CanWriteStyles();
	}

	public static bool WriteHandleBytes(WriteContext writer, ObjectRecord obj)
	{
		FontFile font = obj.Owner;
		// Writes only when the two CharMap fields match, Label is set and Version is non-zero, and
		// returns whether anything was written.
		if (font.CharMap.dje_zSSJR9MXT_ejd == font.CharMap.dje_zGBEFT5XBRRTX6UQ_ejd && obj.Label != null && obj.Version != 0)
		{
			uint byteCount = obj.Version / 8;
			uint remainingBits = obj.Version & 7;
			if (remainingBits > 0)
			{
				byteCount++;
			}
			PrimitiveReader.rno(writer, obj.Label.ToCharArray(), byteCount);
			// With leftover bits, remainingBits - 8u wraps in uint and the default unchecked int
			// cast yields the negative difference, e.g. 5 leftover bits pass -3 to rlk.
			if (remainingBits > 0)
			{
				PrimitiveReader.rlk(writer, (int)(remainingBits - 8u));
			}
			return true;
		}
		return false;
	}

	public static void ResetState()
	{
	}

	/// <summary>
	/// Reads nothing but the owner and returns 0, so CombineFlags returns flags unchanged.
	/// </summary>
	public static int ProcessRecord(ShaderParams parameters, WriteContext writer, WriteContext handleWriter, WriteContext stringWriter, ObjectRecord obj)
	{
		_ = obj.Owner;
		return 0;
	}

	public static int CombineFlags(int flags, ShaderParams parameters, WriteContext writer, WriteContext handleWriter, WriteContext stringWriter, ObjectRecord obj)
	{
		return flags |= ProcessRecord(parameters, writer, handleWriter, stringWriter, obj);
	}

	/// <summary>
	/// Both masks AND the given mask with one ChannelData field, so only bits set in both survive,
	/// e.g. 0b1100 &amp; 0b1010 = 0b1000.
	/// </summary>
	public static int MaskFlagsA(ChannelData data, int mask)
	{
		return data.dje_zZKMPRLWWWCB3P42_ejd & mask;
	}

	public static int MaskFlagsB(ChannelData data, int mask)
	{
		return data.dje_zX2BEUYHU986DG6Z_ejd & mask;
	}

	public static void WriteMessageCompat(WriteContext writer, WriteContext stringWriter, string name, int code)
	{
		WriteVersionAware(writer, stringWriter, name, code);
	}

	/// <summary>
	/// LeftTree values below 26 send the name to the main writer; values of 26 and above send it to
	/// stringWriter.
	/// </summary>
	public static void WriteVersionAware(WriteContext writer, WriteContext stringWriter, string name, int code)
	{
		if ((int)writer.LeftTree < 26)
		{
			PrimitiveReader.rnw(writer, name);
		}
		else
		{
			PrimitiveReader.rnw(stringWriter, name);
		}
	}

	public static void WriteDoubleMessage(WriteContext writer, string key, double value, int code)
	{
		Emitter.mpr(writer, key, value, code);
	}

	public static void WriteDoubleMessageForward(WriteContext writer, string key, double value, int code)
	{
		WriteDoubleFormatted(writer, key, value, code);
	}

	/// <summary>
	/// Writes the key, then the value formatted with a fixed format string; code is not used.
	/// </summary>
	public static void WriteDoubleFormatted(WriteContext writer, string key, double value, int code)
	{
		Emitter.mmq(writer, key);
		Emitter.mmk(value.ToString(StringResources.GetString(922885557)), writer);
	}

	public static void WriteIntMessage(WriteContext writer, string key, int flags)
	{
		BlockEncoder.WriteOptionalString(writer, key, flags);
	}

	public static void ReadUIntValue(WriteContext reader, ref uint value, string name, int code)
	{
		ReadUIntConvert(reader, ref value, name, code);
	}

	/// <summary>
	/// Convert.ToUInt32 range-checks the value from rlr, so an out-of-range number throws
	/// OverflowException instead of wrapping; name and code are not used.
	/// </summary>
	public static void ReadUIntConvert(WriteContext reader, ref uint value, string name, int code)
	{
		value = Convert.ToUInt32(PrimitiveReader.rlr(reader));
	}

	/// <summary>
	/// The unboxing cast needs the boxed value to be exactly a uint. Any other boxed type throws
	/// InvalidCastException, and a null buffer throws NullReferenceException. The ulong and ushort
	/// readers below follow the same rule for their own types.
	/// </summary>
	public static void ReadUIntField(WriteContext reader, ref uint value, string name, int code)
	{
		object buffer = null;
		ServiceResolver.ReadTypedField(reader, ref buffer, name, code);
		value = (uint)buffer;
	}

	public static void ReadULongField(WriteContext reader, ref ulong value, string name, int code)
	{
		object buffer = null;
		ServiceResolver.ReadTypedField(reader, ref buffer, name, code);
		value = (ulong)buffer;
	}

	public static void ReadUShortField(WriteContext reader, ref ushort value, string name, int code)
	{
		object buffer = null;
		ServiceResolver.ReadTypedField(reader, ref buffer, name, code);
		value = (ushort)buffer;
	}

	/// <summary>
	/// A zero count returns 0 and leaves values untouched. Otherwise the size check runs first; if
	/// it passes, a new array of count elements replaces values and is filled one element at a
	/// time. A failed check returns 64.
	/// </summary>
	public static int ReadULongArray(WriteContext reader, ref ulong[] values, string name, uint count, string typeName, int code, ObjectRecord obj)
	{
		if (count > 0)
		{
			if (CheckULongArraySize(ref values, typeName, count, reader, obj) == 0)
			{
				values = new ulong[count];
				uint num = count;
				for (uint i = 0u; i < num; i++)
				{
					ServiceResolver.ReadUInt64Named(reader, ref values[i], name, typeName, code);
				}
			}
			else
			{
				return 64;
			}
		}
		return 0;
	}

	public static int CheckULongArraySize(ref ulong[] values, string typeName, uint count, WriteContext reader, ObjectRecord obj)
	{
		// Fails when count alone, or count times the element size looked up for typeName, exceeds
		// the limit from qsp; e.g. 10 elements of size 8 need 80 to fit. On failure, any existing
		// array is set to null.
		if (count > ServiceResolver.qsp(reader, obj) || count * ServiceResolver.LookupChar(typeName) > ServiceResolver.qsp(reader, obj))
		{
			if (values != null)
			{
				values = null;
			}
			return 64;
		}
		return 0;
	}

	/// <summary>
	/// Loops up to count rather than values.Length, so count must not exceed the array length.
	/// Values above uint.MaxValue are passed as ulong, and the rest are narrowed to uint.
	/// </summary>
	public static void WriteULongArray(WriteContext writer, ulong[] values, string key, uint count, int code)
	{
		if (count != 0 && values != null)
		{
			uint num = count;
			for (uint i = 0u; i < num; i++)
			{
				if (values[i] > uint.MaxValue)
				{
					Emitter.mqw(key, values[i], writer, code);
				}
				else
				{
					Emitter.mqw(key, (uint)values[i], writer, code);
				}
			}
		}
	}

	public static void WriteUIntMessage(string key, uint value, WriteContext writer, int code)
	{
		Emitter.mof(key, value, writer, code);
	}

	public static void WriteULongField(string key, ulong value, WriteContext writer, int code)
	{
		Emitter.mol(key, value, writer, code);
	}

	/// <summary>
	/// A LeftTree below 25 is raised to Release2004 for the mmx call only, then the caller's
	/// version is restored. WriteTextDirect does the same around mrm.
	/// </summary>
	public static void WriteTextAdjusted(WriteContext writer, string key, TextStyle2 style, int code)
	{
		FormatVersion version = writer.LeftTree;
		if ((int)writer.LeftTree < 25)
		{
			writer.LeftTree = FormatVersion.Release2004;
		}
		Emitter.mmx(writer, key, style, code);
		writer.LeftTree = version;
	}

	public static void ReadUIntAt(WriteContext reader, ref uint value, int flags)
	{
		object buffer = null;
		ServiceResolver.ReadTypedField(reader, ref buffer, StringResources.GetString(922894101), flags);
		value = (uint)buffer;
	}

	public static void ReadULongAt(WriteContext reader, ref ulong value, int flags)
	{
		object buffer = null;
		ServiceResolver.ReadTypedField(reader, ref buffer, StringResources.GetString(922894101), flags);
		// Unboxes as uint, not ulong, and then widens, so the boxed value must be a uint.
		value = (uint)buffer;
	}

	/// <summary>
	/// Any exception during the read or the unboxing leaves -2 in value instead of propagating.
	/// </summary>
	public static void ReadIntSafe(WriteContext reader, ref int value, int flags)
	{
		object buffer = null;
		try
		{
			ServiceResolver.ReadTypedField(reader, ref buffer, StringResources.GetString(922894101), flags);
			value = (int)buffer;
		}
		catch (Exception)
		{
			value = -2;
		}
	}

	public static void WriteUIntMessageB(WriteContext writer, uint value, string key, int code)
	{
		Emitter.mqw(key, value, writer, code);
	}

	public static void ReadDoubleValue(WriteContext reader, ref double value, int flags)
	{
		ServiceResolver.ReadRangedDouble(ref value, flags, reader);
	}

	public static void ReadStringAt(WriteContext reader, ref string text, WriteContext stringReader, ObjectRecord obj, int code)
	{
		ServiceResolver.qrv(reader, ref text, obj, stringReader, code);
	}

	public static void SetEmptyTarget(dje_zTDCNZH7AMGEY3337DNCE79FTJ7YMSHN9SUA4V8ZFDD3BSHZ_ejd target, ObjectRecord obj)
	{
	}

	/// <summary>
	/// Each Set method below assigns one field of its target, and each Apply method only calls its
	/// matching Set.
	/// </summary>
	public static void SetSmy(CellValue target, ModelBlock value)
	{
		target.smy = value;
	}

	public static void SetSpb(EntityRecord target, ConfigBlock3 value)
	{
		target.Layer = value;
	}

	/// <summary>
	/// profiles is not read, and ResetAll has an empty body.
	/// </summary>
	public static void ResetDefaults(SectionProfile[] profiles)
	{
		ResetAll();
	}

	public static void ResetAll()
	{
	}

	public static void ApplyNgk(CategoryEntry target, RecordEntry value)
	{
		SetNgkValue(target, value);
	}

	public static void SetNgkValue(CategoryEntry target, RecordEntry value)
	{
		target.Category = value;
	}

	public static void ApplyQmk(ResourceKey target, SensorReading value)
	{
		SetQmkValue(target, value);
	}

	public static void SetQmkValue(ResourceKey target, SensorReading value)
	{
		target.PrimaryKey = value;
	}

	public static void ApplySpb(EntityRecord target, ConfigBlock3 value)
	{
		SetSpb(target, value);
	}

	public static void ApplyVkm(CurveTable target, ConfigBlock3 value)
	{
		SetVkm(target, value);
	}

	public static void SetVkm(CurveTable target, ConfigBlock3 value)
	{
		target.Table = value;
	}

	public static void ApplyLxw(HatchData target, dje_zCAARU8AD5YZYPJ228SF8V2RC3QQNHNEAVS_ejd value)
	{
		SetLxw(target, value);
	}

	public static void SetSfq(ElementRecord2 target, dje_zCAARU8AD5YZYPJ228SF8V2RC3QQNHNEAVS_ejd value)
	{
		target.origin = value;
	}

	public static void ApplySfq(ElementRecord2 target, dje_zCAARU8AD5YZYPJ228SF8V2RC3QQNHNEAVS_ejd value)
	{
		SetSfq(target, value);
	}

	public static void SetLxw(HatchData target, dje_zCAARU8AD5YZYPJ228SF8V2RC3QQNHNEAVS_ejd value)
	{
		target.entity = value;
	}

	public static void ApplySkp(StageDef target, ConfigBlock3 value)
	{
		SetSkp(target, value);
	}

	public static void SetSkp(StageDef target, ConfigBlock3 value)
	{
		target.FirstHandle = value;
	}

	public static void ReadCharValue(WriteContext reader, ref char value, int flags)
	{
		object buffer = null;
		ServiceResolver.ReadTypedField(reader, ref buffer, StringResources.GetString(923160805), flags);
		value = (char)buffer;
	}

	public static void ReadPoint(WriteContext reader, ref Vector33 point, int flags)
	{
		ServiceResolver.ReadPoint3DChecked(ref point, flags, reader);
	}

	public static void ReadUShortValue(WriteContext reader, ref ushort value, int flags)
	{
		object buffer = null;
		ServiceResolver.ReadTypedField(reader, ref buffer, StringResources.GetString(922894110), flags);
		value = (ushort)buffer;
	}

	public static void WriteUShortMessage(WriteContext writer, ushort value, int flags)
	{
		BlockEncoder.WriteByFormat(writer, value, StringResources.GetString(922894110), flags);
	}

	public static void WriteEntityHandle(WriteContext writer, int code, FontFile font, ObjectRecord obj, ref Frame2 frame, int flags)
	{
		ServiceResolver.qsk(writer, code, font, obj, ref frame, flags);
	}

	public static void ReadDoubleAt(ref double value, int flags, WriteContext reader)
	{
		ServiceResolver.ReadRangedDouble(ref value, flags, reader);
	}

	public static void WriteFormattedLine(WriteContext writer, string name, Frame2 frame, int code, int flags)
	{
		Emitter.mna(writer, frame, name, code, flags);
	}

	public static void ReadObjectValue(WriteContext reader, ref object buffer, string name, int code)
	{
		ServiceResolver.ReadTypedField(reader, ref buffer, name, code);
	}

	public static void WriteObjectValue(WriteContext writer, object buffer, string name, int code)
	{
		BlockEncoder.WriteByFormat(writer, buffer, name, code);
	}

	public static void ReadPointer(ref Point2D3 point, WriteContext reader, int code)
	{
		ServiceResolver.qrs(ref point, reader, code);
	}

	public static void WritePointer(Point2D3 point, WriteContext writer, int code)
	{
		BlockEncoder.WritePair(writer, point, code);
	}

	public static void ReadBitsValue(ref Vector2d point, WriteContext reader)
	{
		ServiceResolver.ReadPoint2D(ref point, reader);
	}

	public static void WriteBitsValue(Vector2d point, WriteContext writer)
	{
		BlockEncoder.ForwardDumpPair(writer, point, 0);
	}

	public static int ReadDoubleCount(ref double value, int flags, WriteContext reader)
	{
		return ServiceResolver.ReadRangedDouble(ref value, flags, reader);
	}

	public static void ReadUShortCount(WriteContext reader, ref ushort value, int flags)
	{
		ServiceResolver.ReadUShortField(reader, ref value, flags);
	}

	public static void ReadDoubleBlock(ObjectRecord obj, WriteContext reader, ref double value, int flags)
	{
		ServiceResolver.ReadBoundedDouble(obj, reader, ref value, flags);
	}

	public static void WriteDoubleOrNaN(WriteContext writer, string name, double value, int code)
	{
		// The steps below run only when rmx returns false: two Emitter calls, a log line that
		// names the field, then the value itself.
		if (!PrimitiveReader.rmx(value))
		{
			Emitter.mmu(writer);
			Emitter.mmw(writer);
			Log2.LogWriter1.Write(StringResources.GetString(923202608) + Emitter.mma(name) + StringResources.GetString(922893942));
			Emitter.mnd(value, writer, code);
		}
	}

	public static void WriteUShortDirect(string key, ushort value, WriteContext writer, int code)
	{
		Emitter.mog(key, value, writer, code);
	}

	public static void WriteDoubleDirect(WriteContext writer, string key, double value, int code)
	{
		Emitter.mpp(writer, key, value, code);
	}

	public static void ReadCharCount(WriteContext reader, ref char value, int flags)
	{
		ServiceResolver.ReadCharValue(reader, ref value, flags);
	}

	public static void ReadPointCount(ref Vector33 point, int flags, WriteContext reader)
	{
		ServiceResolver.ReadPoint3DChecked(ref point, flags, reader);
	}

	public static void ReadPoint3D(ref double x, ref double y, ref double z, int flags, WriteContext reader)
	{
		// Reads into a local point and copies its three components into separate doubles for the
		// caller.
		Vector33 point = default(Vector33);
		ServiceResolver.ReadPoint3DChecked(ref point, flags, reader);
		x = point.X;
		y = point.dje_zUAQ3FUNS_ejd;
		z = point.Z;
	}

	public static void WriteTextDirect(WriteContext writer, string key, TextStyle2 style, int code)
	{
		FormatVersion version = writer.LeftTree;
		if ((int)writer.LeftTree < 25)
		{
			writer.LeftTree = FormatVersion.Release2004;
		}
		Emitter.mrm(writer, key, style, code);
		writer.LeftTree = version;
	}

	public static void ReadDoubleDirect(WriteContext reader, ref double value, int flags)
	{
		ServiceResolver.ReadDoubleValue(reader, ref value, flags);
	}

	public static void WriteDoubleDirectB(string key, double value, WriteContext writer, int code)
	{
		Emitter.mnw(key, value, writer, code);
	}
}
