/*
 * Serializes several kinds of object records into a WriteContext, choosing which fields to write
 * and in what order by testing the buffer's format release. Each Encode method uses the same
 * frame: it creates a scratch WriteContext and assigns bufferOut from bufferIn, then opens the
 * record with the signature. It then writes fields from one slot of propertyData, reports
 * diagnostics and returns whatever the closing BlockEncoder call yields. Between those steps the
 * writes depend on release checks, on values from bep and FlagSwitches, and in
 * EncodeDetailedRecord on bits of record fields. The helpers at the end nest: WriteEntry calls
 * WriteRangeFields and WriteVariantBody, which calls WriteSubrecord, and each passes caller-chosen
 * codes down to the writers.
 */
using System;

internal sealed partial class RecordEncoder
{
	/// <summary>
	/// Writes the Trajectory held in Slots.Tau. When IsBelowLimit(Release13) holds, it uses a
	/// layout where Target and one Origin component are optional, gated by bep.uht bits 1 and 2.
	/// Otherwise it always writes Origin, Duration, Speed and Target. The result is whatever
	/// MergeCursorAndReturn yields.
	/// </summary>
	public static int EncodeBaseRecord(string signature, ObjectRecord propertyData, WriteContext bufferIn, FontFile internalData, ObjectType references)
	{
		int returnedValue = 0;
		// dataPackage is a fresh scratch context handed to the preamble and diagnostic calls,
		// while bufferOut is assigned from bufferIn rather than being a new context.
		WriteContext dataPackage = new WriteContext();
		WriteContext bufferOut = bufferIn;
		BlockEncoder.ProcessWithPreamble(bufferIn, dataPackage, bufferOut, propertyData, signature);
		// Every field read below comes from this one slot of propertyData.Entries.Key.
		Trajectory local = propertyData.Entries.Key.Slots.Tau;
		// This is an if/else, so a buffer gets either the bit-gated layout or the fixed layout,
		// never both.
		if (CodeTables.IsBelowLimit(FormatVersion.Release13, bufferIn))
		{
			// Origin goes through WriteHeaderPair here but through WriteTriple in the else branch,
			// so the same field is encoded differently depending on the release test.
			BlockEncoder.WriteHeaderPair(bufferIn, local.Origin, 10);
			BlockEncoder.WriteDouble(bufferIn, local.Duration, StringResources.GetString(922927708), 40);
			// Each optional field is written only when bep.uht returns nonzero for its bit, so
			// changing the bits or their order changes the byte layout.
			if (bep.uht(propertyData.Entries.Key, 1) != 0)
			{
				BlockEncoder.DumpTripleWithCount(bufferIn, local.Target, 210);
			}
			if (bep.uht(propertyData.Entries.Key, 2) != 0)
			{
				// Only a single component of Origin is written here, as a double with code 38, not
				// the whole point.
				BlockEncoder.WriteDouble(bufferIn, local.Origin.dje_zB2MTLCU2_ejd, StringResources.GetString(922927708), 38);
			}
		}
		else
		{
			// Fixed layout: all four fields are written unconditionally, in this order.
			BlockEncoder.WriteTriple(bufferIn, local.Origin, 10);
			BlockEncoder.WriteDoubleAlt(bufferIn, local.Duration, StringResources.GetString(922894092), 40);
			BlockEncoder.WriteObjectPlain(bufferIn, local.Speed, StringResources.GetString(922927592), 39);
			BlockEncoder.WriteTripleRecord(bufferIn, local.Target, 210);
		}
		// returnedValue is still 0 when it reaches ReportIfDiagnostic, and the value returned
		// comes only from MergeCursorAndReturn.
		BlockEncoder.ReportIfDiagnostic(bufferIn, dataPackage, bufferOut, propertyData, internalData, returnedValue);
		return returnedValue = BlockEncoder.MergeCursorAndReturn(bufferIn, bufferIn, bufferIn, propertyData, internalData, 0);
	}

