/*
 * Encodes several kinds of settings records into a WriteContext, choosing which fields to write,
 * in what order and in what form from the format version the context carries. Each method reads
 * one slot from the table's entries and follows the same frame: create a fresh side WriteContext,
 * keep the incoming context as baseContext, open the block, write the fields, then report and
 * close through BlockEncoder, returning what the closing call gives back. Four methods open with
 * ProcessWithPreamble and close with ReportIfDiagnostic and MergeCursorAndReturn.
 * ApplyExtendedSettings instead uses OpenSession, EnsureDiagnostics and FinishBlock, and sends its
 * link records to the side context.
 */
using System;

internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Writes the LayoutBlock held in Slots.Theta: an anchor point, three scale factors, a scale
    /// value, then its references. From Release2000 the scale factors can also carry a leading
    /// symbol that says how many of them follow.
    /// </summary>
    public static int ApplyRateValues(string label, ObjectRecord table, WriteContext context, FontFile font, ObjectType objectType)
    {
        // Stays 0 until the closing merge call; ReportIfDiagnostic receives this 0.
        var result = 0;
        // The side context is new for each call, so nothing from an earlier record is carried into
        // it; baseContext is the incoming context, passed separately to the frame helpers.
        var extraContext = new WriteContext();
        var baseContext = context;
        BlockEncoder.ProcessWithPreamble(context, extraContext, baseContext, table, label);
        LayoutBlock entry = table.Entries.Key.Slots.Theta;
        // Only when OptionOne is set and Marker is nonzero is Marker written here, with code 66;
        // the non-Release13 branch further down writes it again with code 0.
        if (FlagSwitches.OptionOne && entry.Marker != 0)
        {
            BlockEncoder.WriteCharAlt(context, entry.Marker, StringResources.GetString(923160805), 66);
        }

        // Release13 alone writes the anchor as a header pair; every other version writes it as an
        // envelope, both with code 10.
        if (ServiceResolver.IsExactly(FormatVersion.Release13, context))
        {
            BlockEncoder.WriteHeaderPair(context, entry.Anchor, 10);
        }
        else
        {
            BlockEncoder.WriteEnvelope(context, entry.Anchor, 10);
        }

        // Release13 through Release14 write the factor triple unconditionally; the later branches
        // decide per value.
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            BlockEncoder.WriteTripleAlt(context, entry.Factors, 41);
        }

        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            if (FeatureFlags.IsScaleTripleEnabled)
            {
                // The triple is skipped only when all three factors are exactly 1.0; for example
                // (1, 1, 1) writes nothing here, while (1, 2, 1) is written.
                if (entry.Factors.X != 1.0 || entry.Factors.Y != 1.0 || entry.Factors.Z != 1.0)
                {
                    BlockEncoder.WriteTripleAlt(context, entry.Factors, 41);
                }
            }

            if (FeatureFlags.IsScaleReadEnabled)
            {
                // On the read path the symbol is logged first and chooses how many factors follow
                // it; cases 3, 1 and 2 fill the factors the stream leaves out.
                BlockEncoder.LogCharacter(context, entry.Symbol, StringResources.GetString(922928128), 0);
                switch ((int)entry.Symbol)
                {
                    // Symbol 3 means identity scale, so no doubles follow and all three factors
                    // are set to 1.0.
                    case 3:
                        entry.Factors.X = 1.0;
                        entry.Factors.Y = 1.0;
                        entry.Factors.Z = 1.0;
                        break;
                    // Symbol 1 fixes X at 1.0, and Y and Z are each handled against a default of
                    // 1.0 with codes 42 and 43.
                    case 1:
                        entry.Factors.X = 1.0;
                        BlockEncoder.DumpDoubleResult(context, entry.Factors.Y, 1.0, 42);
                        BlockEncoder.DumpDoubleResult(context, entry.Factors.Z, 1.0, 43);
                        break;
                    // Symbol 2 is a uniform scale: one double is handled as X, and Y and Z are
                    // copied from it.
                    case 2:
                        BlockEncoder.WriteDouble(context, entry.Factors.X, StringResources.GetString(922927708), 41);
                        entry.Factors.Y = entry.Factors.X;
                        entry.Factors.Z = entry.Factors.X;
                        break;
                    // Any other symbol handles X first, then Y and Z with X as their default.
                    default:
                        BlockEncoder.WriteDouble(context, entry.Factors.X, StringResources.GetString(922927708), 41);
                        BlockEncoder.DumpDoubleResult(context, entry.Factors.Y, entry.Factors.X,
                            42);
                        BlockEncoder.DumpDoubleResult(context, entry.Factors.Z, entry.Factors.X,
                            43);
                        break;
                }
            }

            // On the write path the symbol is chosen from the factor values, testing the most
            // compact form first: (1,1,1) gives 3 and no doubles; (2,2,2) gives 2 and only X;
            // (1,3,4) gives 1 with Y and Z against X; (2,3,4) gives 0 with all three. Because
            // (1,1,1) also passes the equality test, the identity test has to come first.
            if (FeatureFlags.IsScaleWriteEnabled)
            {
                if (entry.Factors.X == 1.0 && entry.Factors.Y == 1.0 &&
                    entry.Factors.Z == 1.0)
                {
                    // The chosen symbol is stored back into entry.Symbol before it is logged.
                    entry.Symbol = Convert.ToChar(3);
                    BlockEncoder.LogCharacter(context, entry.Symbol, StringResources.GetString(922928128), 0);
                }
                else if (entry.Factors.X == entry.Factors.Y &&
                         entry.Factors.X == entry.Factors.Z)
                {
                    entry.Symbol = Convert.ToChar(2);
                    BlockEncoder.LogCharacter(context, entry.Symbol, StringResources.GetString(922928128), 0);
                    BlockEncoder.WriteDouble(context, entry.Factors.X, StringResources.GetString(922927708), 41);
                }
                else if (entry.Factors.X == 1)
                {
                    entry.Symbol = Convert.ToChar(1);
                    BlockEncoder.LogCharacter(context, entry.Symbol, StringResources.GetString(922928128), 0);
                    BlockEncoder.DumpDoubleResult(context, entry.Factors.Y, entry.Factors.X,
                        42);
                    BlockEncoder.DumpDoubleResult(context, entry.Factors.Z, entry.Factors.X,
                        43);
                }
                else
                {
                    entry.Symbol = Convert.ToChar(0);
                    BlockEncoder.LogCharacter(context, entry.Symbol, StringResources.GetString(922928128), 0);
                    BlockEncoder.WriteDouble(context, entry.Factors.X, StringResources.GetString(922927708), 41);
                    BlockEncoder.DumpDoubleResult(context, entry.Factors.Y, entry.Factors.X,
                        42);
                    BlockEncoder.DumpDoubleResult(context, entry.Factors.Z, entry.Factors.X,
                        43);
                }
            }
        }

        // Release13 writes the scale alone with code 50; later versions write it with a different
        // string resource and add the offset (code 210) and Marker (code 0).
        if (ServiceResolver.IsExactly(FormatVersion.Release13, context))
        {
            BlockEncoder.WriteDouble(context, entry.Scale, StringResources.GetString(922927708), 50);
        }
        else
        {
            BlockEncoder.WriteDoubleAlt(context, entry.Scale, StringResources.GetString(922894092), 50);
            BlockEncoder.WriteEnvelope(context, entry.Offset, 210);
            BlockEncoder.WriteCharAlt(context, entry.Marker, StringResources.GetString(923160805), 0);
        }

        // From Release2004, when Marker is nonzero, ChildCount is written before the references
        // because the Children array written further down uses it as its length.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, context) && entry.Marker != 0)
        {
            BlockEncoder.WriteUInt32Alt(context, entry.ChildCount, StringResources.GetString(922894101), 0);
        }

        // The diagnostic report runs after the value fields and before the references.
        BlockEncoder.ReportIfDiagnostic(context, extraContext, baseContext, table, font, result);
        // Left is always written; Right and Top only for Release13 through Release2000, Children
        // only from Release2004, and Bottom whenever Marker is nonzero, all except Left depending
        // on Marker.
        BlockEncoder.WriteRecordForward(context, entry.Left, StringResources.GetString(922936310), 5, 0);
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release2000, context) &&
            entry.Marker != 0)
        {
            BlockEncoder.WriteRecordForward(context, entry.Right, StringResources.GetString(922926780), 4, 0);
            BlockEncoder.WriteRecordForward(context, entry.Top, StringResources.GetString(922926761), 4, 0);
        }

        if (CodeTables.IsAtOrAboveCopy(FormatVersion.Release2004, context) && entry.Marker != 0)
        {
            // The array length comes from ChildCount, the same value written above, so ChildCount
            // has to match the number of entries meant to be written from Children.
            BlockEncoder.WriteRecordArrayForward(context, entry.Children, (int)(entry.ChildCount), 4, 0);
        }

        if (entry.Marker != 0)
        {
            BlockEncoder.WriteRecordForward(context, entry.Bottom, StringResources.GetString(922913064), 3, 0);
        }

        return result = BlockEncoder.MergeCursorAndReturn(context, extraContext, baseContext, table, font, result);
    }

    /// <summary>
    /// Writes the OffsetData in Slots.Rho. Release13 writes a reduced set and gates two fields on
    /// per-key flags; later versions write the full set in a different order with different
    /// writers.
    /// </summary>
    public static int ApplyModeSettings(string label, ObjectRecord table, WriteContext context, FontFile font, ObjectType objectType)
    {
        var result = 0;
        var extraContext = new WriteContext();
        var baseContext = context;
        BlockEncoder.ProcessWithPreamble(context, extraContext, baseContext, table, label);
        OffsetData entry = table.Entries.Key.Slots.Rho;
        if (ServiceResolver.IsExactly(FormatVersion.Release13, context))
        {
            BlockEncoder.WriteHeaderPair(context, entry.Origin, 10);
            BlockEncoder.WriteDouble(context, entry.OffsetX, StringResources.GetString(922927708), 40);
            BlockEncoder.WriteDouble(context, entry.ScaleX, StringResources.GetString(922927708), 50);
            BlockEncoder.WriteDouble(context, entry.ScaleY, StringResources.GetString(922927708), 51);
            // Flag 1 on the table's key decides whether the offset triple (code 210) is written,
            // and flag 2 whether Origin.Z is written separately with code 38. Without them the
            // Release13 block ends after ScaleY.
            if (FeatureFlags.GetFlag(table.Entries.Key, 1) != 0)
            {
                BlockEncoder.DumpTripleWithCount(context, entry.Offset, 210);
            }

            if (FeatureFlags.GetFlag(table.Entries.Key, 2) != 0)
            {
                BlockEncoder.WriteDouble(context, entry.Origin.Z, StringResources.GetString(922927708), 38);
            }
        }
        else
        {
            // Later versions always write the origin as a full triple and include OffsetY, which
            // the Release13 branch never writes.
            BlockEncoder.WriteTriple(context, entry.Origin, 10);
            BlockEncoder.WriteDoubleAlt(context, entry.OffsetX, StringResources.GetString(922894092), 40);
            BlockEncoder.LogObjectWithLevel(context, entry.OffsetY, StringResources.GetString(922927592), 39);
            BlockEncoder.WriteTripleRecord(context, entry.Offset, 210);
            BlockEncoder.WriteDoubleAlt(context, entry.ScaleX, StringResources.GetString(922894092), 50);
            BlockEncoder.WriteDoubleAlt(context, entry.ScaleY, StringResources.GetString(922894092), 51);
        }

        BlockEncoder.ReportIfDiagnostic(context, extraContext, baseContext, table, font, result);
        return result = BlockEncoder.MergeCursorAndReturn(context, extraContext, baseContext, table, font, result);
    }

    /// <summary>
    /// Writes the MeasurementSet2 in Slots.Gamma. Release13–Release14 write every field; from
    /// Release2000 a prefix byte lets individual fields be left out; later versions append
    /// version-gated tail fields, and the Left reference closes the block.
    /// </summary>
    public static int ApplyFlagSettings(string label, ObjectRecord table, WriteContext context, FontFile font, ObjectType objectType)
    {
        var result = 0;
        var extraContext = new WriteContext();
        var baseContext = context;
        BlockEncoder.ProcessWithPreamble(context, extraContext, baseContext, table, label);
        MeasurementSet2 entry = table.Entries.Key.Slots.Gamma;
        // When IsActive is true, Left is written here with code 7 as well as at the end with code
        // 0.
        if (FeatureFlags.IsActive())
        {
            BlockEncoder.WriteRecordForward(context, entry.Left, StringResources.GetString(922938051), 5, 7);
        }

        CodeTables.IsBelowLimit(FormatVersion.Release13, context);
        // Release13 through Release14 write all fields in fixed order with no prefix byte, each
        // under its own code.
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            BlockEncoder.WriteDoubleAlt(context, entry.Weight, StringResources.GetString(922894092), 30);
            BlockEncoder.WritePair(context, entry.Start, 10);
            BlockEncoder.WritePair(context, entry.End, 11);
            BlockEncoder.WriteTriple(context, entry.Unit, 210);
            BlockEncoder.WriteDoubleAlt(context, entry.Minimum, StringResources.GetString(922894092), 39);
            BlockEncoder.WriteDoubleAlt(context, entry.Maximum, StringResources.GetString(922894092), 51);
            BlockEncoder.WriteDoubleAlt(context, entry.Mean, StringResources.GetString(922894092), 50);
            BlockEncoder.WriteDoubleAlt(context, entry.Variance, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(context, entry.Deviation, StringResources.GetString(922894092), 41);
            BlockEncoder.WriteStringValue(context, entry.Name, 1);
            BlockEncoder.WriteUInt16Alt(context, entry.Width, StringResources.GetString(922894110), 71);
            BlockEncoder.WriteUInt16Alt(context, entry.Height, StringResources.GetString(922894110), 72);
            BlockEncoder.WriteUInt16Alt(context, entry.Depth, StringResources.GetString(922894110), 73);
        }

        // From Release2000 the Prefix byte is written first and each set bit drops one field: 1
        // Weight, 2 End, 4 Maximum, 8 Mean, 16 Deviation, 32 Width, 64 Height, 128 Depth. For
        // example Prefix 5 drops Weight and Maximum. The bits come from entry.Prefix as given;
        // they are not computed here from the field values.
        if (FeatureFlags.IsAtLeast(FormatVersion.Release2000, context))
        {
            BlockEncoder.WriteChar(context, entry.Prefix, StringResources.GetString(922894083), 0);
            char flags = entry.Prefix;
            if ((flags & 1) == 0)
            {
                BlockEncoder.WriteDouble(context, entry.Weight, StringResources.GetString(922927708), 30);
            }

            // Start, Unit, Minimum, Variance and Name have no prefix bit and are always written in
            // this branch.
            BlockEncoder.WritePair(context, entry.Start, 10);
            if ((flags & 2) == 0)
            {
                BlockEncoder.ComparePairs(context, entry.End, 10.0, 20.0, 11);
            }

            BlockEncoder.WriteTripleRecord(context, entry.Unit, 210);
            BlockEncoder.LogObjectWithLevel(context, entry.Minimum, StringResources.GetString(922927592), 39);
            if ((flags & 4) == 0)
            {
                BlockEncoder.WriteDouble(context, entry.Maximum, StringResources.GetString(922927708), 51);
            }

            if ((flags & 8) == 0)
            {
                BlockEncoder.WriteDouble(context, entry.Mean, StringResources.GetString(922927708), 50);
            }

            BlockEncoder.WriteDouble(context, entry.Variance, StringResources.GetString(922927708), 40);
            if ((flags & 16) == 0)
            {
                BlockEncoder.WriteDouble(context, entry.Deviation, StringResources.GetString(922927708), 41);
            }

            BlockEncoder.WriteStringTo(context, entry.Name, baseContext, 1);
            if ((flags & 32) == 0)
            {
                BlockEncoder.WriteUInt16Alt(context, entry.Width, StringResources.GetString(922894110), 71);
            }

            if ((flags & 64) == 0)
            {
                BlockEncoder.WriteUInt16Alt(context, entry.Height, StringResources.GetString(922894110), 72);
            }

            if ((flags & 128) == 0)
            {
                BlockEncoder.WriteUInt16Alt(context, entry.Depth, StringResources.GetString(922894110), 74);
            }
        }

        if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
        {
            // Exactly Release2010 writes Suffix with code 280; every later version uses code 0.
            var code = (context.Version == FormatVersion.Release2010 ? 280 : 0);
            BlockEncoder.WriteChar(context, entry.Suffix, StringResources.GetString(922894083), code);
            FeatureFlags.Validate(entry.Suffix, 10);
        }

        if (CodeTables.IsAtOrAbove(FormatVersion.Version2018, context))
        {
            // From Version2018, Delimiter controls a nested tail: 0 or 1 writes nothing more;
            // above 1 adds Right and Total; a Total above 1 also adds Code, Link and Count. For
            // example Delimiter 2 with Total 1 writes Right and Total only.
            BlockEncoder.WriteChar(context, entry.Delimiter, StringResources.GetString(922894083), 70);
            if (entry.Delimiter > 1)
            {
                BlockEncoder.WriteRecordForward(context, entry.Right, StringResources.GetString(922926570), 0, 340);
                BlockEncoder.WriteUInt16Alt(context, entry.Total, StringResources.GetString(922894110), 70);
                if (entry.Total > 1)
                {
                    BlockEncoder.WriteChar(context, entry.Code, StringResources.GetString(922894083), 0);
                    BlockEncoder.WriteRecordForward(context, entry.Link, StringResources.GetString(922926495), 0, 0);
                    BlockEncoder.WriteUInt16Alt(context, entry.Count, StringResources.GetString(922894110), 0);
                }
            }
        }

        // Tag, Rank and Marker are written for every version; Symbol only from Release2007.
        BlockEncoder.WriteStringTo(context, entry.Tag, baseContext, 2);
        BlockEncoder.WriteUInt16Alt(context, entry.Rank, StringResources.GetString(922894110), 73);
        BlockEncoder.WriteChar(context, entry.Marker, StringResources.GetString(922894083), 70);
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
        {
            BlockEncoder.WriteCharAlt(context, entry.Symbol, StringResources.GetString(923160805), 0);
        }

        BlockEncoder.ReportIfDiagnostic(context, extraContext, baseContext, table, font, result);
        // The Left reference is written after the diagnostic report, so it comes after all the
        // value fields in the stream.
        BlockEncoder.WriteRecordForward(context, entry.Left, StringResources.GetString(922938051), 5, 0);
        return result = BlockEncoder.MergeCursorAndReturn(context, extraContext, baseContext, table, font, result);
    }

    /// <summary>
    /// Emits only the common frame (preamble, diagnostic report and merge) with no per-record
    /// fields, so its result is whatever the merge call returns.
    /// </summary>
    public static int ApplyBasicSettings(string label, ObjectRecord table, WriteContext context, FontFile font, ObjectType objectType)
    {
        var result = 0;
        var extraContext = new WriteContext();
        var baseContext = context;
        BlockEncoder.ProcessWithPreamble(context, extraContext, baseContext, table, label);
        BlockEncoder.ReportIfDiagnostic(context, extraContext, baseContext, table, font, result);
        return result = BlockEncoder.MergeCursorAndReturn(context, extraContext, baseContext, table, font, result);
    }

    /// <summary>
    /// Writes the ExtendedSettingsRecord reached through table.Entries.Value rather than the key's
    /// slots. Values go to the main context, while every link record is written to extraContext.
    /// Colour headers are written only when IsActive returns false, and the field order is fixed,
    /// with only Description and ExtraValue depending on version.
    /// </summary>
    public static int ApplyExtendedSettings(string label, ObjectRecord table, WriteContext context, FontFile font, ObjectType objectType)
    {
        var result = 0;
        var extraContext = new WriteContext();
        var baseContext = context;
        BlockEncoder.OpenSession(context, extraContext, baseContext, table, label);
        ExtendedSettingsRecord entry = table.Entries.Value.Entries.
            ExtendedSettings;
        BlockEncoder.WriteUInt16Alt(context, entry.Flags, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteStringTo(context, entry.Name, baseContext, 3);
        BlockEncoder.WriteCharAlt(context, entry.ActiveFlag, StringResources.GetString(923160805), 290);
        // Only Version2018 and later add Description and ExtraValue between ActiveFlag and Mode.
        if (CodeTables.IsAtOrAbove(FormatVersion.Version2018, context))
        {
            BlockEncoder.WriteStringTo(context, entry.Description, baseContext, 300);
            BlockEncoder.WriteUInt32Alt(context, entry.ExtraValue, StringResources.GetString(922894101), 90);
        }

        BlockEncoder.WriteUInt16Alt(context, entry.Mode, StringResources.GetString(922894110), 70);
        FeatureFlags.IsActive();
        BlockEncoder.WriteUInt32Alt(context, entry.Options, StringResources.GetString(922894101), 90);
        FeatureFlags.IsActive();
        // Links go into the side context, not the main one, each with codes 5 and 340, so their
        // order in extraContext is the order of these calls.
        BlockEncoder.WriteRecordForward(extraContext, entry.FirstLink, StringResources.GetString(922914631), 5, 340);
        if (!FeatureFlags.IsActive())
        {
            // Each colour header is written only when IsActive is false, so with it true the main
            // stream holds the weights and values without any colour entries.
            BlockEncoder.WriteHeader(context, baseContext, entry.FirstColor, 62);
        }

        BlockEncoder.WriteDoubleAlt(context, entry.FirstWeight, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteRecordForward(extraContext, entry.SecondLink, StringResources.GetString(922914561), 5, 340);
        BlockEncoder.WriteRecordForward(extraContext, entry.ThirdLink, StringResources.GetString(922914536), 5, 340);
        if (!FeatureFlags.IsActive())
        {
            BlockEncoder.WriteHeader(context, baseContext, entry.SecondColor, 62);
        }

        BlockEncoder.WriteDoubleAlt(context, entry.SecondWeight, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteStringTo(context, entry.FirstText, baseContext, 300);
        BlockEncoder.WriteDoubleAlt(context, entry.ThirdWeight, StringResources.GetString(922894092), 40);
        FeatureFlags.IsActive();
        BlockEncoder.WriteRecordForward(extraContext, entry.FourthLink, StringResources.GetString(922914392), 5, 340);
        BlockEncoder.WriteGenericValue(context, entry.FirstValue, StringResources.GetString(922894101), 90);
        if (!FeatureFlags.IsActive())
        {
            BlockEncoder.WriteHeader(context, baseContext, entry.ThirdColor, 62);
        }

        BlockEncoder.WriteRecordForward(extraContext, entry.FifthLink, StringResources.GetString(922914332), 5, 340);
        BlockEncoder.WriteGenericValue(context, entry.SecondValue, StringResources.GetString(922894101), 90);
        if (!FeatureFlags.IsActive())
        {
            BlockEncoder.WriteHeader(context, baseContext, entry.FourthColor, 62);
        }

        BlockEncoder.WriteDoubleAlt(context, entry.FourthWeight, StringResources.GetString(922894092), 40);
        FeatureFlags.IsActive();
        BlockEncoder.WriteDoubleAlt(context, entry.FifthWeight, StringResources.GetString(922894092), 40);
        FeatureFlags.IsActive();
        BlockEncoder.WriteRecordForward(extraContext, entry.SixthLink, StringResources.GetString(922914230), 5, 340);
        if (!FeatureFlags.IsActive())
        {
            BlockEncoder.WriteHeader(context, baseContext, entry.FifthColor, 62);
        }

        BlockEncoder.WriteDoubleAlt(context, entry.SixthWeight, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteUInt32Alt(context, entry.ThirdValue, StringResources.GetString(922894101), 90);
        BlockEncoder.WriteDoubleAlt(context, entry.SeventhWeight, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteUInt32Alt(context, entry.FourthValue, StringResources.GetString(922894101), 90);
        BlockEncoder.WriteStringTo(context, entry.SecondText, baseContext, 300);
        // The sixth and seventh colours share one check and are written together or not at all.
        if (!FeatureFlags.IsActive())
        {
            BlockEncoder.WriteHeader(context, baseContext, entry.SixthColor, 62);
            BlockEncoder.WriteHeader(context, baseContext, entry.SeventhColor, 62);
        }

        BlockEncoder.WriteStringTo(context, entry.ThirdText, baseContext, 300);
        BlockEncoder.WriteDoubleAlt(context, entry.EighthWeight, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteGenericValue(context, entry.FifthValue, StringResources.GetString(922894101), 90);
        BlockEncoder.WriteCharAlt(context, entry.FirstSwitch, StringResources.GetString(923160805), 290);
        BlockEncoder.WriteCharAlt(context, entry.SecondSwitch, StringResources.GetString(923160805), 290);
        // From here to the array, each field is written with code 0 instead of the codes used
        // above.
        BlockEncoder.WriteGenericValue(context, entry.SixthValue, StringResources.GetString(922894101), 0);
        BlockEncoder.WriteDoubleAlt(context, entry.NinthWeight, StringResources.GetString(922894092), 0);
        BlockEncoder.WriteGenericValue(context, entry.SeventhValue, StringResources.GetString(922894092), 0);
        BlockEncoder.WriteDoubleAlt(context, entry.TenthWeight, StringResources.GetString(922894092), 0);
        BlockEncoder.WriteUInt32Alt(context, entry.ValueCount, StringResources.GetString(922894101), 0);
        // The array writer takes object elements, so each value is boxed one by one; for example
        // three values become an object[3]. A null Values array stays null and is still passed on
        // with ValueCount as the count.
        object[] boxedValues = null;
        if (entry.Values != null)
        {
            boxedValues = Array.ConvertAll(entry.Values, item => (object)item);
        }

        // The element count comes from ValueCount, written just above, not from the array's own
        // length.
        BlockEncoder.WriteObjectArray(context, boxedValues, StringResources.GetString(922894092), (int)entry.ValueCount, 40);
        // This method closes with EnsureDiagnostics and FinishBlock, matching OpenSession, rather
        // than the report-and-merge pair the other methods use.
        BlockEncoder.EnsureDiagnostics(context, extraContext, baseContext, table, font);
        return result = BlockEncoder.FinishBlock(context, extraContext, baseContext, table, font, result);
    }
}
