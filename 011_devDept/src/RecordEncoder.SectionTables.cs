internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Each writer in this class follows the same shape: it makes a fresh WriteContext, passes it
    /// and the caller's context to Emitter.mlt, handles one section taken from
    /// version.Entries.Value.Table, and returns whatever Emitter.mlv reports. Here Section17's
    /// otj.juu is emitted on its own and then passed again beside the array otj.juv, so the value
    /// and the array go out together.
    /// </summary>
    public static int WriteBasicHeader(string metaName, ObjectRecord version, WriteContext dwgReader, FontFile dep, ObjectType parent)
    {
        // docOutput is created anew on every call, while regWriter is taken from the caller's
        // dwgReader; both are handed to mlt before any section field is written.
        WriteContext docOutput = new WriteContext();
        WriteContext regWriter = dwgReader;
        Emitter.mlt(dwgReader, version, metaName, parent, docOutput, regWriter);
        EmptyRecord tblHeader = version.Entries.Value.Table.Section17;
        Emitter.mog(StringResources.GetString(922893196), tblHeader.otj.juu, dwgReader, 70);
        Emitter.mmd(tblHeader.otj.juv, StringResources.GetString(922893140), dwgReader, tblHeader.otj.juu, 2, 0);
        return Emitter.mlv();
    }

    /// <summary>
    /// Follows the same pattern as WriteBasicHeader for Section19, adding a Delimiter value and a
    /// Parts array, with part of the output gated on the target format version.
    /// </summary>
    public static int WriteExtendedHeader(string metaName, ObjectRecord version, WriteContext dwgReader, FontFile dep, ObjectType parent)
    {
        WriteContext docOutput = new WriteContext();
        WriteContext regWriter = dwgReader;
        Emitter.mlt(dwgReader, version, metaName, parent, docOutput, regWriter);
        DelimitedElement tblHeader = version.Entries.Value.Table.Section19;
        Emitter.mog(StringResources.GetString(922893196), tblHeader.otj.juu, dwgReader, 70);
        // The extra marker and the Delimiter field tagged 71 are written only for Release2000 or
        // later; older formats get just the base fields.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, dwgReader))
        {
            Emitter.mme(StringResources.GetString(922938639), dwgReader);
            FeatureFlags.uhd(StringResources.GetString(922938615), tblHeader.Delimiter, dwgReader, 71);
        }
        Emitter.mmd(tblHeader.otj.juv, StringResources.GetString(922893140), dwgReader, tblHeader.otj.juu, 2, 0);
        // Parts is written for every version and is paired with Delimiter, so Delimiter still
        // matters for pre-2000 output, where it is not written as a field of its own.
        Emitter.mmd(tblHeader.Parts, StringResources.GetString(922938593), dwgReader, tblHeader.Delimiter, 5, 340);
        return Emitter.mlv();
    }

    /// <summary>
    /// Writes Section54 in one of two layouts chosen by FlagSwitches.OptionOne, then emits its
    /// Names and Entries in one of two styles chosen by EnableFirstFlags; with OptionOne set,
    /// neither style runs.
    /// </summary>
    public static int WriteNameTable(string metaName, ObjectRecord version, WriteContext dwgReader, FontFile dep, ObjectType parent)
    {
        WriteContext docOutput = new WriteContext();
        WriteContext regWriter = dwgReader;
        Emitter.mlt(dwgReader, version, metaName, parent, docOutput, regWriter);
        LayerGroup tblHeader = version.Entries.Value.Table.Section54;
        // With OptionOne set, only the marker and the version-gated pair below are written; the
        // later blocks all require OptionOne to be off, so no per-entry output follows.
        if (FlagSwitches.OptionOne)
        {
            Emitter.mme(StringResources.GetString(922938575), dwgReader);
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, dwgReader))
            {
                // In this branch a zero value is left out entirely, whereas the other branch
                // writes it without a zero check once the version test passes.
                if (tblHeader.dje_z489DEPL6Q9K2JT9W2GQ8W_ejd != 0)
                {
                    Emitter.moe(StringResources.GetString(922938554), tblHeader.dje_z489DEPL6Q9K2JT9W2GQ8W_ejd, dwgReader, 280);
                }
                Emitter.mog(StringResources.GetString(922938535), tblHeader.Priority, dwgReader, 281);
            }
        }
        else
        {
            // The field written first is also the loop bound and the array length used below, so
            // Names and Entries must each hold at least that many items.
            Emitter.moh(StringResources.GetString(922938521), tblHeader.dje_zV7CWTFXRTQFS9G8U7QUMQ_ejd, dwgReader, 0);
            if (ServiceResolver.IsAtLeast(FormatVersion.R_13c3, dwgReader))
            {
                if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, dwgReader))
                {
                    if (FeatureFlags.ugl())
                    {
                        // When ugl() holds, Priority is rebuilt from the low 16 bits of the other
                        // field before it is written, e.g. 0x12345 becomes 0x2345; the mask keeps
                        // the value in range for Convert.ToUInt16, which throws on values above
                        // 65535.
                        tblHeader.Priority = System.Convert.ToUInt16(tblHeader.dje_z489DEPL6Q9K2JT9W2GQ8W_ejd & 65535);
                    }
                    Emitter.mog(StringResources.GetString(922938535), tblHeader.Priority, dwgReader, 281);
                }
                // The field is skipped only when the format is exactly R_13c3 and dep.CharMap's
                // counter is 4 or less; any later version, or a counter above 4, writes it.
                if (dwgReader.vwl != FormatVersion.R_13c3 || dep.CharMap.dje_z2SZTFZMDFQQ7XVQYG7D4E_ejd > 4)
                {
                    Emitter.moe(StringResources.GetString(922938554), tblHeader.dje_z489DEPL6Q9K2JT9W2GQ8W_ejd, dwgReader, 280);
                }
            }
        }
        // When OptionOne is off, exactly one style runs: with EnableFirstFlags each name and entry
        // pair is written in its own group, otherwise Names and Entries go out below as two
        // separate arrays.
        if (!FlagSwitches.OptionOne && FlagSwitches.EnableFirstFlags)
        {
            Emitter.mmp(dwgReader, StringResources.GetString(922938506));
            // If either array is null the loop is skipped, but mmp before it and mmt after it
            // still run.
            if (tblHeader.Entries is not null && tblHeader.Names is not null)
            {
                // The same index is used for Names and Entries, so a count larger than either
                // array makes the indexing throw.
                for (int i = 0; i < (long)(ulong)tblHeader.dje_zV7CWTFXRTQFS9G8U7QUMQ_ejd; i++)
                {
                    Emitter.mlp(dwgReader);
                    Emitter.mnb(tblHeader.Names[i], dwgReader);
                    // One log line is written for each pair, between the name and its entry.
                    Log2.LogWriter1.Write(StringResources.GetString(923145248));
                    Emitter.mnq(dwgReader, tblHeader.Entries[i], tblHeader.Names[i], 2, 250);
                }
            }
            Emitter.mmt(dwgReader);
        }
        else if (!FlagSwitches.OptionOne)
        {
            // Names is written as a single array whose length comes from the same count field.
            Emitter.mqp(StringResources.GetString(922938494), tblHeader.Names, dwgReader, tblHeader.dje_zV7CWTFXRTQFS9G8U7QUMQ_ejd, 3);
        }
        if (!FlagSwitches.OptionOne && !FlagSwitches.EnableFirstFlags)
        {
            // Entries follow as their own array only in the style without EnableFirstFlags, with
            // the count narrowed to int for the call.
            Emitter.mmc(tblHeader.Entries, StringResources.GetString(922938482), dwgReader, (int)tblHeader.dje_zV7CWTFXRTQFS9G8U7QUMQ_ejd, 2, 0);
        }
        return Emitter.mlv();
    }

    /// <summary>
    /// Writes Section56 much like WriteNameTable, but the layout is chosen by FeatureFlags.ugf()
    /// rather than OptionOne, the pre-2000 path adds Sequence, and an Origin reference closes every
    /// path.
    /// </summary>
    public static int WriteSectionTable(string metaName, ObjectRecord version, WriteContext dwgReader, FontFile dep, ObjectType parent)
    {
        WriteContext docOutput = new WriteContext();
        WriteContext regWriter = dwgReader;
        Emitter.mlt(dwgReader, version, metaName, parent, docOutput, regWriter);
        ArrayContainer tblHeader = version.Entries.Value.Table.Section56;
        if (FeatureFlags.ugf())
        {
            Emitter.mme(StringResources.GetString(922938575), dwgReader);
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, dwgReader))
            {
                if (tblHeader.dje_z489DEPL6Q9K2JT9W2GQ8W_ejd != 0)
                {
                    Emitter.moe(StringResources.GetString(922938554), tblHeader.dje_z489DEPL6Q9K2JT9W2GQ8W_ejd, dwgReader, 280);
                }
                Emitter.mog(StringResources.GetString(922938535), tblHeader.Code, dwgReader, 281);
            }
        }
        else
        {
            Emitter.moh(StringResources.GetString(922938521), tblHeader.dje_zV7CWTFXRTQFS9G8U7QUMQ_ejd, dwgReader, 0);
            // IsAbove is a strict test, so Sequence is written only for formats after Release14,
            // while Code and the field after it need Release2000 or later.
            if (ServiceResolver.IsAbove(FormatVersion.Release14, dwgReader))
            {
                Emitter.mof(StringResources.GetString(922938464), tblHeader.Sequence, dwgReader, 0);
            }
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, dwgReader))
            {
                if (FeatureFlags.ugl())
                {
                    // When ugl() holds, Code is derived from the low 16 bits of Sequence, e.g.
                    // 70000 (0x11170) gives 4464 (0x1170).
                    tblHeader.Code = System.Convert.ToUInt16(tblHeader.Sequence & 65535);
                }
                Emitter.mog(StringResources.GetString(922938535), tblHeader.Code, dwgReader, 281);
                Emitter.moe(StringResources.GetString(922938554), tblHeader.dje_z489DEPL6Q9K2JT9W2GQ8W_ejd, dwgReader, 0);
            }
        }
        // Unlike WriteNameTable, this has no else branch, so with EnableFirstFlags off the Names
        // array is not written as an array of its own.
        if (!FlagSwitches.OptionOne && FlagSwitches.EnableFirstFlags)
        {
            Emitter.mmp(dwgReader, StringResources.GetString(922938506));
            if (tblHeader.Coordinates is not null && tblHeader.Names is not null)
            {
                for (int i = 0; i < (long)(ulong)tblHeader.dje_zV7CWTFXRTQFS9G8U7QUMQ_ejd; i++)
                {
                    Emitter.mlp(dwgReader);
                    Emitter.mnb(tblHeader.Names[i], dwgReader);
                    Log2.LogWriter1.Write(StringResources.GetString(923145248));
                    Emitter.mnq(dwgReader, tblHeader.Coordinates[i], tblHeader.Names[i], 2, 250);
                }
            }
            Emitter.mmt(dwgReader);
        }
        // Coordinates go out as a separate array only in the style without EnableFirstFlags and
        // only where ugi accepts Release2000 for dwgReader; the last argument is 350 here, not 0
        // as in WriteNameTable.
        if (!FlagSwitches.OptionOne && !FlagSwitches.EnableFirstFlags && FeatureFlags.ugi(FormatVersion.Release2000, dwgReader))
        {
            Emitter.mmc(tblHeader.Coordinates, StringResources.GetString(922938482), dwgReader, (int)tblHeader.dje_zV7CWTFXRTQFS9G8U7QUMQ_ejd, 2, 350);
        }
        // The closing marker and the Origin reference are written whichever branch ran above.
        Emitter.mme(StringResources.GetString(922939753), dwgReader);
        Emitter.mna(dwgReader, tblHeader.Origin, StringResources.GetString(922938446), 5, 340);
        return Emitter.mlv();
    }

    /// <summary>
    /// Nothing section-specific is written; only the common mlt call runs and the mlv result is
    /// returned.
    /// </summary>
    public static int WriteEmptySection(string metaName, ObjectRecord version, WriteContext dwgReader, FontFile dep, ObjectType parent)
    {
        WriteContext docOutput = new WriteContext();
        WriteContext regWriter = dwgReader;
        Emitter.mlt(dwgReader, version, metaName, parent, docOutput, regWriter);
        return Emitter.mlv();
    }

    /// <summary>
    /// Writes Section04, whose flags are stored differently by version: as separate characters for
    /// Release13 to Release14 and packed into Flags from Release2000. uhi takes tqo by ref, so it
    /// can change tqo before any field is written.
    /// </summary>
    public static int WriteFlagBlock(string metaName, ObjectRecord version, WriteContext dwgReader, FontFile dep, ObjectType parent)
    {
        WriteContext docOutput = new WriteContext();
        WriteContext regWriter = dwgReader;
        Emitter.mlt(dwgReader, version, metaName, parent, docOutput, regWriter);
        ConfigBlock2 tblHeader = version.Entries.Value.Table.Section04;
        FeatureFlags.uhi(version, dwgReader, docOutput, dep, ref tblHeader.tqo);
        // Formats before Release13 write Offset, narrowed to ushort, and Length as plain values.
        if (ServiceResolver.IsBefore(FormatVersion.Release13, dwgReader))
        {
            Emitter.moc(StringResources.GetString(922938430), (ushort)tblHeader.Offset, dwgReader, 62);
            Emitter.moc(StringResources.GetString(922938415), tblHeader.Length, dwgReader, 7);
            _ = FeatureFlags.ufx;
        }
        // In the Release13 to Release14 range, Marker, Tag, Suffix and Kind are written one by one
        // instead of as packed Flags.
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, dwgReader))
        {
            Emitter.mok(StringResources.GetString(922938400), tblHeader.Marker, dwgReader, 0);
            Emitter.mok(StringResources.GetString(922938387), tblHeader.Tag, dwgReader, 0);
            Emitter.mok(StringResources.GetString(922938377), tblHeader.Suffix, dwgReader, 0);
            Emitter.mok(StringResources.GetString(922938357), tblHeader.Kind, dwgReader, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, dwgReader))
        {
            // From Release2000, Flags is written whole and the single flags are unpacked from it:
            // bit 0 to Marker, bit 1 to Tag as 0 or 1, bits 2 and 3 to Suffix and Kind at their
            // bit weight (4 and 8), bit 15 to Mode, and bits 5 to 9 to Code. For example, 0x8066
            // gives Marker 0, Tag 1, Suffix 4, Kind 0, Mode 1 and Code 3.
            FeatureFlags.ugw(StringResources.GetString(922938344), tblHeader.Flags, dwgReader, 0);
            tblHeader.Marker = (char)(tblHeader.Flags & 1);
            tblHeader.Tag = (char)System.Convert.ToInt16(System.Convert.ToBoolean(tblHeader.Flags & 2));
            tblHeader.Suffix = (char)(tblHeader.Flags & 4);
            tblHeader.Kind = (char)(tblHeader.Flags & 8);
            tblHeader.Mode = (char)(((tblHeader.Flags & 32768) != 0) ? 1 : 0);
            tblHeader.Code = (char)((tblHeader.Flags & 992) >> 5);
            // Code, already unpacked from Flags, is written as its own field only when ugb is set.
            if (FeatureFlags.ugb)
            {
                Emitter.moe(StringResources.GetString(922928151), tblHeader.Code, dwgReader, 370);
            }
        }
        // Settings is written for every version; the Release13 to Release14 block below reads its
        // Checksum.
        Emitter.mmx(dwgReader, StringResources.GetString(922883704), tblHeader.Settings, 62);
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, dwgReader))
        {
            _ = FeatureFlags.ufx;
            // For Release13 to Release14, bits are rebuilt from the single flags and OR-ed into
            // both Flags and tqo.oxo: Marker at bit 0, Suffix shifted by 1, Kind shifted by 2,
            // plus 32 when Settings.Checksum is negative. For example, Marker 1, Suffix 1, Kind 0
            // and a negative Checksum give 1|2|32 = 35. Bits that are already set stay set.
            tblHeader.Flags |= (ushort)(tblHeader.Marker | (tblHeader.Suffix << 1) | (tblHeader.Kind << 2) | ((((tblHeader.Settings.Checksum < 0) ? 1 : 0) == 0) ? 0 : 32));
            tblHeader.tqo.oxo |= (ushort)(tblHeader.Marker | (tblHeader.Suffix << 1) | (tblHeader.Kind << 2) | ((((tblHeader.Settings.Checksum < 0) ? 1 : 0) == 0) ? 0 : 32));
        }
        // The references are gated by version: Origin from Release2000, Minimum from Release2007,
        // Maximum always, and Scale from Release2013.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, dwgReader))
        {
            Emitter.mna(dwgReader, tblHeader.Origin, StringResources.GetString(922928011), 5, 390);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, dwgReader))
        {
            Emitter.mna(dwgReader, tblHeader.Minimum, StringResources.GetString(923260752), 5, 347);
        }
        Emitter.mna(dwgReader, tblHeader.Maximum, StringResources.GetString(922928072), 5, 6);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, dwgReader))
        {
            Emitter.mna(dwgReader, tblHeader.Scale, StringResources.GetString(922938332), 5, 348);
        }
        return Emitter.mlv();
    }

    /// <summary>
    /// Writes Section06, with Unit and Axis as separate values from Release13 and taken from
    /// tqo.oxo bits before it. The numeric fields use mpp before Release13 and mpr from Release13
    /// on.
    /// </summary>
    public static int WriteCharFlags(string metaName, ObjectRecord version, WriteContext dwgReader, FontFile dep, ObjectType parent)
    {
        WriteContext docOutput = new WriteContext();
        WriteContext regWriter = dwgReader;
        Emitter.mlt(dwgReader, version, metaName, parent, docOutput, regWriter);
        MeasurementSet tblHeader = version.Entries.Value.Table.Section06;
        FeatureFlags.uhi(version, dwgReader, docOutput, dep, ref tblHeader.tqo);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, dwgReader))
        {
            Emitter.mok(StringResources.GetString(922938314), tblHeader.Unit, dwgReader, 0);
            Emitter.mok(StringResources.GetString(922938299), tblHeader.Axis, dwgReader, 0);
            // When ufz is set, Axis and Unit are folded into tqo.oxo as 4 and 1: a nonzero Axis
            // with a zero Unit adds 4, and both nonzero add 5.
            if (FeatureFlags.ufz)
            {
                tblHeader.tqo.oxo |= System.Convert.ToUInt16(((tblHeader.Axis != 0) ? 4 : 0) + ((tblHeader.Unit != 0) ? 1 : 0));
            }
        }
        // The older path writes the same fields, in the same order, with the width variants mpp
        // and ugv and an extra argument on the last call.
        if (ServiceResolver.IsBefore(FormatVersion.Release13, dwgReader))
        {
            Emitter.mpp(dwgReader, StringResources.GetString(922938281), tblHeader.Minimum, 40);
            Emitter.mpp(dwgReader, StringResources.GetString(922938265), tblHeader.Maximum, 41);
            Emitter.mpp(dwgReader, StringResources.GetString(922938246), tblHeader.Average, 50);
            Emitter.moe(StringResources.GetString(922938226), tblHeader.Symbol, dwgReader, 71);
            Emitter.mpp(dwgReader, StringResources.GetString(922938209), tblHeader.Weight, 42);
            FeatureFlags.ugv(StringResources.GetString(922938191), tblHeader.Label, dwgReader, 64, 3);
            Emitter.mod(StringResources.GetString(922938175), tblHeader.dje_zC5TZ8DS2YA3C2R8BVERWE_ejd, dwgReader, 64, 4);
            // Unit and Axis are taken from tqo.oxo at bit 2 and bit 0 and keep the bit's weight,
            // so a set Unit holds the char value 4.
            tblHeader.Unit = System.Convert.ToChar(tblHeader.tqo.oxo & 4);
            tblHeader.Axis = System.Convert.ToChar(tblHeader.tqo.oxo & 1);
        }
        else
        {
            Emitter.mpr(dwgReader, StringResources.GetString(922938281), tblHeader.Minimum, 40);
            Emitter.mpr(dwgReader, StringResources.GetString(922938265), tblHeader.Maximum, 41);
            Emitter.mpr(dwgReader, StringResources.GetString(922938246), tblHeader.Average, 50);
            Emitter.moe(StringResources.GetString(922938226), tblHeader.Symbol, dwgReader, 71);
            Emitter.mpr(dwgReader, StringResources.GetString(922938209), tblHeader.Weight, 42);
            Emitter.mnr(StringResources.GetString(922938191), tblHeader.Label, dwgReader, 3);
            Emitter.mod(StringResources.GetString(922938175), tblHeader.dje_zC5TZ8DS2YA3C2R8BVERWE_ejd, dwgReader, 4, 0);
            if (FeatureFlags.ugf())
            {
                // The 256-char buffer receives at most 255 characters of Label, and index 255 is
                // forced to '\0', so the string built from it always ends with a terminator.
                char[] array = new char[256];
                if (tblHeader.Label != string.Empty)
                {
                    // From Release2007, Label is passed through PrimitiveReader.rmw before it is
                    // copied; earlier formats copy it as it is.
                    if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, dwgReader))
                    {
                        DwgReader.CopyToChars(PrimitiveReader.rmw(tblHeader.Label).ToCharArray(), array, 255);
                    }
                    else
                    {
                        DwgReader.CopyToChars(tblHeader.Label.ToCharArray(), array, 255);
                    }
                    array[255] = '\0';
                    if (System.Convert.ToString(TextUtilities.FindIndex(new string(array), StringResources.GetString(922939087))) is null)
                    {
                        System.Convert.ToString(TextUtilities.FindIndex(new string(array), StringResources.GetString(922939076)));
                    }
                }
            }
        }
        return Emitter.mlv();
    }

    /// <summary>
    /// Writes Section18's Flag for Release13 and later, while older formats get only the uhi step.
    /// </summary>
    public static int WriteAttribute(string metaName, ObjectRecord version, WriteContext dwgReader, FontFile dep, ObjectType parent)
    {
        WriteContext docOutput = new WriteContext();
        WriteContext regWriter = dwgReader;
        Emitter.mlt(dwgReader, version, metaName, parent, docOutput, regWriter);
        FlagRecord tblHeader = version.Entries.Value.Table.Section18;
        FeatureFlags.uhi(version, dwgReader, docOutput, dep, ref tblHeader.tqo);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, dwgReader))
        {
            // With ugf() set, a nonzero Flag is replaced by a value read through
            // PrimitiveReader.rll from dwgReader instead of being written, and a zero Flag is left
            // unchanged.
            if (FeatureFlags.ugf())
            {
                if (tblHeader.Flag != 0)
                {
                    tblHeader.Flag = PrimitiveReader.rll(dwgReader);
                }
            }
            else
            {
                Emitter.moe(StringResources.GetString(922892758), tblHeader.Flag, dwgReader, 71);
            }
        }
        return Emitter.mlv();
    }

    /// <summary>
    /// Writes Section08, whose Format character also serves as the clip count, then the clips, then
    /// a Description string whose size limit and conditions depend on version and flags. Under
    /// ugf() the clip fields are filled through ref calls instead of written.
    /// </summary>
    public static int WriteEntryArray(string metaName, ObjectRecord version, WriteContext dwgReader, FontFile dep, ObjectType parent)
    {
        WriteContext docOutput = new WriteContext();
        WriteContext regWriter = dwgReader;
        Emitter.mlt(dwgReader, version, metaName, parent, docOutput, regWriter);
        WaveData tblHeader = version.Entries.Value.Table.Section08;
        FeatureFlags.uhi(version, dwgReader, docOutput, dep, ref tblHeader.tqo);
        // Before Release13 the name goes out through ugv with an extra width argument and Duration
        // is not written here; later formats write both.
        if (ServiceResolver.IsBefore(FormatVersion.Release13, dwgReader))
        {
            FeatureFlags.ugv(StringResources.GetString(922938156), tblHeader.dje_zPLCKWLE2_ejd, dwgReader, 48, 3);
        }
        else
        {
            Emitter.mnr(StringResources.GetString(922938156), tblHeader.dje_zPLCKWLE2_ejd, dwgReader, 3);
            Emitter.mpr(dwgReader, StringResources.GetString(922938138), tblHeader.Duration, 0);
        }
        Emitter.moe(StringResources.GetString(922938120), tblHeader.Quality, dwgReader, 72);
        FeatureFlags.uhd(StringResources.GetString(922938104), tblHeader.Format, dwgReader, 73);
        // ReadRangedDouble takes Duration by ref, so under ugf() it can replace the value written
        // just above.
        if (FeatureFlags.ugf())
        {
            ServiceResolver.ReadRangedDouble(ref tblHeader.Duration, 40, dwgReader);
        }
        // The clip group is emitted only when Format is above zero, and Clips must hold at least
        // Format items, since i indexes it directly.
        if (tblHeader.Format > '\0')
        {
            Emitter.mon(StringResources.GetString(922943019), tblHeader.Clips, dwgReader);
            for (int i = 0; i < tblHeader.Format; i++)
            {
                Emitter.moq(dwgReader);
                Emitter.mpr(dwgReader, StringResources.GetString(922938088), tblHeader.Clips[i].rkl, 49);
                // Under ugf(), rks is read first and the remaining fields only when it is nonzero;
                // rkt is filled only when bit 1 (value 2) is also set.
                if (FeatureFlags.ugf())
                {
                    tblHeader.Clips[i].rks = PrimitiveReader.rma(dwgReader);
                    if (tblHeader.Clips[i].rks != 0)
                    {
                        tblHeader.Clips[i].rkm = PrimitiveReader.rma(dwgReader);
                        ServiceResolver.qsm(docOutput, 5, dep, version, ref tblHeader.Clips[i].rkn, 0);
                        ServiceResolver.ReadRangedDouble(ref tblHeader.Clips[i].rkq, 46, dwgReader);
                        ServiceResolver.ReadRangedDouble(ref tblHeader.Clips[i].rkr, 50, dwgReader);
                        ServiceResolver.ReadBoundedDouble(version, dwgReader, ref tblHeader.Clips[i].rko, 0);
                        ServiceResolver.ReadBoundedDouble(version, dwgReader, ref tblHeader.Clips[i].rkp, 0);
                        if ((tblHeader.Clips[i].rks & 2) != 0)
                        {
                            ServiceResolver.qrv(dwgReader, ref tblHeader.Clips[i].rkt, version, regWriter, 0);
                        }
                    }
                }
                else
                {
                    // The written path emits the fields in the order rkm, rkn, rko, rkp, rkq, rkr
                    // and then rks, the reverse of the ugf() path, which needs rks first.
                    Emitter.mog(StringResources.GetString(922938075), tblHeader.Clips[i].rkm, dwgReader, 75);
                    Emitter.mna(dwgReader, tblHeader.Clips[i].rkn, StringResources.GetString(922938051), 5, 340);
                    Emitter.mpp(dwgReader, StringResources.GetString(922938039), tblHeader.Clips[i].rko, 44);
                    Emitter.mpp(dwgReader, StringResources.GetString(922938024), tblHeader.Clips[i].rkp, 45);
                    Emitter.mpr(dwgReader, StringResources.GetString(922938009), tblHeader.Clips[i].rkq, 46);
                    Emitter.mpr(dwgReader, StringResources.GetString(922937997), tblHeader.Clips[i].rkr, 50);
                    Emitter.mog(StringResources.GetString(922937982), tblHeader.Clips[i].rks, dwgReader, 74);
                }
                // With ufx set, a clip whose rks has bit 1 set gets rkk's field set to 1, and
                // before Release13 rkl is added to another rkk field.
                if (FeatureFlags.ufx)
                {
                    if ((tblHeader.Clips[i].rks & 2) != 0)
                    {
                        tblHeader.Clips[i].rkk.dje_z77XS6RD37CVM38GECEV55_ejd = System.Convert.ToChar(1);
                    }
                    if (ServiceResolver.IsBefore(FormatVersion.Release13, dwgReader))
                    {
                        tblHeader.Clips[i].rkk.dje_z7M2TCWEQR873C2Q_ejd += tblHeader.Clips[i].rkl;
                    }
                }
                Emitter.mor(dwgReader);
            }
            Emitter.mop(StringResources.GetString(922943019), dwgReader);
        }
        // Description is limited to 256 characters up to Release2004 and 512 after; later formats
        // write it only when the field tested here is nonzero, while earlier ones under ugb write
        // it only when that field is zero.
        if (ServiceResolver.IsAtMost(FormatVersion.Release2004, dwgReader))
        {
            if (FeatureFlags.ugb)
            {
                if (tblHeader.dje_z77XS6RD37CVM38GECEV55_ejd == 0)
                {
                    Emitter.mps(dwgReader, tblHeader.Description, 256, StringResources.GetString(922937965), 0);
                }
            }
            else
            {
                // ReadStringFallback fills Description by ref, with a limit of 256.
                ServiceResolver.ReadStringFallback(dwgReader, version, 256u, ref tblHeader.Description, 0);
                if (FeatureFlags.ufx)
                {
                    // Description is split at '\0' and each piece goes, in order, to the next clip
                    // whose rks has bit 1 set; other clips take none. For example, "ab\0cde" with
                    // clips 0 and 2 flagged gives clip 0 "ab" and clip 2 "cde", with num moving to
                    // 3 after "ab". A last piece without a terminator takes the rest of the
                    // string.
                    int num = 0;
                    for (uint i = 0u; i < tblHeader.Format; i++)
                    {
                        if ((tblHeader.Clips[i].rks & 2) != 0)
                        {
                            int end = tblHeader.Description.IndexOf('\0', num);
                            tblHeader.Clips[i].rkt = (end < 0) ? tblHeader.Description.Substring(num) : tblHeader.Description.Substring(num, end - num);
                            num += tblHeader.Clips[i].rkt.Length + 1;
                        }
                    }
                }
            }
        }
        else if (tblHeader.dje_z77XS6RD37CVM38GECEV55_ejd != 0)
        {
            // For formats after Release2004, Description is written with the larger 512 limit, and
            // under ufx it is then split among the flagged clips in the same order as above.
            Emitter.mps(dwgReader, tblHeader.Description, 512, StringResources.GetString(922937965), 0);
            if (FeatureFlags.ufx)
            {
                int num = 0;
                for (uint i = 0u; i < tblHeader.Format; i++)
                {
                    if ((tblHeader.Clips[i].rks & 2) != 0)
                    {
                        int end = tblHeader.Description.IndexOf('\0', num);
                        tblHeader.Clips[i].rkt = (end < 0) ? tblHeader.Description.Substring(num) : tblHeader.Description.Substring(num, end - num);
                        num += tblHeader.Clips[i].rkt.Length + 1;
                        num += PrimitiveReader.rmy(System.Convert.ToString(tblHeader.Clips[i].rkt));
                    }
                }
            }
        }
        return Emitter.mlv();
    }
}