	/// <summary>
	/// Writes the GlyphInfo in Slots.Beta under three separately guarded layouts. The pre-Release13
	/// layout uses bep.uht bit tests, the Release13 to Release14 layout writes every field, and the
	/// Release2000 layout skips fields according to bits of Letter. Hash can be written twice:
	/// before the body when bep.ugf() holds, and after the diagnostics report for Release13 and
	/// later.
	/// </summary>
	public static int EncodeDetailedRecord(string signature, ObjectRecord propertyData, WriteContext bufferIn, FontFile internalData, ObjectType references)
	{
		int returnedValue = 0;
		WriteContext dataPackage = new WriteContext();
		WriteContext bufferOut = bufferIn;
		BlockEncoder.ProcessWithPreamble(bufferIn, dataPackage, bufferOut, propertyData, signature);
		GlyphInfo local;
		local = propertyData.Entries.Key.Slots.Beta;
		// The result of bep.ugf() is never stored, so each guard below makes its own call.
		if ( bep.ugf() )
		{
			BlockEncoder.WriteRecordForward(bufferIn, local.Hash, StringResources.GetString(922938051), 5, 7);
		}
		if (CodeTables.IsBelowLimit(FormatVersion.Release13, bufferIn))
		{
			BlockEncoder.WritePair(bufferIn, local.Outline, 10);
			BlockEncoder.WriteDouble(bufferIn, local.Midline, StringResources.GetString(922927708), 40);
			BlockEncoder.WriteStringValue(bufferIn, local.Name, 1);
			// The bits tested in this block are 1, 2, 4, 8, 16, 32, 64 and 256, and bit 128 is not
			// tested, so no field in this layout depends on it.
			if (bep.uht(propertyData.Entries.Key, 1) != 0)
			{
				BlockEncoder.WriteDouble(bufferIn, local.Baseline, StringResources.GetString(922927708), 50);
			}
			if (bep.uht(propertyData.Entries.Key, 2) != 0)
			{
				BlockEncoder.WriteDouble(bufferIn, local.Xheight, StringResources.GetString(922927708), 41);
			}
			if (bep.uht(propertyData.Entries.Key, 4) != 0)
			{
				BlockEncoder.WriteDouble(bufferIn, local.Descender, StringResources.GetString(922927708), 51);
			}
			// Under bit 8 no field of local is written. Instead, a value is read through
			// PrimitiveReader.rll into the key when bep.ufx holds and passed as a char to
			// PrimitiveReader.rmv when bep.ufy holds, and then bep.uge() is called.
			if (bep.uht(propertyData.Entries.Key, 8) != 0)
			{
				if (bep.ufx)
				{
					propertyData.Entries.Key.dje_zJV6RWPXTWM99XSSCZY3SE_ejd = PrimitiveReader.rll(bufferIn);
				}
				if (bep.ufy)
				{
					PrimitiveReader.rmv(bufferIn, (char)propertyData.Entries.Key.dje_zJV6RWPXTWM99XSSCZY3SE_ejd);
				}
				bep.uge();
			}
			if (bep.uht(propertyData.Entries.Key, 16) != 0)
			{
				BlockEncoder.WriteObjectCore(bufferIn, local.Index, StringResources.GetString(922894083), 71);
			}
			if (bep.uht(propertyData.Entries.Key, 32) != 0)
			{
				BlockEncoder.WriteObjectCore(bufferIn, local.Weight, StringResources.GetString(922894083), 72);
			}
			if (bep.uht(propertyData.Entries.Key, 64) != 0)
			{
				BlockEncoder.WritePair(bufferIn, local.Pen, 11);
			}
			if (bep.uht(propertyData.Entries.Key, 256) != 0)
			{
				BlockEncoder.WriteObjectCore(bufferIn, local.Flags, StringResources.GetString(922894083), 73);
			}
		}
		// In this range every field is written with no bit tests. Outline and Pen go through
		// WritePair and Origin through WriteTriple with code 210, unlike the Release2000 layout
		// below.
		if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, bufferIn) && !bep.ugf())
		{
			BlockEncoder.WriteDoubleAlt(bufferIn, local.Advance, StringResources.GetString(922894092), 30);
			BlockEncoder.WritePair(bufferIn, local.Outline, 10);
			BlockEncoder.WritePair(bufferIn, local.Pen, 11);
			BlockEncoder.WriteTriple(bufferIn, local.Origin, 210);
			BlockEncoder.WriteRealValue(bufferIn, local.Ascender, StringResources.GetString(922894092), 39);
			BlockEncoder.WriteRealValue(bufferIn, local.Descender, StringResources.GetString(922894092), 51);
			BlockEncoder.WriteRealValue(bufferIn, local.Baseline, StringResources.GetString(922894092), 50);
			BlockEncoder.WriteDoubleAlt(bufferIn, local.Midline, StringResources.GetString(922894092), 40);
			BlockEncoder.WriteDoubleAlt(bufferIn, local.Xheight, StringResources.GetString(922894092), 41);
			BlockEncoder.WriteStringValue(bufferIn, local.Name, 1);
			BlockEncoder.WriteUInt16Alt(bufferIn, local.Index, StringResources.GetString(922894110), 71);
			BlockEncoder.WriteUInt16Alt(bufferIn, local.Weight, StringResources.GetString(922894110), 72);
			BlockEncoder.WriteUInt16Alt(bufferIn, local.Flags, StringResources.GetString(922894110), 73);
		}
		// Letter is written first and then acts as a skip mask, where a set bit omits its field.
		// Bits 1, 2, 4, 8 and 16 omit Advance, Pen, Descender, Baseline and Xheight, and bits 32,
		// 64 and 128 omit Index, Weight and Flags. For example, Letter = 5 sets bits 1 and 4, so
		// Advance and Descender are left out, while Outline, Origin, Ascender, Midline and Name
		// are still written when their bep.ugf() guards allow.
		if (bep.ugi(FormatVersion.Release2000, bufferIn))
		{
			BlockEncoder.WriteChar(bufferIn, local.Letter, StringResources.GetString(922894083), 0);
			// The mask is copied right after Letter is written, so the tests below use exactly the
			// value that was written.
			ushort @ushort = local.Letter;
			if (!bep.ugf())
			{
				if ((@ushort & 1) == 0)
				{
					BlockEncoder.WriteDouble(bufferIn, local.Advance, StringResources.GetString(922927708), 30);
				}
				BlockEncoder.WritePair(bufferIn, local.Outline, 10);
			}
			if (!bep.ugf())
			{
				if ((@ushort & 2) == 0)
				{
					// Pen goes through ComparePairs together with both components of Outline,
					// rather than through WritePair as in the other layouts.
					BlockEncoder.ComparePairs(bufferIn, local.Pen, local.Outline.dje_zWEW6Y5WA_ejd, local.Outline.dje_zUAQ3FUNS_ejd, 11);
				}
				BlockEncoder.WriteTripleRecord(bufferIn, local.Origin, 210);
				BlockEncoder.LogObjectWithLevel(bufferIn, local.Ascender, StringResources.GetString(922927592), 39);
			}
			if (!bep.ugf())
			{
				if ((@ushort & 4) == 0)
				{
					BlockEncoder.WriteDouble(bufferIn, local.Descender, StringResources.GetString(922927708), 51);
				}
				if ((@ushort & 8) == 0)
				{
					BlockEncoder.WriteDouble(bufferIn, local.Baseline, StringResources.GetString(922927708), 50);
				}
				BlockEncoder.WriteDouble(bufferIn, local.Midline, StringResources.GetString(922927708), 40);
				if ((@ushort & 16) == 0)
				{
					BlockEncoder.WriteDouble(bufferIn, local.Xheight, StringResources.GetString(922927708), 41);
				}
				if ( FlagSwitches.EnableSecondFlags )
				{
					// This runs after Xheight has already been written above, so the 1.0 does not
					// reach the output of this call.
					local.Xheight = 1.0;
				}
				BlockEncoder.WriteStringTo(bufferIn, local.Name, bufferOut, 1);
			}
			// Bits 32, 64 and 128 are tested outside any bep.ugf() guard, so Index, Weight and
			// Flags follow the mask alone.
			if ((@ushort & 32) == 0)
			{
				BlockEncoder.WriteUInt16Alt(bufferIn, local.Index, StringResources.GetString(922894110), 71);
			}
			if ((@ushort & 64) == 0)
			{
				BlockEncoder.WriteUInt16Alt(bufferIn, local.Weight, StringResources.GetString(922894110), 72);
			}
			if ((@ushort & 128) == 0)
			{
				// Flags uses WriteShortField with code 74 here, while the pre-Release13 and
				// Release13 to Release14 layouts write it with code 73.
				BlockEncoder.WriteShortField(bufferIn, local.Flags, StringResources.GetString(922894110), 74);
			}
			bep.ugf();
		}
		BlockEncoder.ReportIfDiagnostic(bufferIn, dataPackage, bufferOut, propertyData, internalData, returnedValue);
		// When bep.ugn() holds, Hash is set to null before the trailing write, so that write
		// receives null. FlagSwitches.OptionOne suppresses the trailing write entirely.
		if ( CodeTables.IsAtOrAbove(FormatVersion.Release13, bufferIn) )
		{
			if( bep.ugn() )
			{
				local.Hash = null;
			}
			if( !FlagSwitches.OptionOne )
			{
				BlockEncoder.WriteRecordForward(bufferIn, local.Hash, StringResources.GetString(922938051), 5, 7);
			}
		}
		// Unlike EncodeSimpleRecord, the closing call receives bufferIn for all three context
		// arguments and a literal 0.
		returnedValue = BlockEncoder.MergeCursorAndReturn(bufferIn, bufferIn, bufferIn, propertyData, internalData, 0);
		return returnedValue;
	}

	/// <summary>
	/// Writes the ShipmentRecord in Slots.Spans. It writes centre and size first, then, for
	/// Release2000 and later, view, grid, UCS and lighting values. It ends with a series of
	/// WriteRecordForward references whose order and presence vary by release. The FrozenLayers
	/// count comes from a separately written count field, not from the array.
	/// </summary>
	public static int EncodeExtendedRecord(string signature, ObjectRecord propertyData, WriteContext bufferIn, FontFile internalData, ObjectType references)
	{
		int returnedValue = 0;
		WriteContext dataPackage = new WriteContext();
		WriteContext bufferOut = bufferIn;
		BlockEncoder.ProcessWithPreamble(bufferIn, dataPackage, bufferOut, propertyData, signature);
		ShipmentRecord local;
		local = propertyData.Entries.Key.Slots.Spans;
		// When IsBefore(Release13) holds, Center goes through DumpTripleWithCount and an extra
		// Int16 field follows. Otherwise Center uses WriteTriple and that Int16 field is not
		// written.
		if (ServiceResolver.IsBefore(FormatVersion.Release13, bufferIn))
		{
			BlockEncoder.DumpTripleWithCount(bufferIn, local.Center, 10);
			BlockEncoder.WriteDouble(bufferIn, local.Width, StringResources.GetString(922927708), 40);
			BlockEncoder.WriteDouble(bufferIn, local.Height, StringResources.GetString(922927708), 41);
			BlockEncoder.WriteInt16(bufferIn, local.dje_zBM2Z9RVMJ6BYSL2_ejd, StringResources.GetString(922893993), 68);
		}
		else
		{
			BlockEncoder.WriteTriple(bufferIn, local.Center, 10);
			BlockEncoder.WriteDoubleAlt(bufferIn, local.Width, StringResources.GetString(922894092), 40);
			BlockEncoder.WriteDoubleAlt(bufferIn, local.Height, StringResources.GetString(922894092), 41);
		}
		bep.ugf();
		if ( ServiceResolver.IsAtLeast(FormatVersion.Release2000, bufferIn) && !bep.ugf() )
		{
			BlockEncoder.WriteTriple(bufferIn, local.ViewTarget, 17);
			BlockEncoder.WriteTriple(bufferIn, local.ViewDirection, 16);
			BlockEncoder.WriteDoubleAlt(bufferIn, local.TwistAngle, StringResources.GetString(922894092), 51);
			BlockEncoder.WriteDoubleAlt(bufferIn, local.ViewHeight, StringResources.GetString(922894092), 45);
			BlockEncoder.WriteDoubleAlt(bufferIn, local.LensLength, StringResources.GetString(922894092), 42);
			BlockEncoder.WriteDoubleAlt(bufferIn, local.FrontClip, StringResources.GetString(922894092), 43);
			BlockEncoder.WriteDoubleAlt(bufferIn, local.BackClip, StringResources.GetString(922894092), 44);
			// The CharMap field compared with 26 decides the snap layout. Any other value writes
			// SnapAngle, ViewCenter and SnapBase, while 26 writes ViewCenter alone. In both cases
			// SnapSpacing and GridSpacing follow.
			if (internalData.CharMap.dje_zH6CXBR87J6ZKBPA_ejd != 26)
			{
				BlockEncoder.WriteDoubleAlt(bufferIn, local.SnapAngle, StringResources.GetString(922894092), 50);
				BlockEncoder.WritePair(bufferIn, local.ViewCenter, 12);
				BlockEncoder.WritePair(bufferIn, local.SnapBase, 13);
			}
			else
			{
				BlockEncoder.WritePair(bufferIn, local.ViewCenter, 12);
			}
			BlockEncoder.WritePair(bufferIn, local.SnapSpacing, 14);
			BlockEncoder.WritePair(bufferIn, local.GridSpacing, 15);
			BlockEncoder.WriteUInt16Alt(bufferIn, local.CircleZoom, StringResources.GetString(922894110), 72);
			// GridMajor is added only from Release2007, immediately after CircleZoom.
			if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, bufferIn))
			{
				BlockEncoder.WriteUInt16Alt(bufferIn, local.GridMajor, StringResources.GetString(922894110), 61);
			}
		}
		// This block is guarded only by the release test, so the count, StatusFlags,
		// PlotStyleSheet and RenderMode are written even when the view block above was skipped
		// because bep.ugf() returned true.
		if ( ServiceResolver.IsAtLeast(FormatVersion.Release2000, bufferIn) )
		{
			// This count (code 0) is also used below as the length of the FrozenLayers array, so it
			// must match the number of frozen layers.
			BlockEncoder.WriteUInt32Alt(bufferIn, local.dje_z6DLD77ANPAPHYUP345GEUZYC2QLA_ejd, StringResources.GetString(922894101), 0);
			BlockEncoder.WriteUInt32Alt(bufferIn, local.StatusFlags, StringResources.GetString(922894101), 90);
			BlockEncoder.WriteStringTo(bufferIn, local.PlotStyleSheet, bufferOut, 1);
			BlockEncoder.WriteChar(bufferIn, local.RenderMode, StringResources.GetString(922894083), 281);
			// The UCS group, from the two char fields through OrthographicType, is written only
			// when bep.ugf() returns false. ShadePlotMode inside it additionally needs
			// Release2004.
			if (!bep.ugf())
			{
				BlockEncoder.WriteCharAlt(bufferIn, local.dje_zRPLK46A8ZNWCA7H7MPAXX_ejd, StringResources.GetString(923160805), 74);
				BlockEncoder.WriteCharAlt(bufferIn, local.UcsPerViewport, StringResources.GetString(923160805), 71);
				BlockEncoder.WriteTriple(bufferIn, local.UcsOrigin, 110);
				BlockEncoder.WriteTriple(bufferIn, local.dje_zU7HU8PLH26HMAP2_ejd, 111);
				BlockEncoder.WriteTriple(bufferIn, local.dje_z4XHAR4W233S4G6Z_ejd, 112);
				BlockEncoder.WriteDoubleAlt(bufferIn, local.Elevation, StringResources.GetString(922894092), 146);
				BlockEncoder.WriteUInt16Alt(bufferIn, local.OrthographicType, StringResources.GetString(922894110), 79);
				if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, bufferIn))
				{
					BlockEncoder.WriteUInt16Alt(bufferIn, local.ShadePlotMode, StringResources.GetString(922894110), 170);
				}
			}
		}
		bep.ugf();
		// The lighting values and AmbientColor are written only for Release2007 and later.
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, bufferIn))
		{
			BlockEncoder.WriteCharAlt(bufferIn, local.DefaultLighting, StringResources.GetString(923160805), 292);
			BlockEncoder.WriteChar(bufferIn, local.DefaultLightingType, StringResources.GetString(922894083), 282);
			BlockEncoder.WriteDoubleAlt(bufferIn, local.Brightness, StringResources.GetString(922894092), 141);
			BlockEncoder.WriteDoubleAlt(bufferIn, local.Contrast, StringResources.GetString(922894092), 142);
			BlockEncoder.WriteHeader(bufferIn, bufferOut, local.AmbientColor, 63);
		}
		// Every write after this report is a WriteRecordForward or WriteRecordArrayForward call.
		BlockEncoder.ReportIfDiagnostic(bufferIn, dataPackage, bufferOut, propertyData, internalData, returnedValue);
		// For Release13 to Release14 the parent handle precedes the others; for the releases
		// checked by IsAbove it is written after ClipBoundary instead.
		if ( ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, bufferIn) )
		{
			BlockEncoder.WriteRecordForward(bufferIn, local.ViewportEntityHeader, StringResources.GetString(922923118), 5, 0);
		}
		if ( ServiceResolver.IsAbove(FormatVersion.Release2000, bufferIn) )
		{
			// The count field is cast to int and passed as the element count, so it determines how
			// many FrozenLayers entries are written.
			BlockEncoder.WriteRecordArrayForward(bufferIn, local.FrozenLayers, (int)local.dje_z6DLD77ANPAPHYUP345GEUZYC2QLA_ejd, 5, 341);
			BlockEncoder.WriteRecordForward(bufferIn, local.ClipBoundary, StringResources.GetString(922923072), 5, 340);
		}
		if ( CodeTables.IsAtOrAbove(FormatVersion.Release2004, bufferIn) )
		{
			// From Release2004 the child handles and the owner handle both go into bufferIn.
			BlockEncoder.WriteRecordArrayForward(bufferIn, local.FrozenLayers, (int)local.dje_z6DLD77ANPAPHYUP345GEUZYC2QLA_ejd, 4, 341);
			BlockEncoder.WriteRecordForward(bufferIn, local.ClipBoundary, StringResources.GetString(922923072), 5, 340);
		}
		if ( ServiceResolver.IsAbove(FormatVersion.Release2000, bufferIn) )
		{
			BlockEncoder.WriteRecordForward(bufferIn, local.ViewportEntityHeader, StringResources.GetString(922923118), 5, 0);
		}
		// NamedUcs and BaseUcs are guarded by IsAtLeast rather than IsAbove, so their condition
		// differs from the two preceding Release2000 blocks.
		if ( ServiceResolver.IsAtLeast(FormatVersion.Release2000, bufferIn) )
		{
			BlockEncoder.WriteRecordForward(bufferIn, local.NamedUcs, StringResources.GetString(922936254), 5, 345);
			BlockEncoder.WriteRecordForward(bufferIn, local.BaseUcs, StringResources.GetString(922936269), 5, 346);
		}
		if ( CodeTables.IsAtOrAbove(FormatVersion.Release2007, bufferIn) )
		{
			// Background, ShadePlot and Sun pass 4, 4 and 3 as the numeric argument before the
			// code, while VisualStyle and most other references in this method pass 5.
			BlockEncoder.WriteRecordForward(bufferIn, local.Background, StringResources.GetString(922918823), 4, 332);
			BlockEncoder.WriteRecordForward(bufferIn, local.VisualStyle, StringResources.GetString(922938332), 5, 0);
			BlockEncoder.WriteRecordForward(bufferIn, local.ShadePlot, StringResources.GetString(922923052), 4, 333);
			BlockEncoder.WriteRecordForward(bufferIn, local.Sun, StringResources.GetString(922918833), 3, 361);
		}
		returnedValue = BlockEncoder.MergeCursorAndReturn(bufferIn, bufferIn, bufferIn, propertyData, internalData, 0);
		return returnedValue;
	}

	/// <summary>
	/// Writes Code, then Strength, then Index only when Code is 1, using three caller-supplied
	/// codes. For example, WriteVariantBody passes 278, 460 and 95 for Color1 when the procedural
	/// type is 0, and 280, 465 and 97 when it is 1.
	/// </summary>
	public static void WriteSubrecord(WriteContext bufferIn, Marker2 local, int version, int version2, int version3)
	{
		BlockEncoder.WriteChar(bufferIn, local.Code, StringResources.GetString(922894083), version);
		BlockEncoder.WriteDoubleAlt(bufferIn, local.Strength, StringResources.GetString(922894092), version2);
		if (local.Code == 1)
		{
			// Index is boxed to object and written through WriteAnyValue. Any Code other than 1
			// leaves the subrecord at two fields.
			BlockEncoder.WriteAnyValue(bufferIn, (object)local.Index, StringResources.GetString(922919167), version3);
		}
	}

	/// <summary>
	/// The transform matrix is written with a fixed element code of 16 and the caller-supplied code;
	/// the three chars use the other codes in order.
	/// </summary>
	public static void WriteRangeFields(WriteContext bufferIn, dje_zJKSNNERY6XGCRQNA667WGJQ6VMH22M7KUS_ejd local, int version, int version2, int version3, int version4)
	{
		BlockEncoder.WriteChar(bufferIn, local.ProjectionMethod, StringResources.GetString(922894083), version);
		BlockEncoder.WriteChar(bufferIn, local.TilingMethod, StringResources.GetString(922894083), version2);
		BlockEncoder.WriteChar(bufferIn, local.AutoTransformMethod, StringResources.GetString(922894083), version3);
		BlockEncoder.DumpDoubleArray(bufferIn, local.TransformMatrix, StringResources.GetString(922894092), 16, version4);
	}

	/// <summary>
	/// The source value decides the body: 1 appends a file name string, 2 a variant body, and any
	/// other value writes nothing after the source.
	/// </summary>
	public static void WriteEntry(WriteContext bufferIn, WriteContext dataPackage, ShaderParams sketchRef, dje_zJKSNNERY6XGCRQNA667WGJQ6VMH22M7KUS_ejd local, int L0, int L1, int version1, int L2, int L3, int L4, int L5)
	{
		// The output order is BlendFactor (L0), then the four range fields (L2 to L5), then Source
		// (L1), which does not match the parameter order.
		BlockEncoder.WriteDoubleAlt(bufferIn, local.BlendFactor, StringResources.GetString(922894092), L0);
		WriteRangeFields(bufferIn, local, L2, L3, L4, L5);
		BlockEncoder.WriteChar(bufferIn, local.Source, StringResources.GetString(922894083), L1);
		if (local.Source == 1)
		{
			// The file name goes through WriteStringTo with dataPackage as its second context and
			// version1 as its code.
			BlockEncoder.WriteStringTo(bufferIn, local.FileName, dataPackage, version1);
		}
		else if (local.Source == 2)
		{
			WriteVariantBody(bufferIn, local, sketchRef, 0);
		}
	}

	/// <summary>
	/// The procedural type selects the layout: 0 and 1 write first and second colour subrecords with
	/// different code sets, 2 writes a typed value from sketchRef, and larger counts write nothing
	/// more.
	/// </summary>
	public static void WriteVariantBody(WriteContext bufferIn, dje_zJKSNNERY6XGCRQNA667WGJQ6VMH22M7KUS_ejd local, ShaderParams sketchRef, int L0)
	{
		// ProceduralType is always written first. A value above 2 writes nothing after it.
		BlockEncoder.WriteUInt16Alt(bufferIn, local.ProceduralType, StringResources.GetString(922894110), 277);
		// imbed is a fresh context used only as the second argument for the header, string and
		// string-link writes in the type 2 branch, but it is created on every call.
		WriteContext imbed = new WriteContext();
		if (local.ProceduralType == 0)
		{
			WriteSubrecord(bufferIn, local.Color1, 278, 460, 95);
			WriteSubrecord(bufferIn, local.Color2, 279, 461, 96);
		}
		else if (local.ProceduralType == 1)
		{
			WriteSubrecord(bufferIn, local.Color1, 280, 465, 97);
			WriteSubrecord(bufferIn, local.Color2, 281, 466, 98);
		}
		else if (local.ProceduralType == 2)
		{
			// For type 2, a selector from sketchRef is written with code 0 and then chooses one
			// more field: 1 a char, 2 a UInt16, 3 a double, 4 a header, 5 a string. Each of these
			// returns at once, any unlisted selector returns after the selector alone, and only 6
			// breaks out to the list below.
			BlockEncoder.WriteUInt16Alt(bufferIn, sketchRef.dje_zK5CSQMVK4N42UQ9LCXAUF_ejd, StringResources.GetString(922894110), 0);
			ushort @ushort = sketchRef.dje_zK5CSQMVK4N42UQ9LCXAUF_ejd;
			switch (@ushort)
			{
			default:
				return;
			case 1:
				BlockEncoder.WriteCharAlt(bufferIn, sketchRef.dje_zXMW62RS4V5B5CWKR5Z6KUXLVFGCA_ejd, StringResources.GetString(923160805), 291);
				return;
			case 2:
				BlockEncoder.WriteUInt16Alt(bufferIn, sketchRef.dje_zNRJ8YCSSH4CPXX6KXKJQFC63BFPA_ejd, StringResources.GetString(922894110), 271);
				return;
			case 3:
				BlockEncoder.WriteDoubleAlt(bufferIn, sketchRef.dje_zHLJM2845TB4EJLCFMZQ28UXKGHYA_ejd, StringResources.GetString(922894092), 469);
				return;
			case 4:
				BlockEncoder.WriteHeader(bufferIn, imbed, sketchRef.CameraOffset, 62);
				return;
			case 5:
				BlockEncoder.WriteStringTo(bufferIn, sketchRef.dje_zE4WEXNDLULZAJ5EQGRA9TUDXJTEQ_ejd, imbed, 0);
				return;
			case 6:
				break;
			}
			// Selector 6 writes a count, then that many string links with code 300, then a closing
			// char with code 292. For example, a count of 3 writes the count, the links for
			// entries 0, 1 and 2, and then the char. The loop is bounded by the count, so the
			// array must hold at least that many entries or indexing throws.
			BlockEncoder.WriteUInt16Alt(bufferIn, sketchRef.dje_z9G2HPP6THUSJKSNSWE674XHJYARA_ejd, StringResources.GetString(922894110), 0);
			for (int num = 0; num < sketchRef.dje_z9G2HPP6THUSJKSNSWE674XHJYARA_ejd; num++)
			{
				// Each element's yzk is set to sketchRef before its yzj is written, so encoding
				// also modifies the list elements.
				sketchRef.dje_z4XK7K2A6V2JB3BAP59WY5_ejd[num].yzk = sketchRef;
				BlockEncoder.WriteStringLink(bufferIn, sketchRef.dje_z4XK7K2A6V2JB3BAP59WY5_ejd[num].yzj, imbed, 300);
			}
			BlockEncoder.WriteCharAlt(bufferIn, sketchRef.dje_zRT2MMRLPXSP3NT4E5XSGUAEAFR3Q_ejd, StringResources.GetString(923160805), 292);
		}
	}

	/// <summary>
	/// This is the shortest frame: after the preamble, the whole body is left to bep.uhp and no
	/// diagnostics report is made. The closing call receives dataPackage, bufferOut and
	/// returnedValue, where the other Encode methods pass bufferIn three times and 0.
	/// </summary>
	public static int EncodeSimpleRecord(string signature, ObjectRecord propertyData, WriteContext bufferIn, FontFile internalData, ObjectType references)
	{
		int returnedValue = 0;
		WriteContext dataPackage = new WriteContext();
		WriteContext bufferOut = bufferIn;
		BlockEncoder.ProcessWithPreamble(bufferIn, dataPackage, bufferOut, propertyData, signature);
		bep.uhp(bufferIn, propertyData);
		return returnedValue = BlockEncoder.MergeCursorAndReturn(bufferIn, dataPackage, bufferOut, propertyData, internalData, returnedValue);
	}

	/// <summary>
	/// Writes a counted list from Entries.Value.Table, using OpenSession and FinishBlock instead of
	/// the preamble and merge calls. The count juu is written with code 70 before
	/// ReportDiagnostics. The array juv is written afterwards with that same juu as its length, so
	/// the stored count and the number of entries written agree.
	/// </summary>
	public static int EncodeCountedRecord(string signature, ObjectRecord propertyData, WriteContext bufferIn, FontFile internalData, ObjectType references)
	{
		int returnedValue = 0;
		WriteContext dataPackage = new WriteContext();
		WriteContext bufferOut = bufferIn;
		BlockEncoder.OpenSession(bufferIn, dataPackage, bufferOut, propertyData, signature);
		dje_zW7WM6VY79ZAZADA55KBGQZ49RUKR48N6L9RRV8GEMX37A5Z_ejd local;
		local = propertyData.Entries.Value.Table.dje_zFZXH6TM36H8CZJY8B763J9BBRLYA_ejd;
		BlockEncoder.WriteUInt16Alt(bufferIn, local.otj.juu, StringResources.GetString(922894110), 70);
		BlockEncoder.ReportDiagnostics(bufferIn, dataPackage, bufferOut, propertyData, internalData);
		BlockEncoder.WriteRecordArrayForward(bufferIn, local.otj.juv, local.otj.juu, 4, 0);
		return returnedValue = BlockEncoder.FinishBlock(bufferIn, dataPackage, bufferOut, propertyData, internalData, returnedValue);
	}
}
