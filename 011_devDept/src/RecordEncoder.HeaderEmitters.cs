internal sealed partial class RecordEncoder
{
	/// <summary>
	/// Writes the header's optional fields into context and returns 0, or 8 when the switch runs
	/// and header.Size is not one of the values it lists. Size picks at most one extra field. For
	/// example, Size 8 with Checksum 12 writes Checksum and then 12 bytes of Author. From
	/// Release2007 on, three further fields follow whatever the switch did.
	/// </summary>
	public static int ValidateInstruction(WriteContext context, DataHeader header)
	{
		// num is the only value returned. Only the default branch below changes it, so a
		// successful write returns 0.
		int num = 0;
		// Magic is written only when the context is not below Release2007. Size is written in
		// every version.
		if (!CodeTables.IsBelowLimit(FormatVersion.Release2007, context))
		{
			Emitter.WriteUInt32(StringResources.GetString(922965232), header.Magic, context, 0x5D);
		}
		Emitter.WriteUInt32(StringResources.GetString(922965207), header.Size, context, 0x5A);
		// The switch is skipped only when MaintenanceVersion is 26 or higher and the low bit of
		// Magic is set. For example, MaintenanceVersion 30 with Magic 5 writes no size-specific
		// field and leaves num at 0, while Magic 4 still enters the switch.
		if ((int)context.MaintenanceVersion < 26 || (header.Magic & 1) == 0)
		{
			// Size is matched as one exact value, not as a set of bits. A combined value such as 3
			// (1 | 2) reaches the default branch and writes nothing.
			switch (header.Size)
			{
			// Sizes 128 and 256 are accepted but carry no extra field.
			case 128:
			case 256:
				break;
			// Sizes 0 and 1 write the same field with the same label and code.
			case 0:
				Emitter.WriteUInt32(StringResources.GetString(922965185), header.Reserved, context, 0x5D);
				break;
			case 1:
				Emitter.WriteUInt32(StringResources.GetString(922965185), header.Reserved, context, 0x5D);
				break;
			case 2:
				Emitter.WriteDouble(context, StringResources.GetString(922965163), header.Timestamp, 140);
				break;
			case 4:
				Emitter.WriteText(StringResources.GetString(922965139), header.Title, context, 0x1);
				break;
			case 8:
				Emitter.WriteUInt32(StringResources.GetString(922965115), header.Checksum, context, 0x5C);
				// Checksum is written first and then reused as the byte count for Author, so these
				// two calls must stay in this order and use the same value.
				Emitter.WriteBytes(context, header.Author, (int)header.Checksum, StringResources.GetString(922965093), 310);
				break;
			case 16:
				Emitter.WritePoint3D(context, header.Orientation, StringResources.GetString(922965071), 0xB);
				break;
			case 32:
				Emitter.WriteExtent(context, header.Extent, StringResources.GetString(922965048), 0xB);
				break;
			case 64:
				Emitter.WriteHandle(context, header.Stamp, StringResources.GetString(922965023), -1, 330);
				break;
			// Size 512 is accepted in every version. Below Release2007 it writes nothing, but num
			// is not flagged either.
			case 512:
				if (!CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
				{
					break;
				}
				Emitter.WriteUInt32(StringResources.GetString(922965115), header.Checksum, context, 0);
				break;
			default:
				// An unlisted size only sets bit 8 in the result. The method does not stop, so the
				// Release2007 fields below are still written.
				num |= 8;
				break;
			}
		}
		// This block depends only on the version, not on Size or on whether the switch ran.
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
		{
			Emitter.WriteUInt32(StringResources.GetString(922964999), header.Revision, context, 0x5E);
			Emitter.WriteText(StringResources.GetString(922964977), header.Comment, context, 0x12C);
			Emitter.WriteText(StringResources.GetString(922964951), header.Label, context, 0x12E);
		}
		return num;
	}

	/// <summary>
	/// Reads a plot-settings record field by field in the same order as EmitHeaderDiagnostics and
	/// PatchHeader write it. Any change to the order or to a version test has to be made in all
	/// three, or the fields after it are read from the wrong offset.
	/// </summary>
	public static int EmitHeader(string name, ObjectRecord info, WriteContext context, FontFile file, ObjectType objectType)
	{
		// context2 is a separate WriteContext built from context, and every ReadHandle call in
		// this method takes it. Plain values are read from context. Text goes through context3,
		// which BeginRecord receives by ref and may replace.
		WriteContext context2 = new WriteContext(context);
		WriteContext context3 = context;
		ServiceResolver.BeginRecord(context, info, name, objectType, context2, ref context3);
		SoundProfile Header = info.Entries.Value.Table.Section71;
		ServiceResolver.ReadText(context, ref Header.PageSetupName, info, context3, 0);
		ServiceResolver.ReadText(context, ref Header.PlotConfigName, info, context3, 0);
		// PlotLayoutFlags is read here in every mode. In extended mode it is read again after the
		// scale values, and that second read overwrites this one.
		Header.PlotLayoutFlags = PrimitiveReader.ReadUInt16(context);
		// Each ReadRangedDouble call carries the same code (40 to 45) that the diagnostics writer
		// and PatchHeader use for that margin or paper size.
		ServiceResolver.ReadRangedDouble(ref Header.LeftMargin, 40, context);
		ServiceResolver.ReadRangedDouble(ref Header.BottomMargin, 41, context);
		ServiceResolver.ReadRangedDouble(ref Header.RightMargin, 42, context);
		ServiceResolver.ReadRangedDouble(ref Header.TopMargin, 43, context);
		ServiceResolver.ReadRangedDouble(ref Header.PaperWidth, 44, context);
		ServiceResolver.ReadRangedDouble(ref Header.PaperHeight, 45, context);
		ServiceResolver.ReadText(context, ref Header.PaperSize, info, context3, 0);
		ServiceResolver.ReadPoint2D(ref Header.PlotOrigin, context);
		Header.PaperUnits = PrimitiveReader.ReadUInt16(context);
		Header.PlotRotation = PrimitiveReader.ReadUInt16(context);
		Header.PlotType = PrimitiveReader.ReadUInt16(context);
		ServiceResolver.ReadPoint2D(ref Header.WindowLowerLeft, context);
		ServiceResolver.ReadPoint2D(ref Header.WindowUpperRight, context);
		// Up to release 2000, PlotViewName is stored as text and PlotView is found from that name.
		// Later releases store PlotView as a handle, and PlotViewName is filled back in from it when
		// link names are enabled and no text was read.
		if (ServiceResolver.IsAtMost(FormatVersion.Release2000, context))
		{
			ServiceResolver.ReadText(context, ref Header.PlotViewName, info, context3, 0);
			if (FeatureFlags.LinkNames)
			{
				Header.PlotView = ObjectFactory.ResolveByName(file, Header.PlotViewName, StringResources.GetString(922890791));
			}
		}
		else
		{
			// This runs before the handle read, so a PlotView that already exists is kept and only
			// a missing one is looked up by name.
			if (FeatureFlags.LinkNames && Header.PlotView == null && Header.PlotViewName != null)
			{
				Header.PlotView = ObjectFactory.ResolveByName(file, Header.PlotViewName, StringResources.GetString(922890791));
			}
			// In extended mode the name is read as text and no handle is read here, so PlotView
			// keeps whatever value it already had or got from the lookup above.
			if (FeatureFlags.IsExtendedMode())
			{
				ServiceResolver.ReadText(context, ref Header.PlotViewName, info, context3, 0);
			}
			else
			{
				ServiceResolver.ReadHandle(context2, 4, file, info, ref Header.PlotView, 6);
			}
			if (FeatureFlags.LinkNames && Header.PlotViewName == null)
			{
				Header.PlotViewName = ObjectFactory.ResolveName(file, StringResources.GetString(922890791), Header.PlotView);
			}
		}
		// Mixed mode reads the name and the PlotView handle a second time, in addition to
		// whichever version branch ran above. This handle is read with code 5, while the branch
		// above uses code 4.
		if (FeatureFlags.IsMixedMode())
		{
			ServiceResolver.ReadTextValue(ref Header.PlotViewName, 6, context);
			ServiceResolver.ReadHandle(context2, 5, file, info, ref Header.PlotView, 6);
		}
		ServiceResolver.ReadRangedDouble(ref Header.ScaleNumerator, 142, context);
		ServiceResolver.ReadRangedDouble(ref Header.ScaleDenominator, 143, context);
		// These four reads replace the values taken earlier for PlotLayoutFlags, PaperUnits,
		// PlotRotation and PlotType. In extended mode the earlier values only keep the stream
		// position correct.
		if (FeatureFlags.IsExtendedMode())
		{
			Header.PlotLayoutFlags = PrimitiveReader.ReadUInt16(context);
			Header.PaperUnits = PrimitiveReader.ReadUInt16(context);
			Header.PlotRotation = PrimitiveReader.ReadUInt16(context);
			Header.PlotType = PrimitiveReader.ReadUInt16(context);
		}
		ServiceResolver.ReadText(context, ref Header.StyleSheet, info, context3, 0);
		Header.StandardScaleType = PrimitiveReader.ReadUInt16(context);
		ServiceResolver.ReadRangedDouble(ref Header.ScaleFactor, 147, context);
		ServiceResolver.ReadPoint2D(ref Header.PaperImageOrigin, context);
		// The three shade-plot shorts exist only from Release2004 on. Older data moves straight to
		// the ShadePlot test.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			Header.ShadePlotMode = PrimitiveReader.ReadUInt16(context);
			Header.ShadePlotResolution = PrimitiveReader.ReadUInt16(context);
			Header.ShadePlotDpi = PrimitiveReader.ReadUInt16(context);
		}
		// The ShadePlot handle is read only from Release2007 on. Like the other handles, it comes
		// from context2.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
		{
			ServiceResolver.ReadHandle(context2, 4, file, info, ref Header.ShadePlot, 333);
		}
		// The stream is aligned after the last field and before EndRecord, which is passed both
		// context and context2.
		ServiceResolver.AlignStream(context, info);
		return ServiceResolver.EndRecord(context, context2, context, info, 0);
	}

	/// <summary>
	/// Writes every plot-settings field with a label and a code into context, in the reader's
	/// order, and returns EmitRecord's result. Both context2 and context3 point at context, so
	/// handles and text go to the same place as plain values.
	/// </summary>
	public static int EmitHeaderDiagnostics(string name, ObjectRecord info, WriteContext context, FontFile file, ObjectType objectType)
	{
		WriteContext context2 = context;
		WriteContext context3 = context;
		Emitter.BeginRecord(context, info, name, objectType, context2, context3);
		SoundProfile h = info.Entries.Value.Table.Section71;
		// A heading label is written before the first field.
		Emitter.WriteLabel(StringResources.GetString(922937481), context);
		Emitter.WriteText(StringResources.GetString(922964926), h.PageSetupName, context, 1);
		Emitter.WriteText(StringResources.GetString(922964903), h.PlotConfigName, context, 2);
		Emitter.WriteUInt16(StringResources.GetString(922964886), h.PlotLayoutFlags, context, 0x46);
		Emitter.WriteDouble(context, StringResources.GetString(922964869), h.LeftMargin, 40);
		Emitter.WriteDouble(context, StringResources.GetString(922919006), h.BottomMargin, 41);
		Emitter.WriteDouble(context, StringResources.GetString(922918986), h.RightMargin, 42);
		Emitter.WriteDouble(context, StringResources.GetString(922964851), h.TopMargin, 43);
		Emitter.WriteDouble(context, StringResources.GetString(922964834), h.PaperWidth, 44);
		Emitter.WriteDouble(context, StringResources.GetString(922964816), h.PaperHeight, 45);
		Emitter.WriteText(StringResources.GetString(922964797), h.PaperSize, context, 4);
		Emitter.WritePoint2D(context, h.PlotOrigin, StringResources.GetString(922964770), 46);
		Emitter.WriteUInt16(StringResources.GetString(922964752), h.PaperUnits, context, 0x48);
		Emitter.WriteUInt16(StringResources.GetString(922964730), h.PlotRotation, context, 0x49);
		Emitter.WriteUInt16(StringResources.GetString(922964705), h.PlotType, context, 0x4A);
		Emitter.WritePoint2D(context, h.WindowLowerLeft, StringResources.GetString(922964689), 0x30);
		// The version split below decides whether PlotView goes out as a name or as a handle.
		Emitter.WritePoint2D(context, h.WindowUpperRight, StringResources.GetString(922964668), 140);
		// This mirrors the version split in EmitHeader, but nothing is written for PlotView in
		// extended mode, where the reader takes PlotViewName as text.
		if (ServiceResolver.IsAtMost(FormatVersion.Release2000, context))
		{
			Emitter.WriteText(StringResources.GetString(922964647), h.PlotViewName, context, 6);
		}
		else
		{
			if (!FeatureFlags.IsExtendedMode())
			{
				Emitter.WriteHandle(context2, h.PlotView, StringResources.GetString(922919205), 4, 6);
			}
		}
		// Mixed mode writes the name and the code-5 handle again, matching the second read in
		// EmitHeader.
		if (FeatureFlags.IsMixedMode())
		{
			Emitter.WriteTextValue(StringResources.GetString(922964647), h.PlotViewName, context, 0);
			Emitter.WriteHandle(context, h.PlotView, StringResources.GetString(922919205), 5, 6);
		}
		// Unlike the reader, this method writes no second group of PlotLayoutFlags, PaperUnits,
		// PlotRotation and PlotType in extended mode.
		Emitter.WriteDouble(context, StringResources.GetString(922918579), h.ScaleNumerator, 142);
		Emitter.WriteDouble(context, StringResources.GetString(922918561), h.ScaleDenominator, 143);
		Emitter.WriteText(StringResources.GetString(922964627), h.StyleSheet, context, 7);
		Emitter.WriteUInt16(StringResources.GetString(922964610), h.StandardScaleType, context, 0x4B);
		Emitter.WriteDouble(context, StringResources.GetString(922964589), h.ScaleFactor, 147);
		Emitter.WritePoint2D(context, h.PaperImageOrigin, StringResources.GetString(922964566), 0x94);
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			Emitter.WriteUInt16(StringResources.GetString(922964541), h.ShadePlotMode, context, 0x4C);
			Emitter.WriteUInt16(StringResources.GetString(922964520), h.ShadePlotResolution, context, 0x4D);
			Emitter.WriteUInt16(StringResources.GetString(922964495), h.ShadePlotDpi, context, 0x4E);
		}
		// The ShadePlot handle is gated by IsSupported for Release2007, not by the IsAtLeast test
		// the reader uses.
		if (FeatureFlags.IsSupported(FormatVersion.Release2007, context))
		{
			Emitter.WriteHandle(context, h.ShadePlot, StringResources.GetString(922923052), 4, 333);
		}
		return Emitter.EndRecord();
	}

	/// <summary>
	/// Writes the plot-settings record back using the same field order as EmitHeader. It always
	/// returns 0, so range problems reported by CheckCount are not passed back to the caller.
	/// </summary>
	public static int PatchHeader(string name, ObjectRecord info, WriteContext context, FontFile file, ObjectType objectType)
	{
		// context2 is a separate WriteContext built from context, and it is passed only to
		// OpenSession and EnsureDiagnostics. Every field write below goes to context, and text
		// also takes context3.
		WriteContext context2 = new WriteContext(context);
		WriteContext context3 = context;
		BlockEncoder.OpenSession(context, context2, context3, info, name);
		SoundProfile Header = info.Entries.Value.Table.Section71;
		BlockEncoder.WriteStringTo(context, Header.PageSetupName, context3, 1);
		BlockEncoder.WriteStringTo(context, Header.PlotConfigName, context3, 2);
		// In extended mode PaperSize and PlotViewName are also written earlier under codes 4 and 6, in
		// addition to their regular positions further down.
		if (FeatureFlags.IsExtendedMode())
		{
			BlockEncoder.WriteStringTo(context, Header.PaperSize, context3, 4);
			BlockEncoder.WriteStringTo(context, Header.PlotViewName, context3, 6);
		}
		// PlotLayoutFlags is checked and written at this point, where the reader takes it; in
		// extended mode it is written again later, like PaperUnits, PlotRotation and PlotType.
		FeatureFlags.CheckCount(context, Header.PlotLayoutFlags, StringResources.GetString(922894110), 0);
		// This first PlotLayoutFlags write uses code 0. The extended-mode rewrite below uses code
		// 70.
		BlockEncoder.WriteUInt16Alt(context, Header.PlotLayoutFlags, StringResources.GetString(922894110), 0);
		BlockEncoder.WriteDoubleAlt(context, Header.LeftMargin, StringResources.GetString(922894092), 40);
		BlockEncoder.WriteDoubleAlt(context, Header.BottomMargin, StringResources.GetString(922894092), 41);
		BlockEncoder.WriteDoubleAlt(context, Header.RightMargin, StringResources.GetString(922894092), 42);
		BlockEncoder.WriteDoubleAlt(context, Header.TopMargin, StringResources.GetString(922894092), 43);
		BlockEncoder.WriteDoubleAlt(context, Header.PaperWidth, StringResources.GetString(922894092), 44);
		BlockEncoder.WriteDoubleAlt(context, Header.PaperHeight, StringResources.GetString(922894092), 45);
		// PaperSize is written here with code 0 in every mode. In extended mode it was already
		// written once with code 4.
		BlockEncoder.WriteStringTo(context, Header.PaperSize, context3, 0);
		BlockEncoder.ForwardDumpPair(context, Header.PlotOrigin, 46);
		BlockEncoder.WriteUInt16Alt(context, Header.PaperUnits, StringResources.GetString(922894110), 0);
		BlockEncoder.WriteUInt16Alt(context, Header.PlotRotation, StringResources.GetString(922894110), 0);
		BlockEncoder.WriteUInt16Alt(context, Header.PlotType, StringResources.GetString(922894110), 0);
		BlockEncoder.ForwardDumpPair(context, Header.WindowLowerLeft, 48);
		BlockEncoder.ForwardDumpPair(context, Header.WindowUpperRight, 140);
		// PlotViewName is written as text in every version. PlotView itself is written only in
		// mixed mode, just below, with code 5.
		BlockEncoder.WriteStringTo(context, Header.PlotViewName, context3, 0);
		if (FeatureFlags.IsMixedMode())
		{
			BlockEncoder.WriteStringValue(context, Header.PlotViewName, 6);
			BlockEncoder.WriteRecordForward(context, Header.PlotView, StringResources.GetString(922919205), 5, 6);
		}
		BlockEncoder.WriteDoubleAlt(context, Header.ScaleNumerator, StringResources.GetString(922894092), 142);
		BlockEncoder.WriteDoubleAlt(context, Header.ScaleDenominator, StringResources.GetString(922894092), 143);
		// Extended mode writes PlotLayoutFlags, PaperUnits, PlotRotation and PlotType a second
		// time with codes 70 and 72 to 74, in the same place where EmitHeader reads them again.
		if (FeatureFlags.IsExtendedMode())
		{
			BlockEncoder.WriteUInt16Alt(context, Header.PlotLayoutFlags, StringResources.GetString(922894110), 70);
			BlockEncoder.WriteUInt16Alt(context, Header.PaperUnits, StringResources.GetString(922894110), 72);
			BlockEncoder.WriteUInt16Alt(context, Header.PlotRotation, StringResources.GetString(922894110), 73);
			BlockEncoder.WriteUInt16Alt(context, Header.PlotType, StringResources.GetString(922894110), 74);
		}
		BlockEncoder.WriteStringTo(context, Header.StyleSheet, context3, 7);
		BlockEncoder.WriteUInt16Alt(context, Header.StandardScaleType, StringResources.GetString(922894110), 75);
		BlockEncoder.WriteDoubleAlt(context, Header.ScaleFactor, StringResources.GetString(922894092), 147);
		BlockEncoder.ForwardDumpPair(context, Header.PaperImageOrigin, 148);
		// The three shade-plot values are written only from Release2004 on, matching the reader's
		// version test.
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, context))
		{
			BlockEncoder.WriteUInt16Alt(context, Header.ShadePlotMode, StringResources.GetString(922894110), 76);
			BlockEncoder.WriteUInt16Alt(context, Header.ShadePlotResolution, StringResources.GetString(922894110), 77);
			BlockEncoder.WriteUInt16Alt(context, Header.ShadePlotDpi, StringResources.GetString(922894110), 78);
		}
		// Diagnostics are ensured before the ShadePlot handle so that the 2007-only handle is
		// written last.
		BlockEncoder.EnsureDiagnostics(context, context2, context3, info, file);
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
		{
			BlockEncoder.WriteRecordForward(context, Header.ShadePlot, StringResources.GetString(922923052), 4, 333);
		}
		// The result is always 0, whatever CheckCount or the write calls reported.
		return 0;
	}

	/// <summary>
	/// Only begins the record, with both extra contexts pointing at context. It reads or writes no
	/// fields and always returns 0.
	/// </summary>
	public static int SkipHeader(string name, ObjectRecord info, WriteContext context, FontFile file, ObjectType objectType)
	{
		WriteContext context2 = context;
		WriteContext context3 = context;
		Emitter.BeginRecord(context, info, name, objectType, context2, context3);
		return 0;
	}

	public static int EmitArrayTable(string name, ObjectRecord info, WriteContext context, FontFile file, ObjectType objectType)
	{
		// context3 starts as null and is handed to BeginRecord by ref, so BeginRecord can set it
		// before it is used.
		WriteContext context2 = new WriteContext(context);
		WriteContext context3 = null;
		ServiceResolver.BeginRecord(context, info, name, objectType, context2, ref context3);
		MeshBatch FacHeader = info.Entries.Value.Table.Section75;
		// Revision serves as the element count for Vertices, Items and the extended-mode loop. For
		// example, Revision 3 means 3 vertices, 3 item handles and, in extended mode, 6 more
		// handle reads.
		ServiceResolver.ReadUIntValue(context, ref FacHeader.Revision, 0);
		// When ExceedsLimit reports the count against 50000, the method returns 0x40 before any
		// array is read and without calling EndRecord.
		if (FeatureFlags.ExceedsLimit(FacHeader.Revision, 50000) != 0)
		{
			return 0x40;
		}
		// context3 keeps the handle context while context2 points at context during the array
		// read. Afterwards context2 is restored, and context3 still holds the handle context when
		// it is passed to EndRecord.
		context3 = context2;
		context2 = context;
		ServiceResolver.ReadArray(context, ref FacHeader.Vertices, (int)FacHeader.Revision, 0, file, info);
		context2 = context3;
		ServiceResolver.AlignStream(context, info);
		// The stream is aligned before the first handle, so Pivot and the item handles follow the
		// vertex data.
		ServiceResolver.ReadHandle(context2, 4, file, info, ref FacHeader.Pivot, 0);
		ServiceResolver.ReadHandleArray(4, info, context2, file, ref FacHeader.Items, (int)FacHeader.Revision);
		if (FeatureFlags.IsExtendedMode())
		{
			// i is compared as a long against Revision widened through ulong, so the test is done
			// in 64 bits.
			for (int i = 0; i < (long)(ulong)FacHeader.Revision; i++)
			{
				ServiceResolver.ReadHandle(context2, 4, file, info, ref FacHeader.Items[i], 331);
				// In extended mode each vertex slot is read again as a handle with code 5, after
				// its item handle with code 331.
				ServiceResolver.ReadHandle(context2, 0, file, info, ref FacHeader.Vertices[i], 5);
			}
		}
		return ServiceResolver.EndRecord(context, context2, context3, info, 0);
	}

	public static int EmitArrayTableChecked(string name, ObjectRecord info, WriteContext context, FontFile file, ObjectType objectType)
	{
		WriteContext context2 = new WriteContext(context);
		WriteContext context3 = context;
		Emitter.BeginRecord(context, info, name, objectType, context2, context3);
		MeshBatch FacHeader = info.Entries.Value.Table.Section75;
		Emitter.WriteLabel(StringResources.GetString(922964469), context);
		// Revision is written before the limit check. An oversized count is therefore still in the
		// output when the method returns 0x40.
		Emitter.WriteUInt32(StringResources.GetString(922964445), FacHeader.Revision, context, 0);
		if (FeatureFlags.ExceedsLimit(FacHeader.Revision, 50000) != 0)
		{
			return 0x40;
		}
		// The same swap as in EmitArrayTable is done here, but every write below goes to context
		// directly.
		context3 = context2;
		context2 = context;
		Emitter.WriteArray(FacHeader.Vertices, StringResources.GetString(922964430), context, (int)FacHeader.Revision, 0, 0);
		context2 = context3;
		Emitter.WriteHandle(context, FacHeader.Pivot, StringResources.GetString(922964414), 4, 0);
		// The item handles are written with Revision entries and codes 6 and 0. The extended-mode
		// loop then writes each item and vertex again, one pair per index.
		Emitter.WriteHandleArray(FacHeader.Items, StringResources.GetString(922964396), context, (int)FacHeader.Revision, 6, 0);
		if (FeatureFlags.IsExtendedMode())
		{
			for (int i = 0; i < (long)(ulong)FacHeader.Revision; i++)
			{
				Emitter.WriteHandle(context, FacHeader.Items[i], StringResources.GetString(922964396), 4, 331);
				Emitter.WriteHandle(context, FacHeader.Vertices[i], StringResources.GetString(922964430), 0, 5);
			}
		}
		return Emitter.EndRecord();
	}

	public static int EmitTail(string name, ObjectRecord info, WriteContext context, FontFile file, ObjectType objectType)
	{
		WriteContext context2 = new WriteContext(context);
		WriteContext context3 = context;
		ServiceResolver.BeginRecord(context, info, name, objectType, context2, ref context3);
		// The common part is read first through ReadCommon. What follows depends on whether the
		// version is exactly Release13.
		LinkSegment Header = info.Entries.Value.Table.Section15;
		FeatureFlags.ReadCommon(info, context, context2, context3, file, ref Header.Common);
		// Only Release13 exactly stores Weight, Cost and Flags as three shorts. Every other
		// version, older or newer, takes the else branch.
		if (ServiceResolver.IsExactly(FormatVersion.Release13, context))
		{
			ServiceResolver.ReadShortValue(context, ref Header.Weight, 0);
			ServiceResolver.ReadShortValue(context, ref Header.Cost, 0);
			ServiceResolver.ReadShortValue(context, ref Header.Flags, 0);
		}
		else
		{
			// The char code is read first and the stream is aligned before the two handles, which
			// come from context2 with codes 338 and 340.
			ServiceResolver.ReadCharCode(context, ref Header.Code, 290);
			ServiceResolver.AlignStream(context, info);
			ServiceResolver.ReadHandle(context2, 4, file, info, ref Header.Start, 338);
			ServiceResolver.ReadHandle(context2, 5, file, info, ref Header.End, 340);
		}
		// EndRecord is given context as its third context rather than context3.
		return ServiceResolver.EndRecord(context, context2, context, info, 0);
	}

	public static int EmitTailChecked(string name, ObjectRecord info, WriteContext context, FontFile file, ObjectType objectType)
	{
		// context2 here is a fresh WriteContext, not one built from context. It is passed to
		// BeginRecord and WriteCommon, while the fields below are written to context.
		WriteContext context2 = new WriteContext();
		WriteContext context3 = context;
		Emitter.BeginRecord(context, info, name, objectType, context2, context3);
		LinkSegment Header = info.Entries.Value.Table.Section15;
		FeatureFlags.WriteCommon(info, context, context2, file, ref Header.Common);
		// This uses the same exact-Release13 split as EmitTail. It writes three Int16 values
		// there, and otherwise the char code and the two handles in the order EmitTail reads them.
		if (ServiceResolver.IsExactly(FormatVersion.Release13, context))
		{
			Emitter.WriteInt16(StringResources.GetString(922964385), Header.Weight, context, 0);
			Emitter.WriteInt16(StringResources.GetString(922964358), Header.Cost, context, 0);
			Emitter.WriteInt16(StringResources.GetString(922964333), Header.Flags, context, 0);
		}
		else
		{
			Emitter.WriteChar(StringResources.GetString(922964306), Header.Code, context, 0);
			Emitter.WriteHandle(context, Header.Start, StringResources.GetString(922964294), 4, 338);
			Emitter.WriteHandle(context, Header.End, StringResources.GetString(922964279), 5, 340);
		}
		return Emitter.EndRecord();
	}
}
