internal sealed partial class RecordEncoder
{
	/// <summary>
	/// Writes the block in document.Entries.Value.Table.Section20 as one record. The format release
	/// in context decides which fields are written, in what order and with which helper. Several
	/// fields, such as the bracket characters and the double values, appear in more than one block,
	/// each with its own release test, so a field is written by whichever blocks match. The int
	/// returned is whatever FinishRecord produces.
	/// </summary>
	public static int WriteSectionProperties(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
	{
		// record is a new context built from context. It collects the object references written
		// near the end and is handed to FinishRecord together with the outer context.
		WriteContext record = new WriteContext(context);
		WriteContext target = context;
		// BeginRecord receives target by ref and may replace it. Every WriteHandleReference and
		// WriteTextField call below uses the value it leaves, so this call must stay before them.
		ServiceResolver.BeginRecord(context, document, name, objectType, record, ref target);
		// Every later call reads or writes fields of this one block through ref, so all field
		// writes in this method go to the same section.
		ConfigBlock4 section = document.Entries.Value.Table.Section20;
		// When the flag is on, Grade is copied into Common.GradeCode before the common data is
		// written, so that write sees the current grade. With the flag off, GradeCode keeps
		// whatever value it already had at this point.
		if (FeatureFlags.UseGradeCode())
		{
			section.Common.GradeCode = section.Grade;
		}
		// The common data is written first for every release, and all release-specific fields
		// follow it.
		FeatureFlags.WriteCommonData(document, context, record, target, font, ref section.Common);
		// Runs only for exactly Release13. It uses the ReadCharValue, ReadUShortTyped and
		// ReadBoundedDouble variants, while the next block handles the same fields with
		// ReadCharCode, ReadUShortField and ReadRangedDouble. ReadBoundedDouble also takes
		// document.
		if (ServiceResolver.IsExactly(FormatVersion.Release13, context))
		{
			ServiceResolver.ReadCharValue(context, ref section.LeftBracket, 71);
			ServiceResolver.ReadCharValue(context, ref section.RightBracket, 72);
			ServiceResolver.ReadCharValue(context, ref section.LeftParen, 73);
			ServiceResolver.ReadCharValue(context, ref section.RightParen, 74);
			ServiceResolver.ReadCharValue(context, ref section.Comma, 75);
			ServiceResolver.ReadCharValue(context, ref section.Colon, 76);
			ServiceResolver.ReadCharValue(context, ref section.Semicolon, 170);
			ServiceResolver.ReadCharValue(context, ref section.Dot, 172);
			ServiceResolver.ReadCharValue(context, ref section.Dash, 173);
			ServiceResolver.ReadCharValue(context, ref section.Plus, 174);
			ServiceResolver.ReadCharValue(context, ref section.Star, 175);
			// Every short in this block is written by ReadNamedShort with the same resource
			// string, which is fetched again on each call.
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.ColumnWidth, 171);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.RowHeight, 78);
			ServiceResolver.ReadCharValue(context, ref section.Separator, 281);
			ServiceResolver.ReadCharValue(context, ref section.Terminator, 282);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.OffsetX, 283);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.OffsetY, 280);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.OffsetZ, 287);
			ServiceResolver.ReadCharValue(context, ref section.Escape, 288);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.Padding, 284);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.Margin, 285);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.Spacing, 286);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.Columns, 77);
			ServiceResolver.ReadUShortTyped(context, ref section.Tabs, 270);
			ServiceResolver.ReadUShortTyped(context, ref section.Repeat, 275);
			ServiceResolver.ReadUShortTyped(context, ref section.Gap, 271);
			ServiceResolver.ReadUShortTyped(context, ref section.Border, 272);
			ServiceResolver.ReadUShortTyped(context, ref section.Inset, 273);
			ServiceResolver.ReadUShortTyped(context, ref section.Outset, 274);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Scale, 40);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Rotation, 41);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Pitch, 42);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Yaw, 43);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Roll, 44);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Fov, 45);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Near, 46);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Far, 47);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Aspect, 48);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Opacity, 140);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Brightness, 141);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Contrast, 142);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Saturation, 143);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Hue, 144);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Tint, 145);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Speed, 146);
			ServiceResolver.ReadBoundedDouble(document, context, ref section.Decay, 147);
			// Text values take the field and its number before context, the reverse of the
			// argument order used by the char and short helpers.
			ServiceResolver.ReadTextValue(ref section.Title, 3, context);
			ServiceResolver.ReadTextValue(ref section.Description, 4, context);
			ServiceResolver.ReadTextValue(ref section.Author, 5, context);
			ServiceResolver.ReadTextValue(ref section.Version, 6, context);
			ServiceResolver.ReadTextValue(ref section.Comment, 7, context);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.Retries, 176);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.Delay, 177);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.Interval, 178);
		}
		// Carries the same field list and numbers as the block above, written with the
		// ReadCharCode, ReadUShortField and ReadRangedDouble helpers. It ends with the three style
		// handles, which the Release13-only block does not write.
		if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
		{
			ServiceResolver.ReadCharCode(context, ref section.LeftBracket, 71);
			ServiceResolver.ReadCharCode(context, ref section.RightBracket, 72);
			ServiceResolver.ReadCharCode(context, ref section.LeftParen, 73);
			ServiceResolver.ReadCharCode(context, ref section.RightParen, 74);
			ServiceResolver.ReadCharCode(context, ref section.Comma, 75);
			ServiceResolver.ReadCharCode(context, ref section.Colon, 76);
			ServiceResolver.ReadCharCode(context, ref section.Semicolon, 170);
			ServiceResolver.ReadCharCode(context, ref section.Dot, 172);
			ServiceResolver.ReadCharCode(context, ref section.Dash, 173);
			ServiceResolver.ReadCharCode(context, ref section.Plus, 174);
			ServiceResolver.ReadCharCode(context, ref section.Star, 175);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.ColumnWidth, 171);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.RowHeight, 78);
			ServiceResolver.ReadCharCode(context, ref section.Separator, 281);
			ServiceResolver.ReadCharCode(context, ref section.Terminator, 282);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.OffsetX, 283);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.OffsetY, 280);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.OffsetZ, 287);
			ServiceResolver.ReadCharCode(context, ref section.Escape, 288);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.Padding, 284);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.Margin, 285);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.Spacing, 286);
			ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref section.Columns, 77);
			ServiceResolver.ReadUShortField(context, ref section.Tabs, 270);
			ServiceResolver.ReadUShortField(context, ref section.Repeat, 275);
			ServiceResolver.ReadUShortField(context, ref section.Gap, 271);
			ServiceResolver.ReadUShortField(context, ref section.Border, 272);
			ServiceResolver.ReadUShortField(context, ref section.Inset, 273);
			ServiceResolver.ReadUShortField(context, ref section.Outset, 274);
			ServiceResolver.ReadRangedDouble(ref section.Scale, 40, context);
			ServiceResolver.ReadRangedDouble(ref section.Rotation, 41, context);
			ServiceResolver.ReadRangedDouble(ref section.Pitch, 42, context);
			ServiceResolver.ReadRangedDouble(ref section.Yaw, 43, context);
			ServiceResolver.ReadRangedDouble(ref section.Roll, 44, context);
			ServiceResolver.ReadRangedDouble(ref section.Fov, 45, context);
			ServiceResolver.ReadRangedDouble(ref section.Near, 46, context);
			ServiceResolver.ReadRangedDouble(ref section.Far, 47, context);
			ServiceResolver.ReadRangedDouble(ref section.Aspect, 48, context);
			ServiceResolver.ReadRangedDouble(ref section.Opacity, 140, context);
			ServiceResolver.ReadRangedDouble(ref section.Brightness, 141, context);
			ServiceResolver.ReadRangedDouble(ref section.Contrast, 142, context);
			ServiceResolver.ReadRangedDouble(ref section.Saturation, 143, context);
			ServiceResolver.ReadRangedDouble(ref section.Hue, 144, context);
			ServiceResolver.ReadRangedDouble(ref section.Tint, 145, context);
			ServiceResolver.ReadRangedDouble(ref section.Speed, 146, context);
			ServiceResolver.ReadRangedDouble(ref section.Decay, 147, context);
			ServiceResolver.ReadTextValue(ref section.Title, 3, context);
			ServiceResolver.ReadTextValue(ref section.Description, 4, context);
			ServiceResolver.ReadTextValue(ref section.Author, 5, context);
			ServiceResolver.ReadTextValue(ref section.Version, 6, context);
			ServiceResolver.ReadTextValue(ref section.Comment, 7, context);
			// Handle references go to target, the context that BeginRecord may have swapped in,
			// and not to record.
			ServiceResolver.WriteHandleReference(context, target, section.BodyStyle, 0);
			ServiceResolver.WriteHandleReference(context, target, section.CaptionStyle, 0);
			ServiceResolver.WriteHandleReference(context, target, section.FooterStyle, 0);
		}
		// Author, Version and Comment are written again under this flag, whatever the release
		// checks around it decide. A record that also passed one of the blocks above therefore
		// carries them a second time.
		if (FeatureFlags.WritesAuthorInfo())
		{
			ServiceResolver.ReadTextValue(ref section.Author, 5, context);
			ServiceResolver.ReadTextValue(ref section.Version, 6, context);
			ServiceResolver.ReadTextValue(ref section.Comment, 7, context);
		}
		// This block and the ones at 179, 224, 247 and 254 test the release through
		// FeatureFlags.SupportsVersion, while the others use ServiceResolver.IsAtLeast.
		// Keep each block with its own check, because the two helpers are separate.
		if (FeatureFlags.SupportsVersion(FormatVersion.Release2000, context))
		{
			// From here on, Title and Description go through WriteTextField with document and
			// target, rather than through ReadTextValue as in the older blocks.
			ServiceResolver.WriteTextField(context, ref section.Title, document, target, 0);
			ServiceResolver.WriteTextField(context, ref section.Description, document, target, 0);
			ServiceResolver.ReadRangedDouble(ref section.Scale, 40, context);
			ServiceResolver.ReadRangedDouble(ref section.Rotation, 41, context);
			ServiceResolver.ReadRangedDouble(ref section.Pitch, 42, context);
			ServiceResolver.ReadRangedDouble(ref section.Yaw, 43, context);
			ServiceResolver.ReadRangedDouble(ref section.Roll, 44, context);
			ServiceResolver.ReadRangedDouble(ref section.Fov, 45, context);
			ServiceResolver.ReadRangedDouble(ref section.Near, 46, context);
			ServiceResolver.ReadRangedDouble(ref section.Far, 47, context);
			ServiceResolver.ReadRangedDouble(ref section.Aspect, 48, context);
		}
		// From Release2007 on, Gamma, Exposure, Samples and the title style handle follow the
		// double values written just above.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
		{
			ServiceResolver.ReadRangedDouble(ref section.Gamma, 49, context);
			ServiceResolver.ReadRangedDouble(ref section.Exposure, 50, context);
			ServiceResolver.ReadUShortField(context, ref section.Samples, 69);
			ServiceResolver.WriteHandleReference(context, target, section.TitleStyle, 0);
		}
		// Same field names as in the early blocks, but Columns and RowHeight are now written with
		// ReadUShortField instead of ReadNamedShort.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
		{
			ServiceResolver.ReadCharCode(context, ref section.LeftBracket, 71);
			ServiceResolver.ReadCharCode(context, ref section.RightBracket, 72);
			ServiceResolver.ReadCharCode(context, ref section.LeftParen, 73);
			ServiceResolver.ReadCharCode(context, ref section.RightParen, 74);
			ServiceResolver.ReadCharCode(context, ref section.Comma, 75);
			ServiceResolver.ReadCharCode(context, ref section.Colon, 76);
			ServiceResolver.ReadUShortField(context, ref section.Columns, 77);
			ServiceResolver.ReadUShortField(context, ref section.RowHeight, 78);
			// Mode is a char, but ReadUShortField takes a ushort, so a local starting at 0 is
			// passed instead. Mode is then set from whatever value the call leaves in that local,
			// cast to char; for example, a value of 65 makes Mode 'A'. Mode's earlier value is
			// never handed to the call.
			ushort modeCode = 0;
			ServiceResolver.ReadUShortField(context, ref modeCode, 79);
			section.Mode = (char)modeCode;
		}
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
		{
			// Uses the same ushort round trip as Mode, with the result cast into Alignment.
			ushort alignmentCode = 0;
			ServiceResolver.ReadUShortField(context, ref alignmentCode, 90);
			section.Alignment = (char)alignmentCode;
		}
		// Writes the later numbered fields in one run. Some numbers now map to other fields: 285
		// and 286 go to Window and Stride, where the Release13 and Release14 blocks used them for
		// Margin and Spacing.
		if (FeatureFlags.SupportsVersion(FormatVersion.Release2000, context))
		{
			ServiceResolver.ReadRangedDouble(ref section.Opacity, 140, context);
			ServiceResolver.ReadRangedDouble(ref section.Brightness, 141, context);
			ServiceResolver.ReadRangedDouble(ref section.Contrast, 142, context);
			ServiceResolver.ReadRangedDouble(ref section.Saturation, 143, context);
			ServiceResolver.ReadRangedDouble(ref section.Hue, 144, context);
			ServiceResolver.ReadRangedDouble(ref section.Tint, 145, context);
			ServiceResolver.ReadRangedDouble(ref section.Speed, 146, context);
			ServiceResolver.ReadRangedDouble(ref section.Decay, 147, context);
			ServiceResolver.ReadRangedDouble(ref section.Timeout, 148, context);
			ServiceResolver.ReadCharCode(context, ref section.Semicolon, 170);
			ServiceResolver.ReadUShortField(context, ref section.ColumnWidth, 171);
			ServiceResolver.ReadCharCode(context, ref section.Dot, 172);
			ServiceResolver.ReadCharCode(context, ref section.Dash, 173);
			ServiceResolver.ReadCharCode(context, ref section.Plus, 174);
			ServiceResolver.ReadCharCode(context, ref section.Star, 175);
			// The three style handles are written here for releases that pass this check.
			// Release13 and Release14 write them in their own block.
			ServiceResolver.WriteHandleReference(context, target, section.BodyStyle, 0);
			ServiceResolver.WriteHandleReference(context, target, section.CaptionStyle, 0);
			ServiceResolver.WriteHandleReference(context, target, section.FooterStyle, 0);
			ServiceResolver.ReadUShortField(context, ref section.Batch, 179);
			ServiceResolver.ReadUShortField(context, ref section.Gap, 271);
			ServiceResolver.ReadUShortField(context, ref section.Border, 272);
			ServiceResolver.ReadUShortField(context, ref section.Inset, 273);
			ServiceResolver.ReadUShortField(context, ref section.Outset, 274);
			ServiceResolver.ReadUShortField(context, ref section.Repeat, 275);
			ServiceResolver.ReadUShortField(context, ref section.Threshold, 276);
			ServiceResolver.ReadUShortField(context, ref section.Limit, 277);
			ServiceResolver.ReadUShortField(context, ref section.Quota, 278);
			ServiceResolver.ReadUShortField(context, ref section.Capacity, 279);
			ServiceResolver.ReadUShortField(context, ref section.OffsetY, 280);
			ServiceResolver.ReadCharCode(context, ref section.Separator, 281);
			ServiceResolver.ReadCharCode(context, ref section.Terminator, 282);
			ServiceResolver.ReadUShortField(context, ref section.OffsetX, 283);
			ServiceResolver.ReadUShortField(context, ref section.Padding, 284);
			ServiceResolver.ReadUShortField(context, ref section.Window, 285);
			ServiceResolver.ReadUShortField(context, ref section.Stride, 286);
			ServiceResolver.ReadCharCode(context, ref section.Escape, 288);
			ServiceResolver.ReadUShortField(context, ref section.Depth, 289);
			// PrimaryRef is written here for the releases that pass this check. Release13 and
			// Release14 write it after the end marker below instead.
			ServiceResolver.WriteObjectReference(record, 5, font, document, ref section.PrimaryRef, 0);
		}
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
		{
			ServiceResolver.ReadCharCode(context, ref section.Layer, 290);
		}
		if (FeatureFlags.SupportsVersion(FormatVersion.Release2010, context))
		{
			ServiceResolver.ReadCharCode(context, ref section.Channel, 295);
			// Bias and Energy pass 0 as their number, as the Grade write further down also does.
			ServiceResolver.ReadRangedDouble(ref section.Bias, 0, context);
			ServiceResolver.WriteTextField(context, ref section.Prefix, document, target, 0);
			ServiceResolver.ReadRangedDouble(ref section.Energy, 0, context);
			ServiceResolver.WriteTextField(context, ref section.Suffix, document, target, 0);
		}
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
		{
			// ReadShortDirect takes the field, then its number, then context, in that order.
			ServiceResolver.ReadShortDirect(ref section.Sign, 371, context);
			ServiceResolver.ReadShortDirect(ref section.Offset, 372, context);
		}
		// This block runs for every release from Release13 on, so the end marker closes the field
		// list for all of them.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
		{
			ServiceResolver.ReadCharCode(context, ref section.Grade, 0);
			// Sets Common.GradeCode from Grade again, after the common data has already been
			// written, so the block leaves this method with the two values equal.
			section.Common.GradeCode = section.Grade;
			// Everything written after the end marker is an object reference, and those go through
			// record rather than through context.
			ServiceResolver.WriteEndMarker(context, document);
			if (ServiceResolver.IsAtMost(FormatVersion.Release14, context))
			{
				ServiceResolver.WriteObjectReference(record, 5, font, document, ref section.PrimaryRef, 0);
			}
		}
		if (FeatureFlags.SupportsVersion(FormatVersion.Release2000, context))
		{
			// The remaining references are written in a fixed order, Secondary to Quinary and then
			// Senary to Octonary. Each goes through record with the same number 5.
			ServiceResolver.WriteObjectReference(record, 5, font, document, ref section.SecondaryRef, 0);
			ServiceResolver.WriteObjectReference(record, 5, font, document, ref section.TertiaryRef, 0);
			ServiceResolver.WriteObjectReference(record, 5, font, document, ref section.QuaternaryRef, 0);
			ServiceResolver.WriteObjectReference(record, 5, font, document, ref section.QuinaryRef, 0);
		}
		if (FeatureFlags.SupportsVersion(FormatVersion.Release2007, context))
		{
			ServiceResolver.WriteObjectReference(record, 5, font, document, ref section.SenaryRef, 0);
			ServiceResolver.WriteObjectReference(record, 5, font, document, ref section.SeptenaryRef, 0);
			ServiceResolver.WriteObjectReference(record, 5, font, document, ref section.OctonaryRef, 0);
		}
		// The other methods in this class finish the same way, except that the list writer calls
		// FinishListRecord.
		return ServiceResolver.FinishRecord(context, record, context, document, 0);
	}

	/// <summary>
	/// Writes a list record in three parts: the entry count, a header taken from the document's
	/// entries, then the handle references. It returns the result of FinishListRecord. Unlike the
	/// other two methods, it makes no release check and writes no end marker.
	/// </summary>
	public static int WriteListProperties(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
	{
		WriteContext record = new WriteContext(context);
		WriteContext target = context;
		ServiceResolver.BeginRecord(context, document, name, objectType, record, ref target);
		ListBlock list = document.Entries.Value.Table.ListSettings;
		// Count is written first and is also passed to WriteReferenceList together with Handles.
		ServiceResolver.ReadUShortField(context, ref list.Table.Count, 70);
		// The list header comes from document.Entries.Value.ListHeader, not from the list block
		// itself, and it is written between the count and the handles.
		FeatureFlags.WriteListHeader(document, record, context, font, ref document.Entries.Value.ListHeader);
		// Handles are written through record with the number 4, where the section writer uses 5
		// for its object references.
		ServiceResolver.WriteReferenceList(record, ref list.Table.Handles, list.Table.Count, 4, font, document);
		return ServiceResolver.FinishListRecord(context, record, context, document, 0);
	}

	/// <summary>
	/// Writes the label block Section73 in order: its index, two offset doubles, a prefix character
	/// and, from Release2007 on, its text, then an end marker before FinishRecord. For exactly
	/// Release2007 the text is written twice, once by ReadTextValue and once by WriteTextField.
	/// </summary>
	public static int WriteStyleProperties(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
	{
		WriteContext record = new WriteContext(context);
		WriteContext target = context;
		ServiceResolver.BeginRecord(context, document, name, objectType, record, ref target);
		LabelRecord label = document.Entries.Value.Table.Section73;
		// PrepareLabel runs before the first label field is written.
		FeatureFlags.PrepareLabel(context, document);
		ServiceResolver.ReadUShortField(context, ref label.Index, 70);
		if (ServiceResolver.IsExactly(FormatVersion.Release2007, context))
		{
			// Only exactly Release2007 reaches this call. Later releases get the text only through
			// WriteTextField below.
			ServiceResolver.ReadTextValue(ref label.Text, 300, context);
		}
		ServiceResolver.ReadRangedDouble(ref label.OffsetX, 140, context);
		ServiceResolver.ReadRangedDouble(ref label.OffsetY, 141, context);
		ServiceResolver.ReadCharCode(context, ref label.Prefix, 290);
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
		{
			// When UsesLegacyTerminator is set, target is reset to context, dropping whatever
			// BeginRecord put there, so the text field below goes to the outer context.
			// document.Terminator is then set to the character with code 1.
			if (FeatureFlags.UsesLegacyTerminator)
			{
				target = context;
				document.Terminator = System.Convert.ToChar(1);
			}
			ServiceResolver.WriteTextField(context, ref label.Text, document, target, 0);
		}
		// The end marker is written for every release, after the text field whenever that is
		// written.
		ServiceResolver.WriteEndMarker(context, document);
		return ServiceResolver.FinishRecord(context, record, context, document, 0);
	}
}
