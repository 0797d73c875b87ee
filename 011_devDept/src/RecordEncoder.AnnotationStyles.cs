internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Writes the record at Section61 of the document's table through a buffer/target pair. target
    /// is the same WriteContext object as context, so writes to either go to one place. buffer is a
    /// fresh, separate context that only some calls write to. FinishBlock receives both contexts.
    /// result is still 0 when FinishBlock is called, so the returned value is whatever FinishBlock
    /// produces. WriteSymbol, WriteLabel, WriteStyle, WriteHeading and WriteEmpty all follow this
    /// same open, write, finish pattern.
    /// </summary>
    public static int WriteConfig(string name, ObjectRecord document, WriteContext context, FontFile fonts, ObjectType type)
    {
        int result = 0;
        WriteContext buffer = new WriteContext();
        WriteContext target = context;
        // OpenSession comes before any field is written, so whatever it sets up on context, buffer
        // or target is in place for every later write.
        BlockEncoder.OpenSession(context, buffer, target, document, name);
        ConfigBlock config = document.Entries.Value.Table.Section61;
        // The trailing integer on each write call differs from field to field, and several uint16
        // fields pass 0. Keep each field's number with its field when reordering or adding writes,
        // because the written sequence follows the order of these calls.
        BlockEncoder.WriteStringTo(context, config.Extents.PrimaryName, target, 1);
        BlockEncoder.WriteStringTo(context, config.Extents.SecondaryName, target, 2);
        BlockEncoder.WriteUInt16Alt(context, config.Extents.Mode, StringResources.GetString(922894110), 0);
        BlockEncoder.WriteDoubleAlt(context, config.Extents.Width, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(context, config.Extents.Height, StringResources.GetString(922894092), 41);
        BlockEncoder.WriteDoubleAlt(context, config.Extents.Depth, StringResources.GetString(922894092), 42);
        BlockEncoder.WriteDoubleAlt(context, config.Extents.Gap, StringResources.GetString(922894092), 43);
        BlockEncoder.WriteDoubleAlt(context, config.Extents.Extension, StringResources.GetString(922894092), 44);
        BlockEncoder.WriteDoubleAlt(context, config.Extents.Increment, StringResources.GetString(922894092), 45);
        BlockEncoder.WriteStringTo(context, config.Extents.Suffix, target, 4);
        BlockEncoder.ForwardDumpPair(context, config.Extents.SizePair, 46);
        BlockEncoder.WriteUInt16Alt(context, config.Extents.AlignMode, StringResources.GetString(922894110), 0);
        BlockEncoder.WriteUInt16Alt(context, config.Extents.FitMode, StringResources.GetString(922894110), 0);
        BlockEncoder.WriteUInt16Alt(context, config.Extents.FillMode, StringResources.GetString(922894110), 0);
        BlockEncoder.ForwardDumpPair(context, config.Extents.ScalePair, 48);
        BlockEncoder.ForwardDumpPair(context, config.Extents.TextPair, 140);
        // Targets at or below Release2000 get the style as a name string. Newer targets get it as
        // a record reference instead, so exactly one of the two forms is written.
        if (CodeTables.IsAtOrBelow(FormatVersion.Release2000, context))
        {
            // The name is filled in only when ResolveNames is on, a StyleRef exists, and StyleName
            // is null or empty. The resolved name is stored back into config, so the document's
            // StyleName is changed as a side effect. Later writes see the stored name instead of
            // resolving it again.
            if (FeatureFlags.ResolveNames && config.Extents.StyleRef != null && string.IsNullOrEmpty(config.Extents.StyleName))
            {
                config.Extents.StyleName = ObjectFactory.ResolveName(fonts, StringResources.GetString(922890791), config.Extents.StyleRef);
            }
            BlockEncoder.WriteStringTo(context, config.Extents.StyleName, target, 6);
        }
        else
        {
            // On newer targets, the StyleRef reference is skipped whenever IsSuppressed returns
            // true.
            if (!FeatureFlags.IsSuppressed())
            {
                BlockEncoder.WriteRecordForward(context, config.Extents.StyleRef, StringResources.GetString(922919205), 4, 6);
            }
        }
        // Advance is called after the if/else, so it runs on both the old-format and new-format
        // paths.
        FeatureFlags.Advance();
        BlockEncoder.WriteDoubleAlt(context, config.Extents.OffsetX, StringResources.GetString(922894092), 142);
        BlockEncoder.WriteDoubleAlt(context, config.Extents.OffsetY, StringResources.GetString(922894092), 143);
        FeatureFlags.IsSuppressed();
        BlockEncoder.WriteStringTo(context, config.Extents.FontName, target, 7);
        BlockEncoder.WriteUInt16Alt(context, config.Extents.Precision, StringResources.GetString(922894110), 75);
        BlockEncoder.WriteDoubleAlt(context, config.Extents.LineScale, StringResources.GetString(922894092), 147);
        BlockEncoder.ForwardDumpPair(context, config.Extents.RoundPair, 148);
        // These three uint16 fields exist only from Release2004 on. Older targets skip them and go
        // straight from RoundPair to the later fields.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, context))
        {
            BlockEncoder.WriteUInt16Alt(context, config.Extents.Justify, StringResources.GetString(922894110), 76);
            BlockEncoder.WriteUInt16Alt(context, config.Extents.VerticalJustify, StringResources.GetString(922894110), 77);
            BlockEncoder.WriteUInt16Alt(context, config.Extents.ZeroSuppression, StringResources.GetString(922894110), 78);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
        {
            // BlockRef goes into buffer rather than context, and only for Release2007 and later.
            BlockEncoder.WriteRecordForward(buffer, config.Extents.BlockRef, StringResources.GetString(922923052), 4, 333);
        }
        BlockEncoder.WriteStringTo(context, config.Name, target, 1);
        FeatureFlags.IsSuppressed();
        BlockEncoder.WriteUInt16Alt(context, config.Major, StringResources.GetString(922894110), 71);
        BlockEncoder.WriteUInt16Alt(context, config.Minor, StringResources.GetString(922894110), 0);
        BlockEncoder.WriteEnvelope(context, config.Span, 0);
        BlockEncoder.WritePair(context, config.StartColor, 10);
        BlockEncoder.WritePair(context, config.EndColor, 11);
        FeatureFlags.IsSuppressed();
        BlockEncoder.WriteEnvelope(context, config.Horizontal, 13);
        BlockEncoder.WriteEnvelope(context, config.Vertical, 16);
        BlockEncoder.WriteEnvelope(context, config.Depth, 17);
        BlockEncoder.WriteDoubleAlt(context, config.Threshold, StringResources.GetString(922894092), 0);
        BlockEncoder.WriteUInt16Alt(context, config.Level, StringResources.GetString(922894110), 76);
        BlockEncoder.WriteEnvelope(context, config.Tolerance, 0);
        BlockEncoder.WriteEnvelope(context, config.Limit, 0);
        // Flags is written only from Release2004 on. The same version test guards the Anchors
        // array further down.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, context))
        {
            BlockEncoder.WriteUInt32Alt(context, config.Flags, StringResources.GetString(922894101), 0);
        }
        // In this writer the Pivot, Corner, Offset and Size references come after
        // EnsureDiagnostics, whereas the other writers call it just before FinishBlock. Moving
        // these writes to the other side of that call changes where they land relative to whatever
        // EnsureDiagnostics writes.
        BlockEncoder.EnsureDiagnostics(context, buffer, target, document, fonts);
        BlockEncoder.WriteRecordForward(context, config.Pivot, StringResources.GetString(922936310), 4, 330);
        BlockEncoder.WriteEntityRef(context, config.Corner, StringResources.GetString(922936291), 4, 331);
        BlockEncoder.WriteEntityRef(context, config.Offset, StringResources.GetString(922936269), 5, 346);
        BlockEncoder.WriteEntityRef(context, config.Size, StringResources.GetString(922936254), 5, 345);
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, context))
        {
            // The Anchors array goes into buffer, with (int)config.Flags as its second argument.
            // Both this write and the Flags write need Release2004 or later, so they always appear
            // together.
            BlockEncoder.WriteRecordArrayForward(buffer, config.Anchors, (int)config.Flags, 4, 0);
        }
        return result = BlockEncoder.FinishBlock(context, buffer, target, document, fonts, result);
    }

    /// <summary>
    /// Writes the record at Section78. Release2007+ targets and older targets get different field
    /// sets. Newer targets also get one sub-block per entry in Items.
    /// </summary>
    public static int WriteSymbol(string name, ObjectRecord document, WriteContext context, FontFile fonts, ObjectType type)
    {
        int result = 0;
        WriteContext buffer = new WriteContext();
        WriteContext target = context;
        BlockEncoder.OpenSession(context, buffer, target, document, name);
        SymbolEntry symbol = document.Entries.Value.Table.Section78;
        // When SkipRecord returns true the method returns 0 at once. It does not call
        // EnsureDiagnostics or FinishBlock, even though OpenSession has already run on context and
        // buffer.
        if (FeatureFlags.SkipRecord(context, document))
        {
            return 0;
        }
        // The version is checked here with ServiceResolver.IsAtLeast, while the other gates in
        // this class use CodeTables. This same check also decides whether the Items loop below
        // runs.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            BlockEncoder.WriteStringTo(context, symbol.Label, target, 3);
            BlockEncoder.WriteUInt16Alt(context, symbol.Level, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(context, symbol.Rank, StringResources.GetString(922894110), 71);
            BlockEncoder.WriteDoubleAlt(context, symbol.MinValue, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(context, symbol.MaxValue, StringResources.GetString(922894092), 41);
            BlockEncoder.WriteCharAlt(context, symbol.Prefix, StringResources.GetString(923160805), 280);
            BlockEncoder.WriteCharAlt(context, symbol.Suffix, StringResources.GetString(923160805), 281);
        }
        else
        {
            // Older targets get Separator first, then Label, Offset and Length. Owner is written
            // to buffer rather than context. The two End values go through FeatureFlags.WriteNamed
            // under one shared string id.
            BlockEncoder.WriteCharValue(context, symbol.Separator, StringResources.GetString(922894083), 70);
            BlockEncoder.WriteStringTo(context, symbol.Label, target, 3);
            BlockEncoder.WriteUInt32Alt(context, symbol.Offset, StringResources.GetString(922894101), 0);
            BlockEncoder.WriteUInt32Alt(context, symbol.Length, StringResources.GetString(922894101), 0);
            BlockEncoder.WriteRecordForward(buffer, symbol.Owner, StringResources.GetString(922919190), 3, 0);
            FeatureFlags.WriteNamed(StringResources.GetString(922917448), symbol.End.First, context, 90);
            FeatureFlags.WriteNamed(StringResources.GetString(922917448), symbol.End.Last, context, 91);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            // Stride is set to 3 on the symbol before the items are written, so the record is
            // changed as part of encoding.
            symbol.Stride = 3u;
            // Each item writes, in this order: its Footer to buffer, Weight, Flags, the left and
            // right buffers, Marker, one group per section, and finally the offsets and label. An
            // empty Items array writes nothing here.
            for (int k = 0; k < symbol.Items.Length; k++)
            {
                ParseState state = symbol.Items[k];
                BlockEncoder.ForwardStringDump(buffer, state.Footer, StringResources.GetString(922935862), 5, 7);
                BlockEncoder.WriteDoubleField(context, state.Weight, StringResources.GetString(922894092), 140);
                BlockEncoder.WriteUInt16Alt(context, state.Flags, StringResources.GetString(922894110), 170);
                BlockEncoder.WriteEntityCommonVersioned(context, target, state.LeftBuffer, 62);
                BlockEncoder.WriteEntityCommonVersioned(context, target, state.RightBuffer, 63);
                BlockEncoder.WriteObjectField(context, state.Marker, StringResources.GetString(923160805), 283);
                // Checksum is set to 6 on the local state just before its sections are written.
                state.Checksum = 6u;
                // The trailing number of each write grows with the section index. For example, i =
                // 2 gives 276 for the code, 30 for the symbol and 66 for the cache. Section order
                // therefore decides which numbers each token gets.
                for (int i = 0; i < state.Sections.Length; i++)
                {
                    ScriptToken token = state.Sections[i];
                    BlockEncoder.WriteObjectRecord(context, token.code, StringResources.GetString(922894110), 274 + i);
                    BlockEncoder.WriteCharAlt(context, token.symbol, StringResources.GetString(923160805), 28 + i);
                    BlockEncoder.WriteEntityCommonVersioned(context, target, token.cache, 64 + i);
                }
                // This Release2007 test repeats, through CodeTables, the outer ServiceResolver
                // gate that the loop is already inside.
                if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
                {
                    BlockEncoder.WriteObjectAlt2(context, state.StartOffset, StringResources.GetString(922894101), 90);
                    BlockEncoder.WriteObjectAlt2(context, state.EndOffset, StringResources.GetString(922894101), 91);
                    // The item's label goes to target, which is the same object as context.
                    FeatureFlags.EmitLabel(target, state.Label, 1);
                }
            }
        }
        BlockEncoder.EnsureDiagnostics(context, buffer, target, document, fonts);
        return result = BlockEncoder.FinishBlock(context, buffer, target, document, fonts, result);
    }

    /// <summary>
    /// Writes the Section73 record as five fields in fixed order: Index, Text, OffsetX, OffsetY and
    /// Prefix. No field depends on the target version.
    /// </summary>
    public static int WriteLabel(string name, ObjectRecord document, WriteContext context, FontFile fonts, ObjectType type)
    {
        int result = 0;
        WriteContext buffer = new WriteContext();
        WriteContext target = context;
        BlockEncoder.OpenSession(context, buffer, target, document, name);
        LabelRecord label = document.Entries.Value.Table.Section73;
        BlockEncoder.WriteUInt16Alt(context, label.Index, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteStringTo(context, label.Text, target, 300);
        BlockEncoder.WriteDoubleAlt(context, label.OffsetX, StringResources.GetString(922894092), 140);
        BlockEncoder.WriteDoubleAlt(context, label.OffsetY, StringResources.GetString(922894092), 141);
        BlockEncoder.WriteCharAlt(context, label.Prefix, StringResources.GetString(923160805), 290);
        BlockEncoder.EnsureDiagnostics(context, buffer, target, document, fonts);
        return result = BlockEncoder.FinishBlock(context, buffer, target, document, fonts, result);
    }

    /// <summary>
    /// Writes the Style record. Some fields appear only for Release2010 and Release2013 targets,
    /// and one field depends on the stored Left value.
    /// </summary>
    public static int WriteStyle(string name, ObjectRecord document, WriteContext context, FontFile fonts, ObjectType type)
    {
        int result = 0;
        WriteContext buffer = new WriteContext();
        WriteContext target = context;
        BlockEncoder.OpenSession(context, buffer, target, document, name);
        StyleRecord style = document.Entries.Value.Table.Style;
        // Left is written only for Release2010 and newer targets. When ForceLatest returns true,
        // Left is first overwritten with 2 in the record itself. Track is then passed the value
        // that was written, along with 10.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
        {
            if (FeatureFlags.ForceLatest())
            {
                style.Left = 2;
            }
            BlockEncoder.WriteUInt16Alt(context, style.Left, StringResources.GetString(922894110), 179);
            FeatureFlags.Track(style.Left, 10);
        }
        // Top, Center and Bottom pass 170, 171 and 172, continuing a run that Level (173) and the
        // column/row group (174 to 178) resume later in this method.
        BlockEncoder.WriteUInt16Alt(context, style.Top, StringResources.GetString(922894110), 170);
        BlockEncoder.WriteUInt16Alt(context, style.Center, StringResources.GetString(922894110), 171);
        BlockEncoder.WriteUInt16Alt(context, style.Bottom, StringResources.GetString(922894110), 172);
        BlockEncoder.WriteUInt32Alt(context, style.Flags, StringResources.GetString(922894101), 90);
        BlockEncoder.WriteDoubleAlt(context, style.Radius, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(context, style.Spacing, StringResources.GetString(922894092), 41);
        BlockEncoder.WriteUInt16Alt(context, style.Level, StringResources.GetString(922894110), 173);
        BlockEncoder.WriteHeader(context, target, style.Primary, 91);
        BlockEncoder.WriteRecordForward(buffer, style.Head, StringResources.GetString(922918361), 5, 340);
        // Count is cast to uint before being handed to WriteGenericValue.
        BlockEncoder.WriteGenericValue(context, (uint)style.Count, StringResources.GetString(922894101), 92);
        BlockEncoder.WriteCharAlt(context, style.Prefix, StringResources.GetString(923160805), 290);
        BlockEncoder.WriteDoubleAlt(context, style.Ratio, StringResources.GetString(922894092), 42);
        BlockEncoder.WriteCharAlt(context, style.Suffix, StringResources.GetString(923160805), 291);
        BlockEncoder.WriteDoubleAlt(context, style.Opacity, StringResources.GetString(922894092), 43);
        BlockEncoder.WriteStringTo(context, style.Name, target, 3);
        BlockEncoder.WriteRecordForward(buffer, style.Tail, StringResources.GetString(922918273), 5, 341);
        BlockEncoder.WriteDoubleAlt(context, style.Angle, StringResources.GetString(922894092), 44);
        BlockEncoder.WriteStringTo(context, style.Caption, target, 300);
        BlockEncoder.WriteRecordForward(buffer, style.Anchor, StringResources.GetString(922935862), 5, 342);
        BlockEncoder.WriteUInt16Alt(context, style.Columns, StringResources.GetString(922894110), 174);
        BlockEncoder.WriteUInt16Alt(context, style.Rows, StringResources.GetString(922894110), 178);
        BlockEncoder.WriteUInt16Alt(context, style.Padding, StringResources.GetString(922894110), 175);
        BlockEncoder.WriteUInt16Alt(context, style.Margin, StringResources.GetString(922894110), 176);
        BlockEncoder.WriteHeader(context, target, style.Secondary, 93);
        BlockEncoder.WriteDoubleAlt(context, style.Threshold, StringResources.GetString(922894092), 45);
        BlockEncoder.WriteCharAlt(context, style.Marker, StringResources.GetString(923160805), 292);
        // Kind is tested against the stored Left value whatever the target version. So a record
        // with Left of 2 or more writes Kind even for a pre-2010 target, where Left itself was not
        // written. For example, Left = 1 skips Kind, and Left = 2 writes it.
        if (style.Left >= 2)
        {
            BlockEncoder.WriteCharAlt(context, style.Kind, StringResources.GetString(923160805), 297);
        }
        BlockEncoder.WriteDoubleAlt(context, style.Scale, StringResources.GetString(922894092), 46);
        BlockEncoder.WriteRecordForward(buffer, style.Block, StringResources.GetString(922918072), 5, 343);
        BlockEncoder.WriteHeader(context, target, style.Tertiary, 94);
        // With UseEmitter on, Position is written as one point through Emitter. Otherwise its
        // components are written as three doubles, passing 47, 49 and 140 for X, Y and Z.
        if (FeatureFlags.UseEmitter)
        {
            Emitter.WritePoint(context, style.Position, StringResources.GetString(922918042), 0);
        }
        else
        {
            BlockEncoder.WriteDoubleAlt(context, style.Position.X, StringResources.GetString(922894092), 47);
            BlockEncoder.WriteDoubleAlt(context, style.Position.Y, StringResources.GetString(922894092), 49);
            BlockEncoder.WriteDoubleAlt(context, style.Position.Z, StringResources.GetString(922894092), 140);
        }
        BlockEncoder.WriteCharAlt(context, style.Symbol, StringResources.GetString(923160805), 293);
        BlockEncoder.WriteDoubleAlt(context, style.Density, StringResources.GetString(922894092), 141);
        BlockEncoder.WriteCharAlt(context, style.Separator, StringResources.GetString(923160805), 294);
        BlockEncoder.WriteUInt16Alt(context, style.Shade, StringResources.GetString(922894110), 177);
        BlockEncoder.WriteDoubleAlt(context, style.Gap, StringResources.GetString(922894092), 142);
        BlockEncoder.WriteCharAlt(context, style.Initial, StringResources.GetString(923160805), 295);
        BlockEncoder.WriteCharAlt(context, style.Terminal, StringResources.GetString(923160805), 296);
        BlockEncoder.WriteDoubleAlt(context, style.Tolerance, StringResources.GetString(922894092), 143);
        // Steps, Repeat and Phase exist only from Release2010 on. They are written with 271, 273,
        // 272 in that order, so the numbers do not follow the call order.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
        {
            BlockEncoder.WriteUInt16Alt(context, style.Steps, StringResources.GetString(922894110), 271);
            BlockEncoder.WriteUInt16Alt(context, style.Repeat, StringResources.GetString(922894110), 273);
            BlockEncoder.WriteUInt16Alt(context, style.Phase, StringResources.GetString(922894110), 272);
        }
        // Tag is written only for Release2013 and later, after every other field of the record.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2013, context))
        {
            BlockEncoder.WriteCharAlt(context, style.Tag, StringResources.GetString(923160805), 298);
        }
        BlockEncoder.EnsureDiagnostics(context, buffer, target, document, fonts);
        return result = BlockEncoder.FinishBlock(context, buffer, target, document, fonts, result);
    }

    /// <summary>
    /// Writes the Heading record as a Kind value followed by its Title string.
    /// </summary>
    public static int WriteHeading(string name, ObjectRecord document, WriteContext context, FontFile fonts, ObjectType type)
    {
        int result = 0;
        WriteContext buffer = new WriteContext();
        WriteContext target = context;
        BlockEncoder.OpenSession(context, buffer, target, document, name);
        TitleRecord heading = document.Entries.Value.Table.Heading;
        BlockEncoder.WriteCharValue(context, heading.Kind, StringResources.GetString(922894083), 280);
        BlockEncoder.WriteStringTo(context, heading.Title, target, 1);
        BlockEncoder.EnsureDiagnostics(context, buffer, target, document, fonts);
        return result = BlockEncoder.FinishBlock(context, buffer, target, document, fonts, result);
    }

    /// <summary>
    /// Opens and finishes a session without writing any field. SkipRecord is still called, but its
    /// result is ignored, so FinishBlock runs whatever it returns. Unlike the other writers, no
    /// EnsureDiagnostics call comes before FinishBlock.
    /// </summary>
    public static int WriteEmpty(string name, ObjectRecord document, WriteContext context, FontFile fonts, ObjectType type)
    {
        int result = 0;
        WriteContext buffer = new WriteContext();
        WriteContext target = context;
        BlockEncoder.OpenSession(context, buffer, target, document, name);
        FeatureFlags.SkipRecord(context, document);
        return result = BlockEncoder.FinishBlock(context, buffer, target, document, fonts, result);
    }
}
