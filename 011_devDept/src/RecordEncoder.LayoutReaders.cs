internal sealed partial class RecordEncoder
{
	/// <summary>
	/// Decodes one layout object into the ConfigBlock at record.Entries.Value.Table.Section61,
	/// taking fields in the exact order they occur in the stream, so moving any read shifts every
	/// field after it. It returns the result of EndObject, or 64 early when the Flags count fails
	/// CheckLimit.
	/// </summary>
	public static int ReadLayout(string name, ObjectRecord record, WriteContext context, FontFile file, ObjectType type)
	{
		// Handle references are read through this separate context built from context, while plain
		// data is read from context itself.
		WriteContext handleContext = new WriteContext(context);
		// stringContext starts as context, but BeginObject receives it by ref and may replace it,
		// so every text entry below goes to the context BeginObject chose.
		WriteContext stringContext = context;
		ServiceResolver.BeginObject(context, record, name, type, handleContext, ref stringContext);
		ConfigBlock layout = record.Entries.Value.Table.Section61;
		ServiceResolver.ReadTextEntry(context, ref layout.Extents.PageName, record, stringContext, 0);
		ServiceResolver.ReadTextEntry(context, ref layout.Extents.PrinterName, record, stringContext, 0);
		// On legacy formats this value is read again further down, and the later read overwrites
		// this one.
		layout.Extents.PlotFlags = PrimitiveReader.ReadBitShort(context);
		// The six doubles come in a fixed order: margins left, bottom, right and top, then paper
		// width and height. Each is paired with its own number, 40 to 45.
		ServiceResolver.ReadRangedDouble(ref layout.Extents.MarginLeft, 40, context);
		ServiceResolver.ReadRangedDouble(ref layout.Extents.MarginBottom, 41, context);
		ServiceResolver.ReadRangedDouble(ref layout.Extents.MarginRight, 42, context);
		ServiceResolver.ReadRangedDouble(ref layout.Extents.MarginTop, 43, context);
		ServiceResolver.ReadRangedDouble(ref layout.Extents.PaperWidth, 44, context);
		ServiceResolver.ReadRangedDouble(ref layout.Extents.PaperHeight, 45, context);
		ServiceResolver.ReadTextEntry(context, ref layout.Extents.PaperSize, record, stringContext, 0);
		ServiceResolver.ReadPoint2D(ref layout.Extents.PlotOrigin, context);
		layout.Extents.PaperUnits = PrimitiveReader.ReadBitShort(context);
		layout.Extents.PlotRotation = PrimitiveReader.ReadBitShort(context);
		layout.Extents.PlotType = PrimitiveReader.ReadBitShort(context);
		ServiceResolver.ReadPoint2D(ref layout.Extents.WindowMin, context);
		ServiceResolver.ReadPoint2D(ref layout.Extents.WindowMax, context);
		// Up to Release2000 the view is stored only by name. When ResolveNames is set, the handle
		// is looked up from that name afterwards.
		if (ServiceResolver.IsAtMost(FormatVersion.Release2000, context))
		{
			_ = FeatureFlags.LegacyMode;
			ServiceResolver.ReadTextEntry(context, ref layout.Extents.ViewName, record, stringContext, 0);
			if (FeatureFlags.ResolveNames)
			{
				layout.Extents.ViewHandle = ObjectFactory.FindHandle(file, layout.Extents.ViewName, StringResources.GetString(922890791));
			}
		}
		else
		{
			// If a name is already known but no handle is, the handle is looked up first. That way
			// a handle exists even on the legacy path, which reads only the name.
			if (FeatureFlags.ResolveNames && layout.Extents.ViewHandle == null && layout.Extents.ViewName != null)
			{
				layout.Extents.ViewHandle = ObjectFactory.FindHandle(file, layout.Extents.ViewName, StringResources.GetString(922890791));
			}
			if (FeatureFlags.IsLegacyFormat())
			{
				ServiceResolver.ReadTextEntry(context, ref layout.Extents.ViewName, record, stringContext, 0);
			}
			else
			{
				// Non-legacy formats store the view as a handle reference read through
				// handleContext, not as a name.
				ServiceResolver.ReadHandleReference(handleContext, 4, file, record, ref layout.Extents.ViewHandle, 6);
			}
			// When no name was read or set earlier, it is recovered from the handle, so both name
			// and handle end up filled where lookup succeeds.
			if (FeatureFlags.ResolveNames && layout.Extents.ViewName == null)
			{
				layout.Extents.ViewName = ObjectFactory.FindName(file, StringResources.GetString(922890791), layout.Extents.ViewHandle);
			}
		}
		// Modern formats carry the view name and a second handle reference after the version
		// branch above. These reads can overwrite what that branch set.
		if (FeatureFlags.IsModernFormat())
		{
			ServiceResolver.ReadTextValue(ref layout.Extents.ViewName, 6, context);
			ServiceResolver.ReadHandleReference(handleContext, 5, file, record, ref layout.Extents.ViewHandle, 6);
		}
		ServiceResolver.ReadRangedDouble(ref layout.Extents.RealWorldUnits, 142, context);
		ServiceResolver.ReadRangedDouble(ref layout.Extents.DrawingUnits, 143, context);
		// Legacy formats repeat these four shorts here, replacing PlotFlags, PaperUnits,
		// PlotRotation and PlotType read near the top.
		if (FeatureFlags.IsLegacyFormat())
		{
			layout.Extents.PlotFlags = PrimitiveReader.ReadBitShort(context);
			layout.Extents.PaperUnits = PrimitiveReader.ReadBitShort(context);
			layout.Extents.PlotRotation = PrimitiveReader.ReadBitShort(context);
			layout.Extents.PlotType = PrimitiveReader.ReadBitShort(context);
		}
		ServiceResolver.ReadTextEntry(context, ref layout.Extents.StyleSheet, record, stringContext, 0);
		layout.Extents.ScaleType = PrimitiveReader.ReadBitShort(context);
		ServiceResolver.ReadRangedDouble(ref layout.Extents.ScaleFactor, 147, context);
		ServiceResolver.ReadPoint2D(ref layout.Extents.ImageOrigin, context);
		// The three shading shorts exist only from Release2004 on. The shade handle is added from
		// Release2007.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			layout.Extents.ShadeMode = PrimitiveReader.ReadBitShort(context);
			layout.Extents.ShadeResolution = PrimitiveReader.ReadBitShort(context);
			layout.Extents.ShadeDpi = PrimitiveReader.ReadBitShort(context);
		}
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
		{
			ServiceResolver.ReadHandleReference(handleContext, 4, file, record, ref layout.Extents.ShadeHandle, 333);
		}
		// The layout's own name follows the plot settings, then the two shorts Major and Minor.
		ServiceResolver.ReadTextEntry(context, ref layout.Name, record, stringContext, 0);
		FeatureFlags.IsLegacyFormat();
		layout.Major = PrimitiveReader.ReadBitShort(context);
		layout.Minor = PrimitiveReader.ReadBitShort(context);
		ServiceResolver.ReadPoint3DWrapper(ref layout.Span, 0, context);
		ServiceResolver.ReadColor(ref layout.StartColor, context, 10);
		ServiceResolver.ReadColor(ref layout.EndColor, context, 10);
		FeatureFlags.IsLegacyFormat();
		ServiceResolver.ReadPoint3DWrapper(ref layout.Horizontal, 13, context);
		ServiceResolver.ReadPoint3DWrapper(ref layout.Vertical, 16, context);
		ServiceResolver.ReadPoint3DWrapper(ref layout.Depth, 17, context);
		ServiceResolver.ReadRangedDouble(ref layout.Threshold, 0, context);
		layout.Level = PrimitiveReader.ReadBitShort(context);
		ServiceResolver.ReadPoint3DWrapper(ref layout.Tolerance, 0, context);
		ServiceResolver.ReadPoint3DWrapper(ref layout.Limit, 0, context);
		// Flags is read only from Release2004 on. It then serves as the anchor count below, so it
		// is checked against 10000 first.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			ServiceResolver.ReadUIntValue(context, ref layout.Flags, 0);
			// When CheckLimit reports nonzero, Flags is zeroed and the method returns 64 at once.
			// FinishData, the trailing handle reads and EndObject are skipped.
			if (FeatureFlags.CheckLimit(layout.Flags, 10000) != 0)
			{
				layout.Flags = 0u;
				return 64;
			}
		}
		// FinishData closes the data part, and the references after it come from handleContext.
		// Calling it later would make the data stream try to consume handle bytes.
		ServiceResolver.FinishData(context, record);
		ServiceResolver.ReadHandleReference(handleContext, 4, file, record, ref layout.Pivot, 330);
		ServiceResolver.ReadHandleReference(handleContext, 4, file, record, ref layout.Corner, 331);
		ServiceResolver.ReadHandleReference(handleContext, 5, file, record, ref layout.Offset, 346);
		ServiceResolver.ReadHandleReference(handleContext, 5, file, record, ref layout.Size, 345);
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			// Flags, already bounded above, sets how many anchor references are read. For example,
			// Flags 3 reads three handles into Anchors.
			ServiceResolver.ReadHandleReferences(handleContext, ref layout.Anchors, (int)layout.Flags, 4, file, record);
		}
		return ServiceResolver.EndObject(context, handleContext, context, record, 0);
	}

	/// <summary>
	/// Reads a style entry into record.Entries.Value.Table.Style. Up to Release2007 it reads a
	/// compact header followed by three fixed items. Later versions instead hold a start cell and
	/// an optional end cell, and have no items.
	/// </summary>
	public static int ReadSymbolEntry(string name, ObjectRecord record, WriteContext context, FontFile file, ObjectType type)
	{
		SymbolEntry entry;
		int index;
		int tokenIndex;
		WriteContext stringContext;
		WriteContext handleContext = new WriteContext(context);
		stringContext = context;
		ServiceResolver.BeginObject(context, record, name, type, handleContext, ref stringContext);
		entry = record.Entries.Value.Table.Style;
		// Prepare runs after BeginObject and before any field is read.
		FeatureFlags.Prepare(context, record);
		if (ServiceResolver.IsAtMost(FormatVersion.Release2007, context))
		{
			ServiceResolver.ReadTextEntry(context, ref entry.Label, record, stringContext, 0);
			ServiceResolver.ReadUShortField(context, ref entry.Level, 70);
			ServiceResolver.ReadUShortField(context, ref entry.Rank, 71);
			ServiceResolver.ReadRangedDouble(ref entry.MinValue, 40, context);
			ServiceResolver.ReadRangedDouble(ref entry.MaxValue, 41, context);
			ServiceResolver.ReadCharCode(context, ref entry.Prefix, 280);
			ServiceResolver.ReadCharCode(context, ref entry.Suffix, 281);
		}
		else
		{
			// After Release2007 the entry starts with a separator char and the label, then Offset,
			// Length and a handle reference read with code 3.
			ServiceResolver.ReadCharValue(context, ref entry.Separator, 70);
			ServiceResolver.ReadTextEntry(context, ref entry.Label, record, stringContext, 0);
			ServiceResolver.ReadUIntValue(context, ref entry.Offset, 0);
			ServiceResolver.ReadUIntValue(context, ref entry.Length, 0);
			ServiceResolver.ReadHandleReference(handleContext, 3, file, record, ref entry.Handle, 0);
			// The start cell is read as a handle, then column, row and label, paired with 90 and
			// 91.
			ReadEntryHandle(entry.Start.Handle, context, handleContext, stringContext, file, record);
			ServiceResolver.ReadUIntValue(context, ref entry.Start.Column, 90);
			ServiceResolver.ReadUIntValue(context, ref entry.Start.Row, 91);
			ServiceResolver.ReadTextEntry(context, ref entry.Start.Label, record, stringContext, 0);
			// Only bit 65536 of the start handle value is passed to AssignFlag, and Level is set
			// from the flag it yields. For example, a Value of 65541 passes 65536, and a Value of
			// 5 passes 0.
			if (FeatureFlags.ResolveNames)
			{
				uint flag = 0u;
				ServiceResolver.AssignFlag(ref flag, entry.Start.Handle.Value & 65536u);
				entry.Level = (ushort)flag;
			}
			ServiceResolver.ReadUIntValue(context, ref entry.Flags, 0);
			// The end cell and Capacity are present only when Flags is nonzero. With Flags 0 the
			// End fields keep whatever they held.
			if (entry.Flags != 0u)
			{
				ServiceResolver.ReadUIntValue(context, ref entry.Capacity, 0);
				ReadEntryHandle(entry.End.Handle, context, handleContext, stringContext, file, record);
				ServiceResolver.ReadUIntValue(context, ref entry.End.Column, 90);
				ServiceResolver.ReadUIntValue(context, ref entry.End.Row, 91);
				ServiceResolver.ReadTextEntry(context, ref entry.End.Label, record, stringContext, 0);
			}
		}
		// Up to Release2007 the entry always holds exactly three items, because Stride is fixed at
		// 3 rather than read from the stream.
		if (ServiceResolver.IsAtMost(FormatVersion.Release2007, context))
		{
			entry.Stride = 3u;
			entry.Items = new ParseState[(int)entry.Stride];
			for (index = 0; index < (int)entry.Stride; index++)
			{
				entry.Items[index] = new ParseState();
				ServiceResolver.ReadReference(handleContext, 5, file, record, ref entry.Items[index].Footer);
				ServiceResolver.ReadRangedDouble(ref entry.Items[index].Weight, 140, context);
				ServiceResolver.ReadUShortCount(context, ref entry.Items[index].Flags, 170);
				ServiceResolver.WriteWithVersion2(context, stringContext, entry.Items[index].LeftBuffer, 62);
				ServiceResolver.WriteWithVersion2(context, stringContext, entry.Items[index].RightBuffer, 63);
				ServiceResolver.ReadCharCode(context, ref entry.Items[index].Marker, 281);
				// Checksum is used as a section count fixed at 6, so each item gets six
				// ScriptTokens.
				entry.Items[index].Checksum = 6u;
				entry.Items[index].Sections = new ScriptToken[(int)entry.Items[index].Checksum];
				// Each section's tags are offset by tokenIndex. Index 0 uses 274, 284 and 64, and
				// index 5 uses 279, 289 and 69.
				for (tokenIndex = 0; tokenIndex < (long)(ulong)entry.Items[index].Checksum; tokenIndex++)
				{
					entry.Items[index].Sections[tokenIndex] = new ScriptToken();
					// The stored code goes through a short local, because ReadShortValue takes a
					// short by ref. The result is then written back into the token.
					short code = System.Convert.ToInt16(entry.Items[index].Sections[tokenIndex].code);
					ServiceResolver.ReadShortValue(ref code, 274 + tokenIndex, context);
					entry.Items[index].Sections[tokenIndex].code = code;
					ServiceResolver.ReadCharCode(context, ref entry.Items[index].Sections[tokenIndex].symbol, 284 + tokenIndex);
					ServiceResolver.WriteWithVersion2(context, stringContext, entry.Items[index].Sections[tokenIndex].cache, 64 + tokenIndex);
				}
			}
		}
		ServiceResolver.FinishData(context, record);
		return ServiceResolver.EndObject(context, handleContext, context, record, 0);
	}

	/// <summary>
	/// Reads a heading entry: a Kind char paired with 280, then the Title text, then the end of the
	/// data part.
	/// </summary>
	public static int ReadHeading(string name, ObjectRecord record, WriteContext context, FontFile file, ObjectType type)
	{
		WriteContext handleContext = new WriteContext(context);
		WriteContext stringContext = context;
		ServiceResolver.BeginObject(context, record, name, type, handleContext, ref stringContext);
		HeadingEntry heading = record.Entries.Value.Table.Heading;
		ServiceResolver.ReadCharValue(context, ref heading.Kind, 280);
		ServiceResolver.ReadTextEntry(context, ref heading.Title, record, stringContext, 0);
		ServiceResolver.FinishData(context, record);
		return ServiceResolver.EndObject(context, handleContext, context, record, 0);
	}

	/// <summary>
	/// Reads a label entity through the entity variants BeginEntity and EndEntity, not the object
	/// variants. The caption sits in record.Entries.Key.Slots.Epsilon.
	/// </summary>
	public static int ReadLabel(string name, ObjectRecord record, WriteContext context, FontFile file, ObjectType type)
	{
		WriteContext handleContext = new WriteContext(context);
		WriteContext stringContext = context;
		ServiceResolver.BeginEntity(context, record, name, type, handleContext, ref stringContext);
		LabelHolder label = record.Entries.Key.Slots.Epsilon;
		// The caption is read first with 2. On legacy formats it is read again with 3 after the
		// common entity data, and that second read overwrites the first.
		ServiceResolver.ReadStringRecord(context, ref label.Caption, 2, stringContext, record);
		ServiceResolver.ReadVersion13Data(context, record);
		if (FeatureFlags.IsLegacyFormat())
		{
			// owner is null unless both Owner and its Target are set, so the kind check below
			// never dereferences a missing owner.
			ObjectRecord owner = label.GetKey().Owner != null && label.GetKey().Owner.Target != null ? label.GetKey().Owner.Target : null;
			ServiceResolver.TraceIntPair(0, 70);
			if (owner != null && owner.ObjectKind == ObjectType.DWG_TYPE_BLOCK_HEADER)
			{
				_ = owner.Entries.Value.Entries;
			}
			ServiceResolver.ReadStringRecord(context, ref label.Caption, 3, stringContext, record);
		}
		return ServiceResolver.EndEntity(context, handleContext, context, record, 0);
	}

	/// <summary>
	/// Reads an entity that has no fields of its own, only the common data that ReadVersion13Data
	/// handles between BeginEntity and EndEntity.
	/// </summary>
	public static int ReadEntity(string name, ObjectRecord record, WriteContext context, FontFile file, ObjectType type)
	{
		WriteContext handleContext = new WriteContext(context);
		WriteContext stringContext = context;
		ServiceResolver.BeginEntity(context, record, name, type, handleContext, ref stringContext);
		_ = record.Entries.Key.Entries;
		ServiceResolver.ReadVersion13Data(context, record);
		return ServiceResolver.EndEntity(context, handleContext, context, record, 0);
	}
}
