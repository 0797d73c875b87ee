internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Writes the FontMetrics held in Section79 of the document's table as a sequence of tagged
    /// values. Which values are written depends on the target format version and on FeatureFlags.
    /// The write is bracketed by OpenSession before and by EnsureDiagnostics and FinishBlock after.
    /// Its return value is whatever FinishBlock returns, except on the early return for an
    /// out-of-range Ratio.
    /// </summary>
    public static int WriteExtendedLayout(string name, ObjectRecord document, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        int result = 0;
        // scratch is a new, empty context, while target refers to the same object as context. All
        // three are handed to OpenSession here and again to EnsureDiagnostics and FinishBlock at
        // the end, so the calls in between are expected to write into that same session.
        WriteContext scratch = new WriteContext();
        WriteContext target = context;
        BlockEncoder.OpenSession(context, scratch, target, document, name);
        FontMetrics metrics = document.Entries.Value.Table.Section79;
        // When the format is Release2007 or later and FeatureFlags.Active is set, fixed values
        // replace several fields before anything is written. The values written for those fields
        // are then these constants rather than the ones the record held. For example, Ratio
        // becomes 1, which also means the later range check on Ratio passes.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context) && FeatureFlags.Active)
        {
            metrics.Ratio = 1d;
            metrics.Threshold = 1d;
            metrics.Extra = 1u;
            metrics.Total = 3u;
            metrics.Budget = 6u;
            metrics.Delta = 2;
            metrics.Frame = 1u;
            // Release2010 and later add a second set of overrides, all set to 1. Symbol is set to
            // the character with code 1 through Convert.ToChar, not to the digit '1'.
            if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
            {
                metrics.Symbol = System.Convert.ToChar(1);
                metrics.Ceiling = 1;
                metrics.Stride = 1;
                metrics.Pad = 1;
                metrics.Cost = 1;
                metrics.Quota = 1;
                metrics.Gain = 1;
                metrics.Loss = 1;
                metrics.Serial = 1;
            }
        }
        // Name and Code are written for every version, before any version-dependent block, so they
        // always lead the output.
        BlockEncoder.WriteStringTo(context, metrics.Name, target, 2);
        BlockEncoder.WriteUInt32Alt(context, metrics.Code, StringResources.GetString(922894101), 70);
        // This block is gated by TextUtilities.CheckLimit against Release2010. That test is
        // separate from the IsAtOrAbove(Release2010) test on the later block, so the two
        // conditions are evaluated independently for the same version.
        if (TextUtilities.CheckLimit(FormatVersion.Release2010, context))
        {
            BlockEncoder.WriteUInt32Alt(context, metrics.Ascent, StringResources.GetString(922894101), 71);
            BlockEncoder.WriteUInt32Alt(context, metrics.Leading, StringResources.GetString(922894101), 72);
            BlockEncoder.WriteUInt32Alt(context, metrics.Style, StringResources.GetString(922894101), 73);
            // Bias is written under its own tag only when FeatureFlags.IsExtended() returns true;
            // otherwise that write is skipped.
            if (FeatureFlags.IsExtended())
            {
                BlockEncoder.WriteUInt32Alt(context, metrics.Bias, StringResources.GetString(922894101), 90);
            }
            BlockEncoder.WriteDoubleAlt(context, metrics.Scale, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(context, metrics.Spacing, StringResources.GetString(922894092), 41);
            FeatureFlags.IsExtended();
            // The slot values go through WriteHeader together with target, unlike the scalar
            // fields, which use the typed writers and a resource string.
            BlockEncoder.WriteHeader(context, target, metrics.FirstSlot, 63);
            BlockEncoder.WriteUInt32Alt(context, metrics.Bias, StringResources.GetString(922894101), 0);
            BlockEncoder.WriteUInt32Alt(context, metrics.Index, StringResources.GetString(922894101), 74);
            BlockEncoder.WriteUInt32Alt(context, metrics.Origin, StringResources.GetString(922894101), 91);
            BlockEncoder.WriteHeader(context, target, metrics.SecondSlot, 64);
            BlockEncoder.WriteHeader(context, target, metrics.ThirdSlot, 65);
            BlockEncoder.WriteGenericValue(context, metrics.Span, StringResources.GetString(922894101), 75);
            if (FeatureFlags.IsExtended())
            {
                BlockEncoder.WriteUInt16Alt(context, metrics.Code2, StringResources.GetString(922894110), 175);
            }
            // Ratio is written before it is range-checked, so a value outside the range still
            // reaches the output first. For example, with Ratio = 400 the value 400 is written,
            // then Ratio is reset to 0 and the method returns 64. On that path EnsureDiagnostics
            // and FinishBlock are not reached.
            BlockEncoder.WriteDoubleAlt(context, metrics.Ratio, StringResources.GetString(922894092), 42);
            // The limits are inclusive: -360 and 360 pass, and only values strictly beyond them
            // take the early return.
            if (metrics.Ratio < -360d || metrics.Ratio > 360d)
            {
                metrics.Ratio = 0d;
                return 64;
            }
            BlockEncoder.WriteUInt32Alt(context, metrics.Shift, StringResources.GetString(922894101), 92);
            BlockEncoder.WriteHeader(context, target, metrics.FourthSlot, 66);
            BlockEncoder.WriteDoubleAlt(context, metrics.Threshold, StringResources.GetString(922894092), 43);
            BlockEncoder.WriteUInt32Alt(context, metrics.Extra, StringResources.GetString(922894110), 76);
            BlockEncoder.WriteUInt32Alt(context, metrics.Budget, StringResources.GetString(922894110), 77);
            BlockEncoder.WriteUInt32Alt(context, metrics.Delta, StringResources.GetString(922894101), 78);
            BlockEncoder.WriteHeader(context, target, metrics.FifthSlot, 67);
            BlockEncoder.WriteUInt32Alt(context, metrics.Total, StringResources.GetString(922894110), 79);
            BlockEncoder.LogObject(context, (object)metrics.Mark, StringResources.GetString(922894083), 170);
            BlockEncoder.WriteUInt32Alt(context, metrics.Anchor, StringResources.GetString(922894110), 171);
            FeatureFlags.CheckRange(metrics.Anchor, 5000);
            BlockEncoder.WriteCharAlt(context, metrics.Vertical, StringResources.GetString(923160805), 290);
            BlockEncoder.WriteUInt32Alt(context, metrics.Charset, StringResources.GetString(922894110), 174);
            BlockEncoder.WriteUInt32Alt(context, metrics.Hint, StringResources.GetString(922894110), 0);
            BlockEncoder.WriteUInt32Alt(context, metrics.Frame, StringResources.GetString(922894110), 93);
            BlockEncoder.WriteGenericValue(context, metrics.Rotation, StringResources.GetString(922894101), 44);
            BlockEncoder.WriteUInt32Alt(context, metrics.Salt, StringResources.GetString(922894101), 173);
            FeatureFlags.IsExtended();
            // Radius is written only for Release2007 or later, even inside this block.
            if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
            {
                BlockEncoder.WriteDoubleAlt(context, metrics.Radius, StringResources.GetString(922894092), 45);
            }
            BlockEncoder.WriteCharAlt(context, metrics.Symbol, StringResources.GetString(923160805), 0);
        }
        // Release2010 and later write the Height/Symbol pair, then possibly the long interleaved
        // field list below.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
        {
            // A zero Height becomes 2 only when FeatureFlags.Strict is set; otherwise 0 is written
            // unchanged.
            if (metrics.Height == 0)
            {
                FeatureFlags.IsExtended();
                if (FeatureFlags.Strict)
                {
                    metrics.Height = 2;
                }
            }
            BlockEncoder.WriteUInt16Alt(context, metrics.Height, StringResources.GetString(922894110), 177);
            BlockEncoder.WriteCharAlt(context, metrics.Symbol, StringResources.GetString(923160805), 291);
            // The interleaved list runs when IsExtended() is false or when the version is exactly
            // Release2010. In it, each 32-bit, double or slot value is followed by a 16-bit
            // companion field, and most of those companions are written under the same tag, 176.
            // The order of the pairs is the order in which they are emitted, so any insertion
            // shifts every later pair.
            if (!FeatureFlags.IsExtended() || context.Version == FormatVersion.Release2010)
            {
                BlockEncoder.WriteUInt32Alt(context, metrics.Ascent, StringResources.GetString(922894101), 71);
                BlockEncoder.WriteUInt16Alt(context, metrics.Descent, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Leading, StringResources.GetString(922894101), 72);
                BlockEncoder.WriteUInt16Alt(context, metrics.Weight, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Style, StringResources.GetString(922894101), 73);
                BlockEncoder.WriteUInt16Alt(context, metrics.StyleFlags, StringResources.GetString(922894110), 176);
                // Bias is written here with a different resource string than in the earlier block,
                // which affects how this write is labelled.
                BlockEncoder.WriteUInt32Alt(context, metrics.Bias, StringResources.GetString(922894110), 90);
                BlockEncoder.WriteUInt16Alt(context, metrics.Flags, StringResources.GetString(922894110), 0);
                BlockEncoder.WriteDoubleAlt(context, metrics.Scale, StringResources.GetString(922894092), 40);
                BlockEncoder.WriteUInt16Alt(context, metrics.Kerning, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteDoubleAlt(context, metrics.Spacing, StringResources.GetString(922894092), 41);
                BlockEncoder.WriteUInt16Alt(context, metrics.Tracking, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteHeader(context, target, metrics.FirstSlot, 63);
                BlockEncoder.WriteUInt16Alt(context, metrics.Mask, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Index, StringResources.GetString(922894101), 74);
                BlockEncoder.WriteUInt16Alt(context, metrics.Priority, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Origin, StringResources.GetString(922894101), 91);
                BlockEncoder.WriteUInt16Alt(context, metrics.OriginFlags, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteHeader(context, target, metrics.SecondSlot, 64);
                BlockEncoder.WriteUInt16Alt(context, metrics.Count, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteHeader(context, target, metrics.ThirdSlot, 65);
                BlockEncoder.WriteUInt16Alt(context, metrics.Phase, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Span, StringResources.GetString(922894101), 75);
                BlockEncoder.WriteUInt16Alt(context, metrics.Ordinal, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt16Alt(context, metrics.Code2, StringResources.GetString(922894110), 175);
                BlockEncoder.WriteUInt16Alt(context, metrics.Stage, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteDoubleAlt(context, metrics.Ratio, StringResources.GetString(922894092), 42);
                BlockEncoder.WriteUInt16Alt(context, metrics.Ceiling, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Shift, StringResources.GetString(922894101), 92);
                BlockEncoder.WriteUInt16Alt(context, metrics.Bits, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteHeader(context, target, metrics.FourthSlot, 66);
                BlockEncoder.WriteUInt16Alt(context, metrics.Stride, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteDoubleAlt(context, metrics.Threshold, StringResources.GetString(922894092), 43);
                BlockEncoder.WriteUInt16Alt(context, metrics.Pad, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Extra, StringResources.GetString(922894110), 76);
                BlockEncoder.WriteUInt16Alt(context, metrics.Cost, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Budget, StringResources.GetString(922894101), 77);
                BlockEncoder.WriteUInt16Alt(context, metrics.Quota, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Delta, StringResources.GetString(922894101), 78);
                BlockEncoder.WriteUInt16Alt(context, metrics.Gain, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt16Alt(context, metrics.Gain, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteHeader(context, target, metrics.FifthSlot, 67);
                BlockEncoder.WriteUInt16Alt(context, metrics.Loss, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Total, StringResources.GetString(922894110), 79);
                BlockEncoder.WriteUInt16Alt(context, metrics.Serial, StringResources.GetString(922894110), 176);
                BlockEncoder.LogObject(context, (object)metrics.Mark, StringResources.GetString(922894083), 170);
                BlockEncoder.WriteUInt16Alt(context, metrics.Tier, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Anchor, StringResources.GetString(922894110), 171);
                // CheckRange receives Anchor and 5000 only after Anchor has already been written,
                // so its outcome does not change what was written before it.
                FeatureFlags.CheckRange(metrics.Anchor, 5000);
                BlockEncoder.WriteUInt16Alt(context, metrics.Margin, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteCharAlt(context, metrics.Vertical, StringResources.GetString(923160805), 290);
                BlockEncoder.WriteUInt16Alt(context, metrics.Suffix, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Frame, StringResources.GetString(922894110), 93);
                BlockEncoder.WriteUInt16Alt(context, metrics.Lane, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Salt, StringResources.GetString(922894110), 173);
                BlockEncoder.WriteUInt16Alt(context, metrics.Cell, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteDoubleAlt(context, metrics.Angle, StringResources.GetString(922894092), 44);
                BlockEncoder.WriteUInt16Alt(context, metrics.Turn, StringResources.GetString(922894110), 176);
                BlockEncoder.WriteUInt32Alt(context, metrics.Salt, StringResources.GetString(922894101), 173);
                BlockEncoder.WriteUInt16Alt(context, metrics.Cell, StringResources.GetString(922894110), 176);
            }
            if (CodeTables.IsAtOrAbove(FormatVersion.Release2013, context))
            {
                FeatureFlags.IsExtended();
            }
        }
        // Both closing calls receive result, which is still 0 at this point. FinishBlock's return
        // value becomes the method's result.
        BlockEncoder.EnsureDiagnostics(context, scratch, target, document, fontFile);
        return result = BlockEncoder.FinishBlock(context, scratch, target, document, fontFile, result);
    }

    /// <summary>
    /// Writes the ShaderParams from Section62 of the document's table. The light colours go through
    /// WriteSubrecord with three numeric tags each. Each map goes through WriteEntry with the
    /// record, target and seven numeric tags. Scalar doubles are written between those calls. The
    /// same OpenSession, EnsureDiagnostics and FinishBlock bracket as the other writers surrounds
    /// the writes.
    /// </summary>
    public static int WriteSecondarySection(string name, ObjectRecord document, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        int result = 0;
        WriteContext scratch = new WriteContext();
        WriteContext target = context;
        BlockEncoder.OpenSession(context, scratch, target, document, name);
        ShaderParams shader = document.Entries.Value.Table.Section62;
        // VertexShader and Name go to target under tags 1 and 2, ahead of every light and map
        // entry.
        BlockEncoder.WriteStringTo(context, shader.VertexShader, target, 1);
        BlockEncoder.WriteStringTo(context, shader.Name, target, 2);
        WriteSubrecord(context, shader.AmbientLight, 70, 40, 90);
        WriteSubrecord(context, shader.DiffuseLight, 71, 41, 91);
        // Each WriteEntry call carries its own tag set. The fifth argument (3, 4, 6, 7, 8 or 9)
        // differs per map, and the remaining tags are unique to each call.
        WriteEntry(context, target, shader, shader.FogRange, 42, 72, 3, 73, 74, 75, 43);
        if (FeatureFlags.IsExtended())
        {
            CodeTables.IsAtOrAbove(FormatVersion.Release2007, context);
        }
        WriteSubrecord(context, shader.SpecularLight, 76, 45, 92);
        // Gloss is written here under tag 44 only when IsExtended() is true, but it is written
        // again under tag 0 after the specular map on every path.
        if (FeatureFlags.IsExtended())
        {
            BlockEncoder.WriteDoubleAlt(context, shader.Gloss, StringResources.GetString(922894092), 44);
        }
        WriteEntry(context, target, shader, shader.SpecularMap, 46, 77, 4, 78, 79, 170, 47);
        BlockEncoder.WriteDoubleAlt(context, shader.Gloss, StringResources.GetString(922894092), 0);
        WriteEntry(context, target, shader, shader.ReflectionMap, 48, 171, 6, 172, 173, 174, 49);
        BlockEncoder.WriteDoubleAlt(context, shader.Opacity, StringResources.GetString(922894092), 140);
        WriteEntry(context, target, shader, shader.OpacityMap, 141, 175, 7, 176, 177, 178, 142);
        WriteEntry(context, target, shader, shader.BumpMap, 143, 179, 8, 270, 271, 272, 144);
        BlockEncoder.WriteDoubleAlt(context, shader.RefractionIndex, StringResources.GetString(922894092), 145);
        WriteEntry(context, target, shader, shader.RefractionMap, 146, 273, 9, 274, 275, 276, 147);
        // Release2007 and later append six named scalars through FeatureFlags.WriteNamedDouble,
        // each with its own resource string and tag.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
        {
            FeatureFlags.WriteNamedDouble(StringResources.GetString(922917555), shader.ColorBleedScale, context, 148);
            FeatureFlags.WriteNamedDouble(StringResources.GetString(922917536), shader.IndirectBumpScale, context, 149);
            FeatureFlags.WriteNamedDouble(StringResources.GetString(922917512), shader.ReflectanceScale, context, 468);
            // TransmittanceScale, TwoSided and Luminance are explicitly cast to double, so they
            // are written as double values whatever type they hold in the record.
            FeatureFlags.WriteNamedDouble(StringResources.GetString(922917493), (double)shader.TransmittanceScale, context, 93);
            FeatureFlags.WriteNamedDouble(StringResources.GetString(922917468), (double)shader.TwoSided, context, 94);
            FeatureFlags.WriteNamedDouble(StringResources.GetString(922917448), (double)shader.Luminance, context, 282);
        }
        // The block closes the same way as the other writers; the method returns FinishBlock's
        // result computed from the initial 0.
        BlockEncoder.EnsureDiagnostics(context, scratch, target, document, fontFile);
        return result = BlockEncoder.FinishBlock(context, scratch, target, document, fontFile, result);
    }

    /// <summary>
    /// Writes the StyleEntryRecord from Section76 of the document's table as eleven tagged values
    /// in a fixed order. There are no version or flag checks, so every format receives the same
    /// sequence between OpenSession and FinishBlock.
    /// </summary>
    public static int WriteSummaryBlock2(string name, ObjectRecord document, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        int result = 0;
        WriteContext scratch = new WriteContext();
        WriteContext target = context;
        BlockEncoder.OpenSession(context, scratch, target, document, name);
        StyleEntryRecord node = document.Entries.Value.Table.Section76;
        BlockEncoder.WriteUInt32Alt(context, node.Id, StringResources.GetString(922894101), 90);
        // The char fields Visible, Locked and Kind are written with WriteCharAlt under tags 290,
        // 291 and 292, interleaved with the numeric fields. Moving any of them changes the
        // position of everything after it.
        BlockEncoder.WriteCharAlt(context, node.Visible, StringResources.GetString(923160805), 290);
        BlockEncoder.WriteHeader(context, target, node.Style, 63);
        BlockEncoder.WriteDoubleAlt(context, node.Weight, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteCharAlt(context, node.Locked, StringResources.GetString(923160805), 291);
        BlockEncoder.WriteUInt32Alt(context, node.Offset, StringResources.GetString(922894101), 91);
        BlockEncoder.WriteUInt32Alt(context, node.Length, StringResources.GetString(922894101), 92);
        BlockEncoder.WriteCharAlt(context, node.Kind, StringResources.GetString(923160805), 292);
        BlockEncoder.WriteUInt32Alt(context, node.Level, StringResources.GetString(922894101), 70);
        BlockEncoder.WriteUInt16Alt(context, node.Order, StringResources.GetString(922894110), 71);
        // Marker is the only field written with WriteCharValue rather than WriteCharAlt.
        BlockEncoder.WriteCharValue(context, node.Marker, StringResources.GetString(922894083), 280);
        BlockEncoder.EnsureDiagnostics(context, scratch, target, document, fontFile);
        return result = BlockEncoder.FinishBlock(context, scratch, target, document, fontFile, result);
    }

    /// <summary>
    /// Writes the Segment3 held in the Upsilon slot of the document's entry key. Start and End are
    /// encoded differently by format version: per-flag choices below Release13, whole triples in
    /// the Release13 to Release14 range, and per-axis values or envelopes from Release2000 on.
    /// Length and Offset are written at the end for Release13 and later. It opens with
    /// ProcessWithPreamble and closes with ReportIfDiagnostic and MergeCursorAndReturn.
    /// </summary>
    public static int WriteTerminalBlock(string name, ObjectRecord document, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        int result = 0;
        WriteContext scratch = new WriteContext();
        WriteContext target = context;
        BlockEncoder.ProcessWithPreamble(context, scratch, target, document, name);
        Segment3 segment = document.Entries.Key.Slots.Upsilon;
        // For formats below Release13, flag bits 4 on the entry key choose between
        // DumpTripleWithCount and WriteHeaderPair. The choice is made separately for Start and for
        // End, though both test the same bits.
        if (CodeTables.IsBelowLimit(FormatVersion.Release13, context))
        {
            if (FeatureFlags.GetFlagBits(document.Entries.Key, 4) != 0)
            {
                BlockEncoder.DumpTripleWithCount(context, segment.Start, 10);
            }
            else
            {
                BlockEncoder.WriteHeaderPair(context, segment.Start, 10);
            }
            if (FeatureFlags.GetFlagBits(document.Entries.Key, 4) != 0)
            {
                BlockEncoder.DumpTripleWithCount(context, segment.End, 11);
            }
            else
            {
                BlockEncoder.WriteHeaderPair(context, segment.End, 11);
            }
            // Below Release13, Offset and Length are written only when their flags (1 and 2) are
            // set. From Release13 on they are always written by the final block instead.
            if (FeatureFlags.TestFlag(document.Entries.Key, 1) != 0)
            {
                BlockEncoder.DumpTripleWithCount(context, segment.Offset, 210);
            }
            if (FeatureFlags.TestFlag(document.Entries.Key, 2) != 0)
            {
                BlockEncoder.WriteDouble(context, segment.Length, StringResources.GetString(922927708), 39);
            }
        }
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            BlockEncoder.WriteTriple(context, segment.Start, 10);
            BlockEncoder.WriteTriple(context, segment.End, 11);
        }
        // The Release2000 branch can run together with the Release13 branch further down, so for
        // those versions Length and Offset still follow the points.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, context))
        {
            // Under Strict, Tag is recomputed from the points: it becomes char 1 when both Start.Z
            // and End.Z are exactly 0, and char 0 otherwise. For example, Z values of 0 and 0 give
            // 1, while 0 and 5 give 0.
            if (FeatureFlags.Strict)
            {
                segment.Tag = segment.Start.Z == 0d && segment.End.Z == 0d ? System.Convert.ToChar(1) : System.Convert.ToChar(0);
            }
            // In compact mode, Start and End are written as envelopes, and Tag is emitted only
            // when Verbose is also set.
            if (FeatureFlags.Compact)
            {
                if (FeatureFlags.Verbose)
                {
                    BlockEncoder.WriteCharAlt(context, segment.Tag, StringResources.GetString(923160805), 0);
                }
                BlockEncoder.WriteEnvelope(context, segment.Start, 10);
                BlockEncoder.WriteEnvelope(context, segment.End, 11);
            }
            else
            {
                BlockEncoder.WriteCharAlt(context, segment.Tag, StringResources.GetString(923160805), 0);
                BlockEncoder.WriteDouble(context, segment.Start.X, StringResources.GetString(922927708), 10);
                // End coordinates go through DumpDoubleResult with the matching Start coordinate
                // as an extra argument, so each End axis is written in relation to its Start axis.
                // Each X/Y pair is written Start first, then End.
                BlockEncoder.DumpDoubleResult(context, segment.End.X, segment.Start.X, 11);
                BlockEncoder.WriteDouble(context, segment.Start.Y, StringResources.GetString(922927708), 20);
                BlockEncoder.DumpDoubleResult(context, segment.End.Y, segment.Start.Y, 21);
                // A nonzero Tag means no Z values are written, and both Z values are set to 0 on
                // segment. With Tag 0, the Z pair is written under tags 30 and 31 like X and Y.
                if (segment.Tag != 0)
                {
                    segment.Start.Z = 0d;
                    segment.End.Z = 0d;
                }
                else
                {
                    BlockEncoder.WriteDouble(context, segment.Start.Z, StringResources.GetString(922927708), 30);
                    BlockEncoder.DumpDoubleResult(context, segment.End.Z, segment.Start.Z, 31);
                }
            }
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, context))
        {
            // Release13 and later always finish with Length and Offset, whatever path wrote the
            // points.
            BlockEncoder.LogObjectWithLevel(context, segment.Length, StringResources.GetString(922927592), 39);
            BlockEncoder.WriteTripleRecord(context, segment.Offset, 210);
        }
        // ReportIfDiagnostic gets result, which is still 0. The method then returns what
        // MergeCursorAndReturn gives for context passed in all three context positions and a
        // starting value of 0; scratch and target are not passed to it.
        BlockEncoder.ReportIfDiagnostic(context, scratch, target, document, fontFile, result);
        return result = BlockEncoder.MergeCursorAndReturn(context, context, context, document, fontFile, 0);
    }

    /// <summary>
    /// Writes the Light from the Gains slot of the document's entry key. The sequence is three
    /// colour doubles under tags 10, 20 and 30, Intensity as a plain object under 39, Direction as
    /// a triple record under 210, and Reach under 50. It uses the same ProcessWithPreamble opening
    /// and MergeCursorAndReturn closing as WriteTerminalBlock, with no version or flag checks.
    /// </summary>
    public static int WriteTrailerBlock2(string name, ObjectRecord document, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        int result = 0;
        WriteContext scratch = new WriteContext();
        WriteContext target = context;
        BlockEncoder.ProcessWithPreamble(context, scratch, target, document, name);
        Light light = document.Entries.Key.Slots.Gains;
        BlockEncoder.WriteDoubleAlt(context, light.Red, StringResources.GetString(922894092), 10);
        BlockEncoder.WriteDoubleAlt(context, light.Green, StringResources.GetString(922894092), 20);
        BlockEncoder.WriteDoubleAlt(context, light.Blue, StringResources.GetString(922894092), 30);
        BlockEncoder.WriteObjectPlain(context, light.Intensity, StringResources.GetString(922927592), 39);
        BlockEncoder.WriteTripleRecord(context, light.Direction, 210);
        BlockEncoder.WriteDoubleAlt(context, light.Reach, StringResources.GetString(922894092), 50);
        // As in WriteTerminalBlock, the result comes from MergeCursorAndReturn called with context
        // three times and 0, not from the local result.
        BlockEncoder.ReportIfDiagnostic(context, scratch, target, document, fontFile, result);
        return result = BlockEncoder.MergeCursorAndReturn(context, context, context, document, fontFile, 0);
    }
}
