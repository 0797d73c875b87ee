internal sealed partial class RecordEncoder
{

    /// <summary>
    /// Writes the PlayerState found at Entries.Value.Table.Section16 in one of three layouts.
    /// IsStreamMode is checked first, then CheckLimit(Release13), and anything else takes the last
    /// branch. Each layout writes largely the same state fields, but with its own order, writer
    /// methods and version gates. The body and output contexts go through OpenSession,
    /// EnsureDiagnostics and FinishBlock, while most field writes go to context.
    /// </summary>
    public static int WriteRecord3(string name, ObjectRecord document, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        // result stays 0 until it is passed into FinishBlock, whose return value becomes both
        // result and the method's return value.
        int result = 0;
        // body is a fresh WriteContext separate from the caller's context. Session, diagnostics
        // and finish calls receive it next to output.
        WriteContext body = new WriteContext();
        // output is set from context and is passed with it to OpenSession, WriteHeader,
        // EnsureDiagnostics and FinishBlock.
        WriteContext output = context;
        // OpenSession runs before any field is written, with the record name and document.
        BlockEncoder.OpenSession(context, body, output, document, name);
        // Later assignments in this method (ViewMode, ViewWidth, AspectRatio and the lighting
        // defaults) are made through this local state.
        PlayerState state = document.Entries.Value.Table.Section16;
        // state.Reference is passed by ref, so PrepareEntry can change that field before any
        // branch below reads state.
        FeatureFlags.PrepareEntry(document, context, body, fontFile, ref state.Reference);
        // The stream layout comes first, and it puts the 2D extents and snap points at groups 10
        // to 17 ahead of every double.
        if (FeatureFlags.IsStreamMode())
        {
            BlockEncoder.WritePair(context, state.LowerLeft, 10);
            BlockEncoder.WritePair(context, state.UpperRight, 11);
            BlockEncoder.WritePair(context, state.ViewCenter, 12);
            BlockEncoder.WritePair(context, state.SnapBase, 13);
            BlockEncoder.WritePair(context, state.SnapSpacing, 14);
            BlockEncoder.WritePair(context, state.GridSpacing, 15);
            // Direction and target go through DumpTripleWithCount here. The binary-style branch
            // writes the same two fields with WriteTriple and in the opposite order.
            BlockEncoder.DumpTripleWithCount(context, state.ViewDirection, 16);
            BlockEncoder.DumpTripleWithCount(context, state.ViewTarget, 17);

            // Groups 40 to 44 carry the view height, aspect ratio, lens and clip planes. 50 and 51
            // carry the snap and twist angles, all with the same string argument.
            BlockEncoder.WriteDouble(context, state.ViewHeight, (StringResources.GetString(922927708)), 40);
            BlockEncoder.WriteDouble(context, state.AspectRatio, (StringResources.GetString(922927708)), 41);
            BlockEncoder.WriteDouble(context, state.LensLength, (StringResources.GetString(922927708)), 42);
            BlockEncoder.WriteDouble(context, state.FrontClip, (StringResources.GetString(922927708)), 43);
            BlockEncoder.WriteDouble(context, state.BackClip, (StringResources.GetString(922927708)), 44);
            BlockEncoder.WriteDouble(context, state.SnapRotation, (StringResources.GetString(922927708)), 50);
            BlockEncoder.WriteDouble(context, state.TwistAngle, (StringResources.GetString(922927708)), 51);
            // Releases up to 13 write UcsFollow as a char under group 71. Later releases pack UcsFollow
            // and UcsPerViewport into the ViewMode flag bits under the same group.
            if (TextUtilities.CheckLimit(FormatVersion.Release13, context))
            {
                BlockEncoder.WriteChar(context, state.UcsFollow, (StringResources.GetString(922894083)), 71);
            }
            else
            {
                // UcsFollow is shifted left two bits and ORed with UcsPerViewport into ViewMode, so
                // UcsFollow=1 and UcsPerViewport=2 add 1<<2|2 = 6. Any bits already set in ViewMode are
                // kept, because this is an OR and not an assignment.
                state.ViewMode |= System.Convert.ToChar(state.UcsFollow << 2 | state.UcsPerViewport);
                // The ViewMode written here already holds the UcsFollow and UcsPerViewport bits
                // ORed in just above.
                BlockEncoder.DumpFlagBits(context, state.ViewMode, 71);
            }
            // In this layout GridOn (76) is written before SnapOn (75). The Release13 layout keeps
            // the same order.
            BlockEncoder.WriteUInt16(context, state.CircleZoom, (StringResources.GetString(922893993)), 72);
            BlockEncoder.WriteChar(context, state.FastZoom, (StringResources.GetString(922894083)), 73);
            BlockEncoder.WriteChar(context, state.UcsIcon, (StringResources.GetString(922894083)), 74);
            BlockEncoder.WriteChar(context, state.GridOn, (StringResources.GetString(922894083)), 76);
            // SnapOn goes through WriteObjectCore with the same string argument as CircleZoom and
            // SnapIsoPair, not through WriteChar like its char neighbours.
            BlockEncoder.WriteObjectCore(context, state.SnapOn, (StringResources.GetString(922893993)), 75);
            BlockEncoder.WriteChar(context, state.SnapStyle, (StringResources.GetString(922894083)), 77);
            BlockEncoder.WriteUInt16(context, state.SnapIsoPair, (StringResources.GetString(922893993)), 78);
            // RenderMode exists only from Release2000 on, so older outputs leave out group 281
            // entirely.
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
            {
                BlockEncoder.WriteChar(context, state.RenderMode, (StringResources.GetString(922894083)), 281);
            }
            // This gate uses FeatureFlags.SupportsVersion, while the RenderMode gate just above
            // uses ServiceResolver.IsAtLeast, both against Release2000.
            if (FeatureFlags.SupportsVersion(FormatVersion.Release2000, context))
            {
                BlockEncoder.WriteTriple(context, state.UcsOrigin, 110);
                BlockEncoder.WriteTriple(context, state.UcsXAxis, 111);
                BlockEncoder.WriteTriple(context, state.UcsYAxis, 112);
                // NamedUcs is written as a forward record under group 345 whenever this gate
                // passes, whatever OrthographicType is.
                BlockEncoder.WriteRecordForward(context, state.NamedUcs, (StringResources.GetString(922936254)), 5, 345);
                // The BaseUcs record is written only when OrthographicType is nonzero.
                // OrthographicType is written right after it either way.
                if (state.OrthographicType != 0)
                {
                    BlockEncoder.WriteRecordForward(context, state.BaseUcs, (StringResources.GetString(922936269)), 5, 346);
                }
                // OrthographicType (79) and Elevation (146) close the Release2000 block, after the
                // UCS axes and references.
                BlockEncoder.WriteUInt16Alt(context, state.OrthographicType, (StringResources.GetString(922894110)), 79);
                BlockEncoder.WriteDoubleAlt(context, state.Elevation, (StringResources.GetString(922894092)), 146);
            }
            // Release2007 and later add the visual style, grid flags, background and sun records,
            // then the lighting values.
            if (CodeTables.IsAtOrAboveCopy(FormatVersion.Release2007, context))
            {
                BlockEncoder.WriteRecordForward(context, state.VisualStyle, (StringResources.GetString(922938332)), 5, 348);
                BlockEncoder.WriteUInt16Alt(context, state.GridFlags, (StringResources.GetString(922894110)), 60);
                BlockEncoder.WriteUInt16Alt(context, state.GridMajor, (StringResources.GetString(922894110)), 61);
                BlockEncoder.WriteRecordForward(context, state.Background, (StringResources.GetString(922918823)), 4, 332);
                BlockEncoder.WriteRecordForward(context, state.Sun, (StringResources.GetString(922918833)), 5, 361);

                // When defaults are on, DefaultLighting, DefaultLightingType and the settings checksum are
                // overwritten before writing. The values in state are changed, not just the
                // output.
                if (FeatureFlags.UseDefaults())
                {
                    state.DefaultLighting = System.Convert.ToChar(1);
                    state.DefaultLightingType = System.Convert.ToChar(1);
                    state.AmbientColor.Checksum = 250;
                }
                BlockEncoder.WriteCharAlt(context, state.DefaultLighting, (StringResources.GetString(923160805)), 292);
                BlockEncoder.WriteChar(context, state.DefaultLightingType, (StringResources.GetString(922894083)), 282);
                BlockEncoder.WriteDoubleAlt(context, state.LightBrightness, (StringResources.GetString(922894092)), 141);
                BlockEncoder.WriteDoubleAlt(context, state.Contrast, (StringResources.GetString(922894092)), 142);
                // AmbientColor goes out last in this block through WriteHeader under group 63.
                // When UseDefaults is on, its Checksum is already 250 by this point.
                BlockEncoder.WriteHeader(context, output, state.AmbientColor, 63);
            }
            // Name entries and the version tag close the stream layout, after every
            // version-dependent group.
            BlockEncoder.EmitNameEntries(document, context, 4);
            BlockEncoder.EmitVersionTag(document, context, 3);
        }
        else if (TextUtilities.CheckLimit(FormatVersion.Release13, context))
        {
            // The Release13 layout starts with height and ratio, then center, target and
            // direction. It has no version-gated fields.
            BlockEncoder.WriteDouble(context, state.ViewHeight, (StringResources.GetString(922927708)), 40);
            BlockEncoder.WriteDouble(context, state.AspectRatio, (StringResources.GetString(922927708)), 41);
            // The recomputation runs after both values are written, so it changes only
            // state.ViewWidth and not what went out.
            if (FeatureFlags.RecomputeValues)
            {
                // This recomputes ViewWidth as the product of the two values just written, so AspectRatio=2
                // and ViewHeight=5 give ViewWidth=10. ViewWidth itself is not written in this branch.
                state.ViewWidth = state.AspectRatio * state.ViewHeight;
            }
            BlockEncoder.WritePair(context, state.ViewCenter, 12);
            BlockEncoder.DumpTripleWithCount(context, state.ViewTarget, 17);
            BlockEncoder.DumpTripleWithCount(context, state.ViewDirection, 16);
            BlockEncoder.WriteDouble(context, state.TwistAngle, (StringResources.GetString(922927708)), 51);
            BlockEncoder.WriteDouble(context, state.LensLength, (StringResources.GetString(922927708)), 42);
            BlockEncoder.WriteDouble(context, state.FrontClip, (StringResources.GetString(922927708)), 43);
            BlockEncoder.WriteDouble(context, state.BackClip, (StringResources.GetString(922927708)), 44);
            // ViewMode is written under group 71 here, and UcsFollow is written under the same
            // group 71 a few lines below. Both values appear with that code in this layout.
            BlockEncoder.WriteObjectCore(context, state.ViewMode, (StringResources.GetString(922893993)), 71);
            BlockEncoder.WritePair(context, state.LowerLeft, 10);
            BlockEncoder.WritePair(context, state.UpperRight, 11);
            BlockEncoder.WriteChar(context, state.UcsFollow, (StringResources.GetString(922894083)), 71);
            BlockEncoder.WriteUInt16(context, state.CircleZoom, (StringResources.GetString(922893993)), 72);
            BlockEncoder.WriteChar(context, state.FastZoom, (StringResources.GetString(922894083)), 73);
            BlockEncoder.WriteChar(context, state.UcsIcon, (StringResources.GetString(922894083)), 74);
            BlockEncoder.WriteChar(context, state.GridOn, (StringResources.GetString(922894083)), 76);
            // GridSpacing is written here next to GridOn. The stream layout writes it among the
            // points at the start instead.
            BlockEncoder.WritePair(context, state.GridSpacing, 15);
            BlockEncoder.WriteObjectCore(context, state.SnapOn, (StringResources.GetString(922893993)), 75);
            BlockEncoder.WriteChar(context, state.SnapStyle, (StringResources.GetString(922894083)), 77);
            BlockEncoder.WriteUInt16(context, state.SnapIsoPair, (StringResources.GetString(922893993)), 78);
            // The snap angle, base and spacing end this layout, before the shared FinishBlock.
            BlockEncoder.WriteDouble(context, state.SnapRotation, (StringResources.GetString(922927708)), 50);
            BlockEncoder.WritePair(context, state.SnapBase, 13);
            BlockEncoder.WritePair(context, state.SnapSpacing, 14);
        }
        else
        {
            // This layout uses the Alt writers and group 0 for several values, so the order of the
            // calls matters as much as the values.
            BlockEncoder.WriteDoubleAlt(context, state.ViewHeight, (StringResources.GetString(922894092)), 40);
            // ViewWidth is written with group 0 in the binary layout, so its place in the sequence is
            // what identifies it.
            BlockEncoder.WriteDoubleAlt(context, state.ViewWidth, (StringResources.GetString(922894092)), 0);

            // The recomputation runs after ViewWidth is written. The derived AspectRatio matters
            // to output only if WriteExtraRatio is on.
            if (FeatureFlags.RecomputeValues)
            {
                // This recomputes the ratio from ViewWidth over ViewHeight, so 10 / 5 gives 2. A zero ViewHeight
                // gives 0 here, where dividing by zero would give infinity or NaN.
                state.AspectRatio = state.ViewHeight == 0 ? 0 : (state.ViewWidth / state.ViewHeight);
            }
            // WriteExtraRatio adds another group-0 value right after ViewWidth. Its presence
            // shifts the position of every later value in the sequence.
            if (FeatureFlags.WriteExtraRatio)
            {
                BlockEncoder.WriteDoubleAlt(context, state.AspectRatio, (StringResources.GetString(922894092)), 0);
            }
            BlockEncoder.WritePair(context, state.ViewCenter, 12);
            // Target is written before direction with plain WriteTriple, unlike the count-prefixed
            // triples in the other layouts.
            BlockEncoder.WriteTriple(context, state.ViewTarget, 17);
            BlockEncoder.WriteTriple(context, state.ViewDirection, 16);
            BlockEncoder.WriteDoubleAlt(context, state.TwistAngle, (StringResources.GetString(922894092)), 51);
            BlockEncoder.WriteDoubleAlt(context, state.LensLength, (StringResources.GetString(922894092)), 42);
            BlockEncoder.WriteDoubleAlt(context, state.FrontClip, (StringResources.GetString(922894092)), 43);
            BlockEncoder.WriteDoubleAlt(context, state.BackClip, (StringResources.GetString(922894092)), 44);
            // ViewMode is written as it stands. Unlike the stream layout, UcsFollow and
            // UcsPerViewport are not ORed into it and are written as separate values later.
            BlockEncoder.DumpFlagBits(context, state.ViewMode, 71);
            if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, context))
            {
                BlockEncoder.WriteChar(context, state.RenderMode, (StringResources.GetString(922894083)), 281);
            }
            if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
            {
                // The same defaults overwrite as in the stream layout, applied before any lighting
                // or record write in this block.
                if (FeatureFlags.UseDefaults())
                {
                    state.DefaultLighting = System.Convert.ToChar(1);
                    state.DefaultLightingType = System.Convert.ToChar(1);
                    state.AmbientColor.Checksum = 250;
                }
                // Sun is written here only within the Release13 to Release2004 range. The later
                // block writes it again only for 2007 and up.
                if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release2004, context))
                {
                    BlockEncoder.WriteRecordForward(context, state.Sun, (StringResources.GetString(922918833)), 3, 361);
                }
                if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
                {
                    // Background, VisualStyle and Sun go out here in that order. The stream layout
                    // writes VisualStyle first and Background and Sun after the grid flags.
                    BlockEncoder.WriteRecordForward(context, state.Background, (StringResources.GetString(922918823)), 4, 332);
                    BlockEncoder.WriteRecordForward(context, state.VisualStyle, (StringResources.GetString(922938332)), 5, 348);
                    BlockEncoder.WriteRecordForward(context, state.Sun, (StringResources.GetString(922918833)), 3, 361);
                }
                // The lighting flags, brightness and contrast follow the records, and AmbientColor
                // through WriteHeader comes last, as in the stream layout.
                BlockEncoder.WriteCharAlt(context, state.DefaultLighting, (StringResources.GetString(923160805)), 292);
                BlockEncoder.WriteChar(context, state.DefaultLightingType, (StringResources.GetString(922894083)), 282);
                BlockEncoder.WriteDoubleAlt(context, state.LightBrightness, (StringResources.GetString(922894092)), 141);
                BlockEncoder.WriteDoubleAlt(context, state.Contrast, (StringResources.GetString(922894092)), 142);
                BlockEncoder.WriteHeader(context, output, state.AmbientColor, 63);
            }
            // In this layout the extents come after the lighting block, not at the start.
            BlockEncoder.WritePair(context, state.LowerLeft, 10);
            BlockEncoder.WritePair(context, state.UpperRight, 11);
            // UcsFollow is written positionally with group 0, directly after the upper-right
            // extent.
            BlockEncoder.WriteCharAlt(context, state.UcsFollow, (StringResources.GetString(923160805)), 0);

            BlockEncoder.WriteUInt16Alt(context, state.CircleZoom, (StringResources.GetString(922894110)), 72);
            BlockEncoder.WriteCharAlt(context, state.FastZoom, (StringResources.GetString(923160805)), 73);
            // UcsIcon is written through LogCharacter with its own string argument, where its
            // neighbours use WriteCharAlt.
            BlockEncoder.LogCharacter(context, state.UcsIcon, (StringResources.GetString(922928128)), 74);
            BlockEncoder.WriteCharAlt(context, state.GridOn, (StringResources.GetString(923160805)), 76);
            BlockEncoder.WritePair(context, state.GridSpacing, 15);
            BlockEncoder.WriteCharAlt(context, state.SnapOn, (StringResources.GetString(923160805)), 75);
            BlockEncoder.WriteCharAlt(context, state.SnapStyle, (StringResources.GetString(923160805)), 77);
            BlockEncoder.WriteUInt16Alt(context, state.SnapIsoPair, (StringResources.GetString(922894110)), 78);
            // SnapRotation and SnapBase are left out of the stream when the font's char map code is 26.
            // SnapSpacing is written in both cases.
            if (fontFile.CharMap.Code != 26)
            {
                BlockEncoder.WriteDoubleAlt(context, state.SnapRotation, (StringResources.GetString(922894092)), 50);
                BlockEncoder.WritePair(context, state.SnapBase, 13);
            }
            // SnapSpacing follows whichever of the two snap paths ran, so its position depends on
            // the font's char map code.
            BlockEncoder.WritePair(context, state.SnapSpacing, 14);

            if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, context))
            {
                // Marker is written with group 0, so it is identified by coming right after
                // SnapSpacing for Release2000 and up.
                BlockEncoder.WriteCharAlt(context, state.Marker, (StringResources.GetString(923160805)), 0);
                BlockEncoder.WriteCharAlt(context, state.UcsPerViewport, (StringResources.GetString(923160805)), 65);
                BlockEncoder.WriteTriple(context, state.UcsOrigin, 110);
                BlockEncoder.WriteTriple(context, state.UcsXAxis, 111);
                BlockEncoder.WriteTriple(context, state.UcsYAxis, 112);
                BlockEncoder.WriteDoubleAlt(context, state.Elevation, (StringResources.GetString(922894092)), 146);
                // OrthographicType is written unconditionally here, and BaseUcs is written below
                // regardless of its value, unlike the stream layout.
                BlockEncoder.WriteUInt16Alt(context, state.OrthographicType, (StringResources.GetString(922894110)), 79);
            }
            if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
            {
                // The grid flags and major count are written for Release2007 and up. In this
                // layout they come after the UCS block.
                BlockEncoder.WriteUInt16Alt(context, state.GridFlags, (StringResources.GetString(922894110)), 60);
                BlockEncoder.WriteUInt16Alt(context, state.GridMajor, (StringResources.GetString(922894110)), 61);
            }
            // Diagnostics are written before the NamedUcs and BaseUcs references, so those references
            // follow them in the stream.
            BlockEncoder.EnsureDiagnostics(context, body, output, document, fontFile);
            if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, context))
            {
                // NamedUcs and BaseUcs go out through WriteEntityRef here, not WriteRecordForward
                // as in the stream layout.
                BlockEncoder.WriteEntityRef(context, state.NamedUcs, (StringResources.GetString(922936254)), 5, 345);
                BlockEncoder.WriteEntityRef(context, state.BaseUcs, (StringResources.GetString(922936269)), 5, 346);
            }
        }

        // FinishBlock gets both contexts and the running result, and its value is returned.
        return result = BlockEncoder.FinishBlock(context, body, output, document, fontFile, result);
    }

    /// <summary>
    /// Writes the ChunkTable at Entries.Value.Table.Table. The order is: an optional Priority, the
    /// capacity followed by the decoded body, another optional Priority, diagnostics, the chunk
    /// array into body, and optional per-chunk references. In stream mode with OptionOne off and
    /// Release2000 or later, Priority under group 280 is written both before and after the capacity
    /// block.
    /// </summary>
    public static int WriteTable(string name, ObjectRecord document, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        int result = 0;
        WriteContext body = new WriteContext();
        WriteContext output = context;
        BlockEncoder.OpenSession(context, body, output, document, name);
        // All later reads and the rebuild of Chunks go through this table.
        ChunkTable table = document.Entries.Value.Table.Table;
        if (FeatureFlags.IsStreamMode())
        {
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
            {
                BlockEncoder.WriteUInt16Alt(context, table.Priority, (StringResources.GetString(922894110)), 280);
            }
        }

        // With VerifyCapacity on, the capacity is checked after DecodeBody, because DecodeBody can
        // change table.Capacity. For example, if 4 is written and decoding leaves 6, the writer
        // rewinds and writes 6 and the body again. There is one retry only, and a second change is
        // not checked.
        if (FeatureFlags.VerifyCapacity)
        {
            // The position is saved before the capacity value, so a rewind overwrites both the
            // capacity and the body that follows it.
            long position = PrimitiveReader.GetPosition(context);
            // This snapshot is the value written first and is compared once DecodeBody returns.
            uint capacity = table.Capacity;
            BlockEncoder.WriteUInt32Alt(context, table.Capacity, (StringResources.GetString(922894101)), 0);
            BlockEncoder.DecodeBody(context, table, table.Capacity);
            if (capacity != table.Capacity)
            {
                PrimitiveReader.SetPosition(context, position);
                BlockEncoder.WriteUInt32Alt(context, table.Capacity, (StringResources.GetString(922894101)), 0);
                BlockEncoder.DecodeBody(context, table, table.Capacity);
            }
        }
        else
        {
            // Without verification the capacity and body are written once, with no position
            // bookkeeping.
            BlockEncoder.WriteUInt32Alt(context, table.Capacity, (StringResources.GetString(922894101)), 0);
            BlockEncoder.DecodeBody(context, table, table.Capacity);
        }

        // This second Priority write is skipped whenever OptionOne is set, whatever the version.
        if (!FlagSwitches.OptionOne && ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            BlockEncoder.WriteUInt16Alt(context, table.Priority, (StringResources.GetString(922894110)), 280);
        }

        // Diagnostics run before the chunk records, so the chunks follow them in the body.
        BlockEncoder.EnsureDiagnostics(context, body, output, document, fontFile);

        // With RecomputeValues on, Chunks is regrown while body's position is below
        // document.Offset. The first pass sizes it to 8, and pass count sizes it to (count+1)*8,
        // so counts 1 and 2 give 16 and 24. The loop stops early at the first null slot.
        if (FeatureFlags.RecomputeValues)
        {
            int count = 0;
            while (PrimitiveReader.GetPosition(body) < document.Offset)
            {
                if (count != 0)
                {
                    System.Array.Resize(ref table.Chunks, (count + 1) * 8);
                }
                else
                {
                    System.Array.Resize(ref table.Chunks, 8);
                }
                BlockEncoder.WriteIndexedRecord(body, table.Chunks[count], count, ServiceResolver.IndexWidth, 0);
                if (table.Chunks[count] == null)
                {
                    break;
                }
                count++;
            }
            // Limit becomes the number of passes completed before the offset was reached or a null
            // slot stopped the loop.
            table.Limit = (uint)count;
        }
        // Limit goes to CheckCount with 10000 before it is used below as the array count and loop
        // bound.
        FeatureFlags.CheckCount(table.Limit, 10000);
        _ = FlagSwitches.OptionFive;
        // The chunk array is written into body, not context, with Limit entries, unless
        // EnableSecondFlags is set.
        if (!FlagSwitches.EnableSecondFlags)
        {
            BlockEncoder.WriteRecordArrayForward(body, table.Chunks, (int)table.Limit, 4, 0);
        }

        // With OptionOne set, each chunk's Buffer is emitted to context under group 340. The
        // Length check skips this loop on an empty array, and the loop bound is Limit, not Length.
        if (FlagSwitches.OptionOne && table.Chunks.Length != 0)
        {
            for (int index = 0; index < (long)(ulong)table.Limit; index++)
            {
                Emitter.EmitReference(table.Chunks[index].Buffer, context, 340);
            }
        }


        // FinishBlock receives body with its chunk records and returns the value stored into
        // result and returned.
        return result = BlockEncoder.FinishBlock(context, body, output, document, fontFile, result);
    }
}
