internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Fills one output section from the record's Gamma measurement set, choosing fields by format
    /// version. Every step calls a static Emitter method on the same context, between Begin and
    /// End. Emitter.End receives result, which stays 0 here. In Release13–Release14 every core
    /// field is written as it is. From Release2000 on, the bits of the Prefix char decide which of
    /// those fields are left out.
    /// </summary>
    public static int EmitFullConfig(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        // Begin gets two separate objects: a new WriteContext built from context, and owner, which
        // is the same instance as context.
        WriteContext copy = new WriteContext(context);
        WriteContext owner = context;
        Emitter.Begin(context, record, path, objectType, copy, owner);
        MeasurementSet2 measurement = record.Entries.Key.Slots.Gamma;
        // The Left vector can be written twice: here with 5 and 7 when the flag is on, and again
        // at the end with 5 and 0 for every call.
        if (FeatureFlags.IsEnabled())
        {
            Emitter.WriteVector(context, measurement.Left, StringResources.GetString(922938051), 5, 7);
        }
        Emitter.WriteSection(StringResources.GetString(922926729), context);
        // For exactly Release13, a console line is printed before the versioned field blocks
        // below.
        if (ServiceResolver.IsExactly(FormatVersion.Release13, context))
        {
            System.Console.WriteLine(StringResources.GetString(922939025));
        }
        // In this version range, all thirteen core fields are written in a fixed order with no
        // checks. The Release2000 block below writes the same fields in the same order, but with
        // gates.
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            Emitter.WriteScaled(context, StringResources.GetString(922938951), measurement.Weight, 30);
            Emitter.WriteDouble(context, measurement.Start, StringResources.GetString(922926886), 10);
            Emitter.WriteDouble(context, measurement.End, StringResources.GetString(922926714), 10);
            Emitter.WriteAngle(context, measurement.Unit, StringResources.GetString(922939241), 210);
            Emitter.WriteScaled(context, StringResources.GetString(922939257), measurement.Minimum, 39);
            Emitter.WriteScaled(context, StringResources.GetString(922938246), measurement.Maximum, 51);
            Emitter.WriteScaled(context, StringResources.GetString(922937997), measurement.Mean, 50);
            Emitter.WriteScaled(context, StringResources.GetString(923149020), measurement.Variance, 40);
            Emitter.WriteScaled(context, StringResources.GetString(922938265), measurement.Deviation, 41);
            Emitter.WriteString(StringResources.GetString(922922517), measurement.Name, context, 1);
            Emitter.WriteShort(StringResources.GetString(922938226), measurement.Width, context, 71);
            Emitter.WriteShort(StringResources.GetString(922926675), measurement.Height, context, 72);
            Emitter.WriteShort(StringResources.GetString(922926653), measurement.Depth, context, 73);
        }
        if (FeatureFlags.IsAtLeast(FormatVersion.Release2000, context))
        {
            // Prefix is written before any field it controls. A reader can then know which of the
            // following fields are present.
            Emitter.WriteChar(StringResources.GetString(922926632), measurement.Prefix, context, 0);
            // Each set bit of prefix removes one field. Bit 1 removes Weight, 2 removes End, 4
            // removes Maximum, 8 removes Mean, 16 removes Deviation, 32 removes Width, 64 removes
            // Height and 128 removes Depth. Start, Unit, Minimum, Variance and Name are written
            // for every prefix value. For example, prefix 5 (bits 1 and 4) drops Weight and
            // Maximum and writes the rest.
            char prefix = measurement.Prefix;
            if ((prefix & 1) == 0)
            {
                Emitter.WriteOptionalScaled(context, StringResources.GetString(922938951), measurement.Weight, 30);
            }
            Emitter.WriteDouble(context, measurement.Start, StringResources.GetString(922926886), 10);
            if ((prefix & 2) == 0)
            {
                // Here End goes through WriteClamped with bounds 10 and 20 and last argument 11.
                // The older range used WriteDouble with 10.
                Emitter.WriteClamped(context, measurement.End, 10d, 20d, StringResources.GetString(922926714), 11);
            }
            Emitter.WriteAngleValue(StringResources.GetString(922939241), measurement.Unit, context, 210);
            Emitter.WriteScaledValue(StringResources.GetString(922939257), measurement.Minimum, context, 39);
            if ((prefix & 4) == 0)
            {
                Emitter.WriteOptionalScaled(context, StringResources.GetString(922938246), measurement.Maximum, 51);
            }
            if ((prefix & 8) == 0)
            {
                Emitter.WriteOptionalScaled(context, StringResources.GetString(922937997), measurement.Mean, 50);
            }
            Emitter.WriteOptionalScaled(context, StringResources.GetString(923149020), measurement.Variance, 40);
            if ((prefix & 16) == 0)
            {
                Emitter.WriteOptionalScaled(context, StringResources.GetString(922938265), measurement.Deviation, 41);
            }
            Emitter.WriteString(StringResources.GetString(922922517), measurement.Name, context, 1);
            if ((prefix & 32) == 0)
            {
                Emitter.WriteShort(StringResources.GetString(922938226), measurement.Width, context, 71);
            }
            if ((prefix & 64) == 0)
            {
                Emitter.WriteShort(StringResources.GetString(922926675), measurement.Height, context, 72);
            }
            if ((prefix & 128) == 0)
            {
                Emitter.WriteShort(StringResources.GetString(922926653), measurement.Depth, context, 74);
            }
        }
        // This section is written for every version, between the prefix-gated fields and the later
        // version-specific ones.
        Emitter.WriteSection(StringResources.GetString(922919225), context);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            // The code is 280 only when the version is exactly Release2010. Later versions pass 0
            // to the same write.
            int suffixCode = context.Version == FormatVersion.Release2010 ? 280 : 0;
            Emitter.WriteChar(StringResources.GetString(922891860), measurement.Suffix, context, suffixCode);
        }
        // From Version2018 on, a nested section is written only when Delimiter is greater than 1.
        // Inside it, Code, Footer and Count follow only when Columns is also greater than 1. With
        // Delimiter 1, only the delimiter char itself is written.
        if (FeatureFlags.IsAtLeast(FormatVersion.Version2018, context))
        {
            Emitter.WriteChar(StringResources.GetString(922896368), measurement.Delimiter, context, 70);
            if (measurement.Delimiter > 1)
            {
                Emitter.WriteSection(StringResources.GetString(922926586), context);
                System.Console.WriteLine(StringResources.GetString(922939007));
                Emitter.WriteVector(context, measurement.Right, StringResources.GetString(922926570), 0, 340);
                Emitter.WriteShort(StringResources.GetString(922926550), measurement.Columns, context, 70);
                if (measurement.Columns > 1)
                {
                    Emitter.WriteChar(StringResources.GetString(922926523), measurement.Code, context, 0);
                    Emitter.WriteVector(context, measurement.Footer, StringResources.GetString(922926495), 0, 0);
                    Emitter.WriteShort(StringResources.GetString(922926474), measurement.Count, context, 0);
                }
            }
        }
        // Tag, Rank and Marker are written for every version, after all the gated blocks.
        Emitter.WriteString(StringResources.GetString(922926451), measurement.Tag, context, 2);
        Emitter.WriteShort(StringResources.GetString(922926441), measurement.Rank, context, 73);
        Emitter.WriteChar(StringResources.GetString(922892940), measurement.Marker, context, 70);
        // Symbol exists only from Release2007 on.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            Emitter.WriteSymbol(StringResources.GetString(922926422), measurement.Symbol, context, 0);
        }
        // This final Left write happens whether or not the feature flag wrote it at the start.
        Emitter.WriteVector(context, measurement.Left, StringResources.GetString(922938051), 5, 0);
        return Emitter.End(result);
    }

    /// <summary>
    /// Runs the same Begin/End pair as EmitFullConfig with nothing written between them. It
    /// produces an empty framed section.
    /// </summary>
    public static int EmitPreludeOnly(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext copy = new WriteContext(context);
        WriteContext owner = context;
        Emitter.Begin(context, record, path, objectType, copy, owner);
        // The Entries property is evaluated and its value discarded. Nothing from it reaches the
        // output.
        _ = record.Entries.Key.Entries;
        return Emitter.End(result);
    }

    /// <summary>
    /// Writes a count, the item records, then the Lower and Upper bound records of the range
    /// section. It uses the BlockEncoder sequence OpenSession, count, ReportDiagnostics, data,
    /// FinishBlock, which the following block emitters share. The count format depends on the
    /// feature flag. With the flag off, Count is written as UInt32Alt with 0. With it on, Count - 1
    /// is written with 70. So three items are written as 3 or 2, and an empty collection gives -1
    /// in the flagged form.
    /// </summary>
    public static int EmitCounterBlock(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        // The session is a new empty WriteContext, not a copy of context as in EmitFullConfig.
        // Both session and owner go to every BlockEncoder call that frames the block.
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        RangeBounds range = record.Entries.Value.Table.Section01;
        if (!FeatureFlags.IsEnabled())
        {
            BlockEncoder.WriteUInt32Alt(context, range.Common.Count, StringResources.GetString(922894101), 0);
        }
        else
        {
            BlockEncoder.WriteByFormatForward(context, range.Common.Count - 1, StringResources.GetString(922893828), 70);
        }
        // Diagnostics are reported after the count and before the items. The item records
        // therefore follow it in the output.
        BlockEncoder.ReportDiagnostics(context, session, owner, record, font);
        // Count is used again as the array length, so the written count and the number of item
        // records come from one value.
        BlockEncoder.WriteRecordArrayForward(context, range.Common.Items, range.Common.Count, 2, 0);
        // Lower is written before Upper, each as a single forward record with argument 3.
        BlockEncoder.WriteRecordForward(context, range.Lower, StringResources.GetString(922938703), 3, 0);
        BlockEncoder.WriteRecordForward(context, range.Upper, StringResources.GetString(922938685), 3, 0);
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }

    /// <summary>
    /// Same count-and-items layout as EmitCounterBlock for section 03, with no bound records. The
    /// branches are written in reverse order, but the mapping is the same: flag on writes Count - 1
    /// with 70, flag off writes Count as UInt32Alt.
    /// </summary>
    public static int EmitStatusBlockA(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        EmptyState2 state = record.Entries.Value.Table.Section03;
        if (FeatureFlags.IsEnabled())
        {
            BlockEncoder.WriteByFormatForward(context, state.Common.Count - 1, StringResources.GetString(922893828), 70);
        }
        else
        {
            BlockEncoder.WriteUInt32Alt(context, state.Common.Count, StringResources.GetString(922894101), 0);
        }
        BlockEncoder.ReportDiagnostics(context, session, owner, record, font);
        BlockEncoder.WriteRecordArrayForward(context, state.Common.Items, state.Common.Count, 2, 0);
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }

    /// <summary>
    /// Identical in shape to EmitStatusBlockA, reading section 05 instead.
    /// </summary>
    public static int EmitStatusBlockB(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        SealedMarker marker = record.Entries.Value.Table.Section05;
        if (FeatureFlags.IsEnabled())
        {
            BlockEncoder.WriteByFormatForward(context, marker.Common.Count - 1, StringResources.GetString(922893828), 70);
        }
        else
        {
            BlockEncoder.WriteUInt32Alt(context, marker.Common.Count, StringResources.GetString(922894101), 0);
        }
        BlockEncoder.ReportDiagnostics(context, session, owner, record, font);
        BlockEncoder.WriteRecordArrayForward(context, marker.Common.Items, marker.Common.Count, 2, 0);
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }

    /// <summary>
    /// The count is always written as UInt16Alt with 70, with no feature-flag switch and no minus
    /// one. To and From records follow the items, in that order.
    /// </summary>
    public static int EmitTimerBlockA(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        TransitionElement transition = record.Entries.Value.Table.Transition;
        BlockEncoder.WriteUInt16Alt(context, transition.Common.Count, StringResources.GetString(922894110), 70);
        BlockEncoder.ReportDiagnostics(context, session, owner, record, font);
        BlockEncoder.WriteRecordArrayForward(context, transition.Common.Items, transition.Common.Count, 2, 0);
        BlockEncoder.WriteRecordForward(context, transition.To, StringResources.GetString(922938667), 3, 0);
        BlockEncoder.WriteRecordForward(context, transition.From, StringResources.GetString(922938653), 3, 0);
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }

    /// <summary>
    /// Identical in shape to EmitStatusBlockA, reading section 09.
    /// </summary>
    public static int EmitStatusBlockC(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        EmptyElement empty = record.Entries.Value.Table.Section09;
        if (FeatureFlags.IsEnabled())
        {
            BlockEncoder.WriteByFormatForward(context, empty.Common.Count - 1, StringResources.GetString(922893828), 70);
        }
        else
        {
            BlockEncoder.WriteUInt32Alt(context, empty.Common.Count, StringResources.GetString(922894101), 0);
        }
        BlockEncoder.ReportDiagnostics(context, session, owner, record, font);
        BlockEncoder.WriteRecordArrayForward(context, empty.Common.Items, empty.Common.Count, 2, 0);
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }

    /// <summary>
    /// Like EmitTimerBlockA but without the To/From records: an unadjusted UInt16Alt count followed
    /// by the items.
    /// </summary>
    public static int EmitTimerBlockB(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        PlainElement plain = record.Entries.Value.Table.Plain;
        BlockEncoder.WriteUInt16Alt(context, plain.Common.Count, StringResources.GetString(922894110), 70);
        BlockEncoder.ReportDiagnostics(context, session, owner, record, font);
        BlockEncoder.WriteRecordArrayForward(context, plain.Common.Items, plain.Common.Count, 2, 0);
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }

    /// <summary>
    /// With the flag on, this matches the other status blocks. With it off, the count goes out as
    /// UInt16Alt with 70 rather than UInt32Alt with 0.
    /// </summary>
    public static int EmitStatusBlockD(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        Sentinel sentinel = record.Entries.Value.Table.Section13;
        if (FeatureFlags.IsEnabled())
        {
            BlockEncoder.WriteByFormatForward(context, sentinel.Common.Count - 1, StringResources.GetString(922893828), 70);
        }
        else
        {
            BlockEncoder.WriteUInt16Alt(context, sentinel.Common.Count, StringResources.GetString(922894110), 70);
        }
        BlockEncoder.ReportDiagnostics(context, session, owner, record, font);
        BlockEncoder.WriteRecordArrayForward(context, sentinel.Common.Items, sentinel.Common.Count, 2, 0);
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }

    /// <summary>
    /// Always writes Count as UInt16Alt with 70 and then the items, so the count format does not
    /// depend on any flag.
    /// </summary>
    public static int EmitCounterSimple(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        EmptyRecord emptyRecord = record.Entries.Value.Table.Section17;
        BlockEncoder.WriteUInt16Alt(context, emptyRecord.Common.Count, StringResources.GetString(922894110), 70);
        BlockEncoder.ReportDiagnostics(context, session, owner, record, font);
        BlockEncoder.WriteRecordArrayForward(context, emptyRecord.Common.Items, emptyRecord.Common.Count, 2, 0);
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }

    /// <summary>
    /// Writes the item count and items, then a second array whose length is the Delimiter value.
    /// From Release2000 the delimiter itself is written before diagnostics.
    /// </summary>
    public static int EmitSensorBlock(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        DelimitedElement delimited = record.Entries.Value.Table.Section19;
        BlockEncoder.WriteUInt16Alt(context, delimited.Common.Count, StringResources.GetString(922894110), 70);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            FeatureFlags.WriteDelimiter(context, delimited.Delimiter, StringResources.GetString(922894083), 71);
        }
        BlockEncoder.ReportDiagnostics(context, session, owner, record, font);
        BlockEncoder.WriteRecordArrayForward(context, delimited.Common.Items, delimited.Common.Count, 2, 0);
        // Parts is written with Delimiter as its length for every version, including those where
        // Delimiter itself was not written above.
        BlockEncoder.WriteRecordArrayForward(context, delimited.Parts, delimited.Delimiter, 5, 340);
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }

    /// <summary>
    /// Has two layouts. Under OptionOne only Handle and Priority are written, and only from
    /// Release2000 on. Otherwise the entry count, Handle and Priority come first, then the names
    /// and entry records. The names and entries are included only when neither OptionOne nor
    /// EnableFirstFlags is set. In both cases they use EntryCount, cast to int, as their length.
    /// </summary>
    public static int EmitChannelPair(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        LayerGroup layers = record.Entries.Value.Table.Section54;
        if (FlagSwitches.OptionOne)
        {
            if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, context))
            {
                // Under OptionOne, a zero Handle is left out entirely and Priority is still
                // written.
                if (layers.Handle != 0)
                {
                    BlockEncoder.WriteChar(context, layers.Handle, StringResources.GetString(922894083), 280);
                }
                BlockEncoder.WriteUInt16Alt(context, layers.Priority, StringResources.GetString(922894110), 281);
            }
        }
        else
        {
            BlockEncoder.WriteUInt32Alt(context, layers.EntryCount, StringResources.GetString(922894101), 0);
            // This Handle write carries 0, separate from the later write with 280. In the versions
            // that pass this check, Handle can appear twice.
            if (CodeTables.IsEqualLimit(FormatVersion.Release14, context))
            {
                BlockEncoder.WriteChar(context, layers.Handle, StringResources.GetString(922894083), 0);
            }
            // Priority is overwritten with the low 16 bits of Handle before it is written. For
            // example, Handle 0x12345 gives Priority 0x2345. The mask keeps the value within
            // ushort, so ToUInt16 cannot overflow.
            if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, context) && FeatureFlags.UseShortCodes())
            {
                layers.Priority = System.Convert.ToUInt16(layers.Handle & 65535);
            }
            BlockEncoder.WriteUInt16Alt(context, layers.Priority, StringResources.GetString(922894110), 281);
            BlockEncoder.WriteChar(context, layers.Handle, StringResources.GetString(922894083), 280);
        }
        if (!FlagSwitches.OptionOne && !FlagSwitches.EnableFirstFlags)
        {
            BlockEncoder.WriteStrings(context, layers.Names, StringResources.GetString(923160620), (int)layers.EntryCount, 3);
        }
        // Diagnostics come between the names and the entry records, so both conditional writes use
        // the same switch test on either side of it.
        BlockEncoder.EnsureDiagnostics(context, session, owner, record, font);
        if (!FlagSwitches.OptionOne && !FlagSwitches.EnableFirstFlags)
        {
            BlockEncoder.WriteRecordArray(context, layers.Entries, (int)layers.EntryCount, 2, 350);
        }
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }

    /// <summary>
    /// Follows the EmitChannelPair layout, but FeatureFlags.IsEnabled picks the branch. Here Code
    /// is derived from Sequence rather than from Handle. The Coordinates array also needs
    /// Release2000 or later. Origin is written last in every case, with 5 and 340.
    /// </summary>
    public static int EmitChannelWithFlags(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        ArrayContainer arrays = record.Entries.Value.Table.Section56;
        if (FeatureFlags.IsEnabled())
        {
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
            {
                // When the flag is on, a zero Handle is left out and Code is still written with
                // 281.
                if (arrays.Handle != 0)
                {
                    BlockEncoder.WriteChar(context, arrays.Handle, StringResources.GetString(922894083), 280);
                }
                BlockEncoder.WriteUInt16Alt(context, arrays.Code, StringResources.GetString(922894110), 281);
            }
        }
        else
        {
            BlockEncoder.WriteUInt32Alt(context, arrays.EntryCount, StringResources.GetString(922894101), 0);
            if (CodeTables.IsEqualLimit(FormatVersion.Release14, context))
            {
                BlockEncoder.WriteUInt32(context, arrays.Sequence, StringResources.GetString(922893828), 0);
            }
            if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, context) && FeatureFlags.UseShortCodes())
            {
                // Code takes the low 16 bits of Sequence, so Sequence 0x10007 gives Code 7. This
                // assignment comes before the write, so the derived value is what gets written.
                arrays.Code = System.Convert.ToUInt16(arrays.Sequence & 65535u);
            }
            BlockEncoder.WriteUInt16Alt(context, arrays.Code, StringResources.GetString(922894110), 281);
            // In the unflagged branch, Handle is written with 0, not the 280 used in the flagged
            // branch.
            BlockEncoder.WriteChar(context, arrays.Handle, StringResources.GetString(922894083), 0);
        }
        if (!FlagSwitches.OptionOne && !FlagSwitches.EnableFirstFlags)
        {
            BlockEncoder.WriteStrings(context, arrays.Names, StringResources.GetString(923160620), (int)arrays.EntryCount, 3);
        }
        BlockEncoder.EnsureDiagnostics(context, session, owner, record, font);
        if (!FlagSwitches.OptionOne && !FlagSwitches.EnableFirstFlags && FeatureFlags.IsAtLeast(FormatVersion.Release2000, context))
        {
            BlockEncoder.WriteRecordArray(context, arrays.Coordinates, (int)arrays.EntryCount, 2, 350);
        }
        BlockEncoder.WriteRecordForward(context, arrays.Origin, StringResources.GetString(922938653), 5, 340);
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }

    /// <summary>
    /// Frames an empty block: open session, diagnostics and finish, with no record data written.
    /// </summary>
    public static int EmitTrailer(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        BlockEncoder.EnsureDiagnostics(context, session, owner, record, font);
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }

    /// <summary>
    /// Writes section 04 in version-dependent forms. Release13 writes Offset and Length.
    /// Release13–14 writes four separate chars. Release2000 on writes one Flags word and optional
    /// mode and code values. After that come the header and a set of trailing records gated by
    /// version.
    /// </summary>
    public static int EmitDiagnosticBlock(string path, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
    {
        int result = 0;
        WriteContext session = new WriteContext();
        WriteContext owner = context;
        BlockEncoder.OpenSession(context, session, owner, record, path);
        ConfigBlock2 config = record.Entries.Value.Table.Section04;
        // State is passed by ref, so PrepareConfig can change config.State in place before
        // anything is written.
        FeatureFlags.PrepareConfig(record, context, session, font, ref config.State);
        if (ServiceResolver.IsExactly(FormatVersion.Release13, context))
        {
            // Offset is cast to ushort, and both values are written under the same label string
            // with 62 and 7.
            BlockEncoder.WriteUInt16(context, (ushort)config.Offset, StringResources.GetString(922893993), 62);
            BlockEncoder.WriteInt16(context, config.Length, StringResources.GetString(922893993), 7);
            _ = FeatureFlags.Current;
        }
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            BlockEncoder.WriteCharAlt(context, config.Marker, StringResources.GetString(923160805), 0);
            BlockEncoder.WriteCharAlt(context, config.Tag, StringResources.GetString(923160805), 0);
            BlockEncoder.WriteCharAlt(context, config.Suffix, StringResources.GetString(923160805), 0);
            BlockEncoder.WriteCharAlt(context, config.Kind, StringResources.GetString(923160805), 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            // Flags is written first. The fields below are then unpacked from it, so the written
            // word comes from the value supplied.
            FeatureFlags.WriteFlags(context, config.Flags, StringResources.GetString(922893993), 0);
            // Marker is 0 or 1 from bit 0. Tag is 0 or 1 from bit 1. Suffix keeps the raw value 0
            // or 4, and Kind keeps 0 or 8.
            config.Marker = (char)(config.Flags & 1);
            config.Tag = (char)System.Convert.ToInt16(System.Convert.ToBoolean(config.Flags & 2));
            config.Suffix = (char)(config.Flags & 4);
            config.Kind = (char)(config.Flags & 8);
            // Mode is 1 when bit 15 is set. Code takes bits 5–9, giving a value from 0 to 31. For
            // example, Flags 0x8065 gives Marker 1, Tag 0, Suffix 4, Kind 0, Mode 1 and Code (0x60
            // >> 5) = 3.
            config.Mode = (char)((config.Flags & 32768) != 0 ? 1 : 0);
            config.Code = (char)((config.Flags & 992) >> 5);
            if (FeatureFlags.WriteModes)
            {
                int codeIndex = ObjectFactory.Lookup(config.Code);
                BlockEncoder.WriteCharAlt(context, config.Mode, StringResources.GetString(923160805), 290);
                // The direct path writes the raw Code. The other path writes a comment and then
                // the index that ObjectFactory.Lookup returns for Code, cast to char. Both use
                // 370.
                if (FeatureFlags.WriteCodesDirect)
                {
                    BlockEncoder.WriteChar(context, config.Code, StringResources.GetString(922894083), 370);
                }
                else
                {
                    Emitter.WriteComment(context, StringResources.GetString(922928151));
                    Emitter.WriteCode((char)codeIndex, context, 370);
                }
            }
        }
        // The header is written for every version and passes owner rather than session.
        BlockEncoder.WriteHeader(context, owner, config.Settings, 62);
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            _ = FeatureFlags.Current;
            // Flags is rebuilt with OR: Marker goes into bit 0, Suffix shifted by 1, Kind shifted
            // by 2, and 32 when Checksum is negative. Bits already set stay set. For example,
            // Marker 1, Suffix 1, Kind 0 and Checksum -5 add 1|2|32 = 35. This runs after the
            // chars and header were written.
            config.Flags |= (ushort)(config.Marker | config.Suffix << 1 | config.Kind << 2 | (config.Settings.Checksum < 0 ? 32 : 0));
            // The same bits are added to State.Flags, so both flag words get the same update.
            config.State.Flags |= (ushort)(config.Marker | config.Suffix << 1 | config.Kind << 2 | (config.Settings.Checksum < 0 ? 32 : 0));
        }
        BlockEncoder.EnsureDiagnostics(context, session, owner, record, font);
        // The trailing records are each gated separately: Origin from Release2000, Minimum from
        // Release2007, Maximum always, and Scale from Release2013. Their order is fixed.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            BlockEncoder.WriteRecordForward(context, config.Origin, StringResources.GetString(922938653), 5, 390);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
        {
            BlockEncoder.WriteRecordForward(context, config.Minimum, StringResources.GetString(923260752), 5, 347);
        }
        BlockEncoder.WriteRecordForward(context, config.Maximum, StringResources.GetString(922928072), 5, 6);
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2013, context))
        {
            BlockEncoder.WriteRecordForward(context, config.Scale, StringResources.GetString(922938332), 5, 348);
        }
        return BlockEncoder.FinishBlock(context, session, owner, record, font, result);
    }
}
