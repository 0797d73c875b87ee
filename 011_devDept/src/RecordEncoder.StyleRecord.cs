internal sealed partial class RecordEncoder
{
	/// <summary>
	/// Writes the style section of document through context. It opens a session, lets the header
	/// entry be written, and then appends fields in blocks. Each block runs only when a version
	/// helper (CheckLimit, IsWithinRange, IsSupported, IsAtOrAbove, IsAtLeast, IsAtOrAboveCopy or
	/// IsAtOrBelow) returns true for this context. It ends with FinishBlock, whose value is
	/// returned. FilePath reaches only OpenSession. Calls run top to bottom, so moving a call
	/// changes when its write happens relative to the others.
	/// </summary>
	public static int WriteRecord2(string FilePath, ObjectRecord document, WriteContext context, FontFile font, ObjectType type)
	{
		// result is still 0 when it reaches FinishBlock, because nothing between here and the end
		// assigns it. FinishBlock's return value becomes the method's result.
		int result = 0;
		// session is a new WriteContext kept apart from the caller's, while output is only a
		// second name for context. Calls that take both context and output (WriteHeader,
		// WriteStringRef, WriteEntityCommonPair, WriteStringTo) therefore receive the same object
		// twice.
		WriteContext session = new WriteContext();
		WriteContext output = context;
		// OpenSession gets the caller's context and the new session before any field is written.
		// The session then goes to EnsureDiagnostics, to the PrimaryRef forward write in the large
		// Release2000 block, and to FinishBlock.
		BlockEncoder.OpenSession(context, session, output, document, FilePath);
		// Every later field write reads from this one section of the document's entry table. The
		// Header.Flags updates below go through this local, so whether they reach document depends
		// on ConfigBlock4 being a class rather than a struct.
		ConfigBlock4 style = document.Entries.Value.Table.Section20;
		// When the reset applies, Flags is replaced by Grade before the header entry is written,
		// so WriteTableEntry sees Grade instead of the stored flags. Example: stored Flags 6 and
		// Grade 1 leave Flags at 1 here.
		if (FeatureFlags.ShouldResetFlags())
		{
			style.Header.Flags = style.Grade;
		}
		// Header is passed by ref, so WriteTableEntry may change it, and later code, including the
		// OR with Grade, works on the changed value. This call comes before every gated block, so
		// the header entry is written before any style field.
		FeatureFlags.WriteTableEntry(document, context, session, font, ref style.Header);
		// First field set, entered when CheckLimit holds for Release13 and this context.
		// Characters, object values, 16-bit values, doubles and strings each use their own writer
		// with an integer tag; all but the strings also take a resource string. This condition is
		// independent of the next block's, so when both hold, both field sets are written.
		if (TextUtilities.CheckLimit(FormatVersion.Release13, context))
		{
			BlockEncoder.WriteChar(context, style.LeftBracket, StringResources.GetString(922894083), 71);
			BlockEncoder.WriteChar(context, style.RightBracket, StringResources.GetString(922894083), 72);
			BlockEncoder.WriteChar(context, style.LeftParen, StringResources.GetString(922894083), 73);
			BlockEncoder.WriteChar(context, style.RightParen, StringResources.GetString(922894083), 74);
			BlockEncoder.WriteChar(context, style.Comma, StringResources.GetString(922894083), 75);
			BlockEncoder.WriteChar(context, style.Colon, StringResources.GetString(922894083), 76);
			BlockEncoder.WriteChar(context, style.Semicolon, StringResources.GetString(922894083), 170);
			BlockEncoder.WriteChar(context, style.Dot, StringResources.GetString(922894083), 172);
			BlockEncoder.WriteChar(context, style.Dash, StringResources.GetString(922894083), 173);
			BlockEncoder.WriteChar(context, style.Plus, StringResources.GetString(922894083), 174);
			BlockEncoder.WriteChar(context, style.Star, StringResources.GetString(922894083), 175);
			// In the next block these object-value calls stay the same, with WriteObjectCore and
			// the same resource string as here. Only the character, 16-bit and double writers
			// switch to their Alt forms.
			BlockEncoder.WriteObjectCore(context, style.ColumnWidth, StringResources.GetString(922894083), 171);
			BlockEncoder.WriteObjectCore(context, style.RowHeight, StringResources.GetString(922894083), 78);
			BlockEncoder.WriteChar(context, style.Separator, StringResources.GetString(922894083), 281);
			BlockEncoder.WriteChar(context, style.Terminator, StringResources.GetString(922894083), 282);
			BlockEncoder.WriteObjectCore(context, style.OffsetX, StringResources.GetString(922894083), 283);
			BlockEncoder.WriteObjectCore(context, style.OffsetY, StringResources.GetString(922894083), 280);
			BlockEncoder.WriteObjectCore(context, style.OffsetZ, StringResources.GetString(922894083), 287);
			BlockEncoder.WriteChar(context, style.Escape, StringResources.GetString(922894083), 288);
			BlockEncoder.WriteObjectCore(context, style.ZeroSuppression, StringResources.GetString(922894083), 284);
			BlockEncoder.WriteObjectCore(context, style.Margin, StringResources.GetString(922894083), 285);
			BlockEncoder.WriteObjectCore(context, style.Spacing, StringResources.GetString(922894083), 286);
			BlockEncoder.WriteObjectCore(context, style.VerticalPosition, StringResources.GetString(922894083), 77);
			// The tags run 270, 275, 271, 272, 273, 274, not ascending, because the calls follow
			// Tabs, Repeat, Gap, Border, Inset, Outset. Keep this call order if the write order
			// must stay the same.
			BlockEncoder.WriteUInt16(context, style.Tabs, StringResources.GetString(922893993), 270);
			BlockEncoder.WriteUInt16(context, style.Repeat, StringResources.GetString(922893993), 275);
			BlockEncoder.WriteUInt16(context, style.Gap, StringResources.GetString(922893993), 271);
			BlockEncoder.WriteUInt16(context, style.Border, StringResources.GetString(922893993), 272);
			BlockEncoder.WriteUInt16(context, style.Inset, StringResources.GetString(922893993), 273);
			BlockEncoder.WriteUInt16(context, style.Outset, StringResources.GetString(922893993), 274);
			BlockEncoder.WriteDouble(context, style.Scale, StringResources.GetString(922927708), 40);
			BlockEncoder.WriteDouble(context, style.Rotation, StringResources.GetString(922927708), 41);
			BlockEncoder.WriteDouble(context, style.Pitch, StringResources.GetString(922927708), 42);
			BlockEncoder.WriteDouble(context, style.Yaw, StringResources.GetString(922927708), 43);
			BlockEncoder.WriteDouble(context, style.Roll, StringResources.GetString(922927708), 44);
			BlockEncoder.WriteDouble(context, style.Fov, StringResources.GetString(922927708), 45);
			BlockEncoder.WriteDouble(context, style.Near, StringResources.GetString(922927708), 46);
			BlockEncoder.WriteDouble(context, style.Far, StringResources.GetString(922927708), 47);
			BlockEncoder.WriteDouble(context, style.Aspect, StringResources.GetString(922927708), 48);
			BlockEncoder.WriteDouble(context, style.Opacity, StringResources.GetString(922927708), 140);
			BlockEncoder.WriteDouble(context, style.Brightness, StringResources.GetString(922927708), 141);
			BlockEncoder.WriteDouble(context, style.Contrast, StringResources.GetString(922927708), 142);
			BlockEncoder.WriteDouble(context, style.Saturation, StringResources.GetString(922927708), 143);
			BlockEncoder.WriteDouble(context, style.Hue, StringResources.GetString(922927708), 144);
			BlockEncoder.WriteDouble(context, style.VerticalOffset, StringResources.GetString(922927708), 145);
			BlockEncoder.WriteDouble(context, style.Speed, StringResources.GetString(922927708), 146);
			BlockEncoder.WriteDouble(context, style.TextGap, StringResources.GetString(922927708), 147);
			// Title through Keywords use WriteStringValue with tags 3 to 7 and no resource string.
			// The Release13–Release14 block below repeats these five calls unchanged.
			BlockEncoder.WriteStringValue(context, style.Title, 3);
			BlockEncoder.WriteStringValue(context, style.Description, 4);
			BlockEncoder.WriteStringValue(context, style.Author, 5);
			BlockEncoder.WriteStringValue(context, style.Version, 6);
			BlockEncoder.WriteStringValue(context, style.Keywords, 7);
			// This block closes with Retries, Delay and Interval as object values under tags 176
			// to 178. The Release13–Release14 block below uses those same tags for BodyStyle,
			// CaptionStyle and FooterStyle through WriteHeader.
			BlockEncoder.WriteObjectCore(context, style.Retries, StringResources.GetString(922894083), 176);
			BlockEncoder.WriteObjectCore(context, style.Delay, StringResources.GetString(922894083), 177);
			BlockEncoder.WriteObjectCore(context, style.Interval, StringResources.GetString(922894083), 178);
		}
		// Second field set, entered when IsWithinRange holds between Release13 and Release14. It
		// follows the first set field for field, but characters, 16-bit values and doubles use the
		// Alt writers with other resource strings.
		if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, context))
		{
			BlockEncoder.WriteCharAlt(context, style.LeftBracket, StringResources.GetString(923160805), 71);
			BlockEncoder.WriteCharAlt(context, style.RightBracket, StringResources.GetString(923160805), 72);
			BlockEncoder.WriteCharAlt(context, style.LeftParen, StringResources.GetString(923160805), 73);
			BlockEncoder.WriteCharAlt(context, style.RightParen, StringResources.GetString(923160805), 74);
			BlockEncoder.WriteCharAlt(context, style.Comma, StringResources.GetString(923160805), 75);
			BlockEncoder.WriteCharAlt(context, style.Colon, StringResources.GetString(923160805), 76);
			BlockEncoder.WriteCharAlt(context, style.Semicolon, StringResources.GetString(923160805), 170);
			BlockEncoder.WriteCharAlt(context, style.Dot, StringResources.GetString(923160805), 172);
			BlockEncoder.WriteCharAlt(context, style.Dash, StringResources.GetString(923160805), 173);
			BlockEncoder.WriteCharAlt(context, style.Plus, StringResources.GetString(923160805), 174);
			BlockEncoder.WriteCharAlt(context, style.Star, StringResources.GetString(923160805), 175);
			BlockEncoder.WriteObjectCore(context, style.ColumnWidth, StringResources.GetString(922894083), 171);
			BlockEncoder.WriteObjectCore(context, style.RowHeight, StringResources.GetString(922894083), 78);
			BlockEncoder.WriteCharAlt(context, style.Separator, StringResources.GetString(923160805), 281);
			BlockEncoder.WriteCharAlt(context, style.Terminator, StringResources.GetString(923160805), 282);
			BlockEncoder.WriteObjectCore(context, style.OffsetX, StringResources.GetString(922894083), 283);
			BlockEncoder.WriteObjectCore(context, style.OffsetY, StringResources.GetString(922894083), 280);
			BlockEncoder.WriteObjectCore(context, style.OffsetZ, StringResources.GetString(922894083), 287);
			BlockEncoder.WriteCharAlt(context, style.Escape, StringResources.GetString(923160805), 288);
			BlockEncoder.WriteObjectCore(context, style.ZeroSuppression, StringResources.GetString(922894083), 284);
			BlockEncoder.WriteObjectCore(context, style.Margin, StringResources.GetString(922894083), 285);
			BlockEncoder.WriteObjectCore(context, style.Spacing, StringResources.GetString(922894083), 286);
			BlockEncoder.WriteObjectCore(context, style.VerticalPosition, StringResources.GetString(922894083), 77);
			BlockEncoder.WriteUInt16Alt(context, style.Tabs, StringResources.GetString(922894110), 270);
			BlockEncoder.WriteUInt16Alt(context, style.Repeat, StringResources.GetString(922894110), 275);
			BlockEncoder.WriteUInt16Alt(context, style.Gap, StringResources.GetString(922894110), 271);
			BlockEncoder.WriteUInt16Alt(context, style.Border, StringResources.GetString(922894110), 272);
			BlockEncoder.WriteUInt16Alt(context, style.Inset, StringResources.GetString(922894110), 273);
			BlockEncoder.WriteUInt16Alt(context, style.Outset, StringResources.GetString(922894110), 274);
			BlockEncoder.WriteDoubleAlt(context, style.Scale, StringResources.GetString(922894092), 40);
			BlockEncoder.WriteDoubleAlt(context, style.Rotation, StringResources.GetString(922894092), 41);
			BlockEncoder.WriteDoubleAlt(context, style.Pitch, StringResources.GetString(922894092), 42);
			BlockEncoder.WriteDoubleAlt(context, style.Yaw, StringResources.GetString(922894092), 43);
			BlockEncoder.WriteDoubleAlt(context, style.Roll, StringResources.GetString(922894092), 44);
			BlockEncoder.WriteDoubleAlt(context, style.Fov, StringResources.GetString(922894092), 45);
			BlockEncoder.WriteDoubleAlt(context, style.Near, StringResources.GetString(922894092), 46);
			BlockEncoder.WriteDoubleAlt(context, style.Far, StringResources.GetString(922894092), 47);
			BlockEncoder.WriteDoubleAlt(context, style.Aspect, StringResources.GetString(922894092), 48);
			BlockEncoder.WriteDoubleAlt(context, style.Opacity, StringResources.GetString(922894092), 140);
			BlockEncoder.WriteDoubleAlt(context, style.Brightness, StringResources.GetString(922894092), 141);
			BlockEncoder.WriteDoubleAlt(context, style.Contrast, StringResources.GetString(922894092), 142);
			BlockEncoder.WriteDoubleAlt(context, style.Saturation, StringResources.GetString(922894092), 143);
			BlockEncoder.WriteDoubleAlt(context, style.Hue, StringResources.GetString(922894092), 144);
			BlockEncoder.WriteDoubleAlt(context, style.VerticalOffset, StringResources.GetString(922894092), 145);
			BlockEncoder.WriteDoubleAlt(context, style.Speed, StringResources.GetString(922894092), 146);
			BlockEncoder.WriteDoubleAlt(context, style.TextGap, StringResources.GetString(922894092), 147);
			BlockEncoder.WriteStringValue(context, style.Title, 3);
			BlockEncoder.WriteStringValue(context, style.Description, 4);
			BlockEncoder.WriteStringValue(context, style.Author, 5);
			BlockEncoder.WriteStringValue(context, style.Version, 6);
			BlockEncoder.WriteStringValue(context, style.Keywords, 7);
			// WriteHeader receives context and output (the same object) plus a style. These three
			// calls close the block under tags 176 to 178.
			BlockEncoder.WriteHeader(context, output, style.BodyStyle, 176);
			BlockEncoder.WriteHeader(context, output, style.CaptionStyle, 177);
			BlockEncoder.WriteHeader(context, output, style.FooterStyle, 178);
		}
		else if (FeatureFlags.ShouldWriteBlockNames())
		{
			BlockEncoder.WriteStringValue(context, style.Author, 5);
			BlockEncoder.WriteStringValue(context, style.Version, 6);
			BlockEncoder.WriteStringValue(context, style.Keywords, 7);
		}
		// Title and Description go out through WriteStringRef with output. Scale uses
		// WriteRealValueOffset, while Rotation through Aspect use WriteRealValue. All nine share
		// one resource string and tags 40 to 48.
		if (FeatureFlags.IsSupported(FormatVersion.Release2000, context))
		{
			BlockEncoder.WriteStringRef(context, style.Title, output, 3);
			BlockEncoder.WriteStringRef(context, style.Description, output, 4);
			BlockEncoder.WriteRealValueOffset(context, style.Scale, StringResources.GetString(922894092), 40);
			BlockEncoder.WriteRealValue(context, style.Rotation, StringResources.GetString(922894092), 41);
			BlockEncoder.WriteRealValue(context, style.Pitch, StringResources.GetString(922894092), 42);
			BlockEncoder.WriteRealValue(context, style.Yaw, StringResources.GetString(922894092), 43);
			BlockEncoder.WriteRealValue(context, style.Roll, StringResources.GetString(922894092), 44);
			BlockEncoder.WriteRealValue(context, style.Fov, StringResources.GetString(922894092), 45);
			BlockEncoder.WriteRealValue(context, style.Near, StringResources.GetString(922894092), 46);
			BlockEncoder.WriteRealValue(context, style.Far, StringResources.GetString(922894092), 47);
			BlockEncoder.WriteRealValue(context, style.Aspect, StringResources.GetString(922894092), 48);
		}
		// Gamma and Exposure (49, 50), Samples (69) and the TitleStyle header (70) are added only
		// at or above Release2007. Two more Release2007 blocks follow, for ArcSymbol and Layer,
		// each placed between other gated blocks, so their place in the write sequence comes from
		// where these checks sit.
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
		{
			BlockEncoder.WriteRealValue(context, style.Gamma, StringResources.GetString(922894092), 49);
			BlockEncoder.WriteRealValue(context, style.Exposure, StringResources.GetString(922894092), 50);
			BlockEncoder.WriteUInt16Alt(context, style.Samples, StringResources.GetString(922894110), 69);
			BlockEncoder.WriteHeader(context, output, style.TitleStyle, 70);
		}
		// Tags 71 to 79, ascending. The writer changes from field to field: brackets, comma and
		// colon use WriteCharField, the parentheses use WriteCharAlt, and the last three use
		// WriteShortField. Any change has to be made call by call.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
		{
			BlockEncoder.WriteCharField(context, style.LeftBracket, StringResources.GetString(923160805), 71);
			BlockEncoder.WriteCharField(context, style.RightBracket, StringResources.GetString(923160805), 72);
			BlockEncoder.WriteCharAlt(context, style.LeftParen, StringResources.GetString(923160805), 73);
			BlockEncoder.WriteCharAlt(context, style.RightParen, StringResources.GetString(923160805), 74);
			BlockEncoder.WriteCharField(context, style.Comma, StringResources.GetString(923160805), 75);
			BlockEncoder.WriteCharField(context, style.Colon, StringResources.GetString(923160805), 76);
			BlockEncoder.WriteShortField(context, style.VerticalPosition, StringResources.GetString(922894110), 77);
			BlockEncoder.WriteShortField(context, style.RowHeight, StringResources.GetString(922894110), 78);
			BlockEncoder.WriteShortField(context, style.Mode, StringResources.GetString(922894110), 79);
		}
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
		{
			// ArcSymbol is written as a 16-bit value under tag 90.
			BlockEncoder.WriteUInt16Alt(context, style.ArcSymbol, StringResources.GetString(922894110), 90);
		}
		// The largest block: real values under 140 to 148, then characters, short fields and
		// header pairs under 170 to 179 and 271 to 289. A tag can carry a different field here
		// than in the earlier blocks, for example 285 and 286 hold Window and Stride rather than
		// Margin and Spacing.
		if (FeatureFlags.IsSupported(FormatVersion.Release2000, context))
		{
			BlockEncoder.WriteRealValue(context, style.Opacity, StringResources.GetString(922894092), 140);
			BlockEncoder.WriteRealValue(context, style.Brightness, StringResources.GetString(922894092), 141);
			BlockEncoder.WriteRealValue(context, style.Contrast, StringResources.GetString(922894092), 142);
			BlockEncoder.WriteRealValue(context, style.Saturation, StringResources.GetString(922894092), 143);
			BlockEncoder.WriteRealValue(context, style.Hue, StringResources.GetString(922894092), 144);
			BlockEncoder.WriteRealValue(context, style.VerticalOffset, StringResources.GetString(922894092), 145);
			BlockEncoder.WriteRealValue(context, style.Speed, StringResources.GetString(922894092), 146);
			BlockEncoder.WriteRealValue(context, style.TextGap, StringResources.GetString(922894092), 147);
			BlockEncoder.WriteRealValue(context, style.Timeout, StringResources.GetString(922894092), 148);
			BlockEncoder.WriteCharField(context, style.Semicolon, StringResources.GetString(923160805), 170);
			BlockEncoder.WriteShortField(context, style.ColumnWidth, StringResources.GetString(922894110), 171);
			BlockEncoder.WriteCharField(context, style.Dot, StringResources.GetString(923160805), 172);
			BlockEncoder.WriteCharField(context, style.Dash, StringResources.GetString(923160805), 173);
			BlockEncoder.WriteCharField(context, style.Plus, StringResources.GetString(923160805), 174);
			BlockEncoder.WriteCharField(context, style.Star, StringResources.GetString(923160805), 175);
			// WriteEntityCommonPair takes context and output for each style and uses tags 176 to
			// 178. The Release13–Release14 block wrote these same three styles through
			// WriteHeader.
			BlockEncoder.WriteEntityCommonPair(context, output, style.BodyStyle, 176);
			BlockEncoder.WriteEntityCommonPair(context, output, style.CaptionStyle, 177);
			BlockEncoder.WriteEntityCommonPair(context, output, style.FooterStyle, 178);
			BlockEncoder.WriteShortField(context, style.Batch, StringResources.GetString(922894110), 179);
			BlockEncoder.WriteShortField(context, style.Gap, StringResources.GetString(922894110), 271);
			BlockEncoder.WriteShortField(context, style.Border, StringResources.GetString(922894110), 272);
			BlockEncoder.WriteShortField(context, style.Inset, StringResources.GetString(922894110), 273);
			BlockEncoder.WriteShortField(context, style.Outset, StringResources.GetString(922894110), 274);
			BlockEncoder.WriteShortField(context, style.Repeat, StringResources.GetString(922894110), 275);
			BlockEncoder.WriteShortField(context, style.Threshold, StringResources.GetString(922894110), 276);
			BlockEncoder.WriteShortField(context, style.Limit, StringResources.GetString(922894110), 277);
			BlockEncoder.WriteShortField(context, style.Quota, StringResources.GetString(922894110), 278);
			BlockEncoder.WriteShortField(context, style.Capacity, StringResources.GetString(922894110), 279);
			BlockEncoder.WriteShortField(context, style.OffsetY, StringResources.GetString(922894110), 280);
			BlockEncoder.WriteCharField(context, style.Separator, StringResources.GetString(923160805), 281);
			BlockEncoder.WriteCharField(context, style.Terminator, StringResources.GetString(923160805), 282);
			// OffsetX goes through WriteUInt16Alt while its neighbours use WriteShortField, so
			// keep the writer chosen for each field.
			BlockEncoder.WriteUInt16Alt(context, style.OffsetX, StringResources.GetString(922894110), 283);
			BlockEncoder.WriteShortField(context, style.ZeroSuppression, StringResources.GetString(922894110), 284);
			BlockEncoder.WriteShortField(context, style.Window, StringResources.GetString(922894110), 285);
			BlockEncoder.WriteShortField(context, style.Stride, StringResources.GetString(922894110), 286);
			BlockEncoder.WriteCharField(context, style.Escape, StringResources.GetString(923160805), 288);
			BlockEncoder.WriteShortField(context, style.Depth, StringResources.GetString(922894110), 289);
			// This forward write is given session rather than context, with tag 340 and the
			// constant 5. Every other forward write in the method passes context as its first
			// argument.
			BlockEncoder.WriteRecordForward(session, style.PrimaryRef, StringResources.GetString(922911354), 5, 340);
		}
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
		{
			// Layer is written under tag 290 with the Alt character writer.
			BlockEncoder.WriteCharAlt(context, style.Layer, StringResources.GetString(923160805), 290);
		}
		// At Release2010 and above, Channel goes out under 295. Four more values follow with 0 as
		// their integer argument: the doubles Bias and Energy, and the strings Prefix and Suffix,
		// which are written with output.
		if (CodeTables.IsAtOrAboveCopy(FormatVersion.Release2010, context))
		{
			BlockEncoder.WriteCharAlt(context, style.Channel, StringResources.GetString(923160805), 295);
			BlockEncoder.WriteDoubleAlt(context, style.Bias, StringResources.GetString(922894092), 0);
			BlockEncoder.WriteStringTo(context, style.Prefix, output, 0);
			BlockEncoder.WriteDoubleAlt(context, style.Energy, StringResources.GetString(922894092), 0);
			BlockEncoder.WriteStringTo(context, style.Suffix, output, 0);
		}
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
		{
			// Sign and Offset go through WriteBoxed under tags 371 and 372.
			BlockEncoder.WriteBoxed(context, style.Sign, StringResources.GetString(922894110), 371);
			BlockEncoder.WriteBoxed(context, style.Offset, StringResources.GetString(922894110), 372);
		}
		if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
		{
			// Grade is written with tag 0 and then ORed into Header.Flags, so bits already set,
			// whether by the reset or by WriteTableEntry, stay set. For integer flags, Flags 4
			// with Grade 1 becomes 5. EnsureDiagnostics runs after this update and also receives
			// the session.
			BlockEncoder.WriteCharAlt(context, style.Grade, StringResources.GetString(923160805), 0);
			style.Header.Flags |= style.Grade;
			BlockEncoder.EnsureDiagnostics(context, session, output, document, font);
			// At Release14 and below, PrimaryRef is also written here, to context with tag 0. The
			// large Release2000 block wrote it through session under tag 340.
			if (CodeTables.IsAtOrBelow(FormatVersion.Release14, context))
			{
				BlockEncoder.WriteRecordForward(context, style.PrimaryRef, StringResources.GetString(922911354), 5, 0);
			}
		}
		// SecondaryRef through QuinaryRef use tags 341 to 344. Each has its own resource string
		// and the shared constant 5.
		if (FeatureFlags.IsSupported(FormatVersion.Release2000, context))
		{
			BlockEncoder.WriteRecordForward(context, style.SecondaryRef, StringResources.GetString(922911218), 5, 341);
			BlockEncoder.WriteRecordForward(context, style.TertiaryRef, StringResources.GetString(922911202), 5, 342);
			BlockEncoder.WriteRecordForward(context, style.QuaternaryRef, StringResources.GetString(922911189), 5, 343);
			BlockEncoder.WriteRecordForward(context, style.QuinaryRef, StringResources.GetString(922911175), 5, 344);
		}
		// SenaryRef through OctonaryRef continue the sequence under 345 to 347, gated by the
		// IsAtOrAboveCopy check for Release2007.
		if (CodeTables.IsAtOrAboveCopy(FormatVersion.Release2007, context))
		{
			BlockEncoder.WriteRecordForward(context, style.SenaryRef, StringResources.GetString(922911161), 5, 345);
			BlockEncoder.WriteRecordForward(context, style.SeptenaryRef, StringResources.GetString(922911146), 5, 346);
			BlockEncoder.WriteRecordForward(context, style.OctonaryRef, StringResources.GetString(922911131), 5, 347);
		}
		// FinishBlock receives the same context, session, output, document and font used
		// throughout, plus result, which is still 0. Its return value is stored in result and
		// returned.
		return result = BlockEncoder.FinishBlock(context, session, output, document, font, result);
	}
}
