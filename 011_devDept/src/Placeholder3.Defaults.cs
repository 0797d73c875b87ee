/*
 * Writes one RecordSet2 through the writer as a fixed sequence of BlockEncoder calls, and asks
 * CodeTables and FeatureFlags about the writer before each group to decide whether that group
 * appears at all. As a result the emitted layout differs between the Release13, Release2000,
 * Release2004, Release2007, Release2010 and Release2013 targets. Each kind of value has its own
 * encoder call: scalars, strings, triples, pairs, ranges, headers and nested records. Most of
 * these calls also take a StringResources lookup and a trailing number that are passed through
 * unchanged. Before several groups, a predicate may overwrite fields on the caller's record with
 * fixed defaults, and the UInt13 flag word is packed from and unpacked into separate fields around
 * its write. Writers that FeatureFlags.MatchesVersion accepts for Release2007 then get the text
 * fields once more through stringWriter at the end, so the order of calls itself defines the
 * layout.
 */
using System;

internal sealed partial class Placeholder3
{
    /// <summary>
    /// Almost every call uses writer. stringWriter reaches only WriteHeader, SwapWriter and
    /// WriteStringTo, and file is consulted only by the predicates that decide whether to seed
    /// defaults (UseInitialDefaults, ShouldWriteHandle, the two-argument UseLegacyDefaults and
    /// UseDimensionDefaults). record is read for every field and is also modified wherever a
    /// default is seeded or the flag word is packed or unpacked. Callers therefore see those
    /// changed values on their record after the method returns.
    /// </summary>
    public static void ApplyDefaults(WriteContext writer, WriteContext target, WriteContext stringWriter, RecordSet2 record, FontFile file)
    {
        new HeaderRecord();
        // ULong01 leads the output only when the Release2013 check passes. For other writers the
        // output begins with whichever later gated group applies first.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2013, writer))
        {
            BlockEncoder.WriteUInt64(writer, record.ULong01, StringResources.GetString(922928138), 160);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, writer))
        {
            // When UseInitialDefaults accepts this writer and file, the four reals are overwritten
            // on the caller's record before the writes, so the stream carries 412148564080.0, 1.0,
            // 1.0 and 1.0 whatever the record held before. Seeding sits inside the Release13 gate,
            // so it only happens when these values are actually about to be written.
            if (FeatureFlags.UseInitialDefaults(writer, file))
            {
                record.Real01 = 412148564080.0;
                record.Real02 = 1.0;
                record.Real03 = 1.0;
                record.Real04 = 1.0;
            }
            BlockEncoder.WriteDoubleAlt(writer, record.Real01, StringResources.GetString(922894092), 0);
            BlockEncoder.WriteDoubleAlt(writer, record.Real02, StringResources.GetString(922894092), 0);
            BlockEncoder.WriteDoubleAlt(writer, record.Real03, StringResources.GetString(922894092), 0);
            BlockEncoder.WriteDoubleAlt(writer, record.Real04, StringResources.GetString(922894092), 0);
        }
        // The four text fields are written inline only inside the Release13..Release2004 range;
        // the trailing stringWriter block writes the same fields again, so a change to one path
        // should be checked against the other. Seeding Text01 here also changes what the later
        // RepeatFirstText and WriteStringTo calls emit, because they read the same record field.
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release2004, writer))
        {
            if (FeatureFlags.UseInitialDefaults(writer, file))
            {
                record.Text01 = StringResources.GetString(922907891);
            }
            BlockEncoder.WriteStringValue(writer, record.Text01, 0);
            BlockEncoder.WriteStringValue(writer, record.Text02, 0);
            BlockEncoder.WriteStringValue(writer, record.Text03, 0);
            BlockEncoder.WriteStringValue(writer, record.Text04, 0);
        }
        // RepeatFirstText is called without the writer, so this extra copy of Text01 does not
        // depend on the format version. When it returns true and the range check above also
        // matched, Text01 is written twice in a row.
        if (FeatureFlags.RepeatFirstText())
        {
            BlockEncoder.WriteStringValue(writer, record.Text01, 0);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, writer))
        {
            // Here it is ShouldWriteHandle, not a FeatureFlags predicate, that decides whether
            // UInt04 is forced to 24 before the write. UInt05 is not seeded anywhere in this
            // method and goes out exactly as the record holds it.
            if (BlockEncoder.ShouldWriteHandle(writer, file))
            {
                record.UInt04 = 24u;
            }
            BlockEncoder.WriteUInt32Alt(writer, record.UInt04, StringResources.GetString(922894101), 0);
            BlockEncoder.WriteUInt32Alt(writer, record.UInt05, StringResources.GetString(922894101), 0);
        }
        // UShort02 appears only inside Release13..Release14, and FrameSlot01 only inside
        // Release13..Release2000. For writers outside those ranges, the next field is written
        // directly after the preceding one.
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, writer))
        {
            BlockEncoder.WriteUInt16Alt(writer, record.UShort02, StringResources.GetString(922894110), 0);
        }
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release2000, writer))
        {
            BlockEncoder.WriteRecordForward(writer, record.FrameSlot01, StringResources.GetString(922890633), 5, 0);
        }
        // For a writer that passes IsAtOrAbove(Release13) but fails IsWithinRange(Release13,
        // Release14), the character run through this stretch is Char03, Char04, then Char06 to
        // Char12, with Char05 and Char13 left out. Inside that range, every field from Char03 to
        // Char13 is written in order.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, writer))
        {
            BlockEncoder.WriteCharAlt(writer, record.Char03, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char04, StringResources.GetString(923160805), 70);
        }
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, writer))
        {
            BlockEncoder.WriteCharAlt(writer, record.Char05, StringResources.GetString(923160805), 70);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, writer))
        {
            BlockEncoder.WriteCharAlt(writer, record.Char06, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char07, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char08, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char09, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char10, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char11, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char12, StringResources.GetString(923160805), 70);
        }
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, writer))
        {
            BlockEncoder.WriteCharAlt(writer, record.Char13, StringResources.GetString(923160805), 70);
        }
        // Char14 appears only from Release2004 and is the one character in this run written with 0
        // rather than 70 as the last argument.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, writer))
        {
            BlockEncoder.WriteCharAlt(writer, record.Char14, StringResources.GetString(923160805), 0);
        }
        // Char15 to Char18 have no version gate, so every writer emits them.
        BlockEncoder.WriteCharAlt(writer, record.Char15, StringResources.GetString(923160805), 70);
        BlockEncoder.WriteCharAlt(writer, record.Char16, StringResources.GetString(923160805), 70);
        BlockEncoder.WriteCharAlt(writer, record.Char17, StringResources.GetString(923160805), 70);
        BlockEncoder.WriteCharAlt(writer, record.Char18, StringResources.GetString(923160805), 70);
        // The parameterless UseLegacyDefaults overload decides this seeding without looking at the
        // writer or the file. Because it is nested in the Release13..Release14 gate, Char19 and
        // Char20 (along with UShort36) are only forced to 1 when those two characters are about to
        // be written.
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, writer))
        {
            if (FeatureFlags.UseLegacyDefaults())
            {
                record.Char19 = '\u0001';
                record.Char20 = '\u0001';
                record.UShort36 = 1;
            }
            BlockEncoder.WriteCharAlt(writer, record.Char19, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char20, StringResources.GetString(923160805), 70);
        }
        BlockEncoder.WriteCharAlt(writer, record.Char21, StringResources.GetString(923160805), 70);
        BlockEncoder.WriteCharAlt(writer, record.Char22, StringResources.GetString(923160805), 70);
        // Char23, like Char14, passes 0 as its last argument instead of 70, and it only appears
        // inside the Release13..Release14 range.
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, writer))
        {
            BlockEncoder.WriteCharAlt(writer, record.Char23, StringResources.GetString(923160805), 0);
        }
        BlockEncoder.WriteCharAlt(writer, record.Char24, StringResources.GetString(923160805), 70);
        BlockEncoder.WriteCharAlt(writer, record.Char25, StringResources.GetString(923160805), 70);
        BlockEncoder.WriteCharAlt(writer, record.Char26, StringResources.GetString(923160805), 70);
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, writer))
        {
            BlockEncoder.WriteCharAlt(writer, record.Char27, StringResources.GetString(923160805), 70);
        }
        BlockEncoder.WriteCharAlt(writer, record.Char28, StringResources.GetString(923160805), 70);
        BlockEncoder.WriteCharAlt(writer, record.Char29, StringResources.GetString(923160805), 70);
        // Only UShort03 depends on IsEqualLimit with Release13; UShort04 right after it is written
        // for every writer.
        if (CodeTables.IsEqualLimit(FormatVersion.Release13, writer))
        {
            BlockEncoder.WriteUInt16Alt(writer, record.UShort03, StringResources.GetString(922894110), 70);
        }
        BlockEncoder.WriteUInt16Alt(writer, record.UShort04, StringResources.GetString(922894110), 70);
        // UShort05 is both seeded to 2 and written only inside the IsAtOrBelow(Release14) gate, so
        // newer writers neither change nor emit it.
        if (CodeTables.IsAtOrBelow(FormatVersion.Release14, writer))
        {
            if (FeatureFlags.UseLegacyDefaults())
            {
                record.UShort05 = 2;
            }
            BlockEncoder.WriteUInt16Alt(writer, record.UShort05, StringResources.GetString(922894110), 70);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, writer))
        {
            // This is the two-argument UseLegacyDefaults overload, so whether UShort07 is forced
            // to 3020 depends on the writer and the file. The parameterless form used just above
            // depends on neither.
            if (FeatureFlags.UseLegacyDefaults(writer, file))
            {
                record.UShort07 = 3020;
            }
            BlockEncoder.WriteUInt16Alt(writer, record.UShort07, StringResources.GetString(922894110), 70);
        }
        BlockEncoder.WriteUInt16Alt(writer, record.UShort08, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort09, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort10, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort11, StringResources.GetString(922894110), 70);
        // UShort12, UShort14 and UShort16 are interleaved with the unconditional UShort13 and
        // UShort15. For a writer that fails IsAtOrBelow(Release14), the run shrinks to UShort08 to
        // UShort11, then UShort13, then UShort15.
        if (CodeTables.IsAtOrBelow(FormatVersion.Release14, writer))
        {
            BlockEncoder.WriteUInt16Alt(writer, record.UShort12, StringResources.GetString(922894110), 70);
        }
        BlockEncoder.WriteUInt16Alt(writer, record.UShort13, StringResources.GetString(922894110), 70);
        if (CodeTables.IsAtOrBelow(FormatVersion.Release14, writer))
        {
            BlockEncoder.WriteUInt16Alt(writer, record.UShort14, StringResources.GetString(922894110), 70);
        }
        BlockEncoder.WriteUInt16Alt(writer, record.UShort15, StringResources.GetString(922894110), 70);
        if (CodeTables.IsAtOrBelow(FormatVersion.Release14, writer))
        {
            BlockEncoder.WriteUInt16Alt(writer, record.UShort16, StringResources.GetString(922894110), 70);
        }
        // These three UInt32 values are written with 0 as the last argument and appear only from
        // Release2004.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, writer))
        {
            BlockEncoder.WriteUInt32Alt(writer, record.UInt06, StringResources.GetString(922894101), 0);
            BlockEncoder.WriteUInt32Alt(writer, record.UInt07, StringResources.GetString(922894101), 0);
            BlockEncoder.WriteUInt32Alt(writer, record.UInt08, StringResources.GetString(922894101), 0);
        }
        // This seeding has to stay before the run that starts with UShort17. UShort29, UShort30
        // and UShort32 are the 13th, 14th and 16th writes of that run, so moving this block after
        // them would emit the record's old values. Unlike most other seed blocks, it is not nested
        // inside a version gate.
        if (FeatureFlags.UseDimensionDefaults(writer, file))
        {
            record.UShort29 = 3;
            record.UShort30 = 70;
            record.UShort32 = 64;
        }
        BlockEncoder.WriteUInt16Alt(writer, record.UShort17, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort18, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort19, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort20, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort21, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort22, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort23, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort24, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort25, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort26, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort27, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort28, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort29, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort30, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort31, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort32, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort33, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort34, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(writer, record.UShort35, StringResources.GetString(922894110), 70);
        // Real05 to Real25 form an unconditional run of 21 doubles. Real11 is the only one in it
        // passed 50 instead of 40.
        BlockEncoder.WriteDoubleAlt(writer, record.Real05, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real06, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real07, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real08, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real09, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real10, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real11, StringResources.GetString(922894092), 50);
        BlockEncoder.WriteDoubleAlt(writer, record.Real12, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real13, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real14, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real15, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real16, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real17, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real18, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real19, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real20, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real21, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real22, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real23, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real24, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real25, StringResources.GetString(922894092), 40);
        // Text05 is written inline only when IsBelowLimit(Release2007) holds. The trailing
        // stringWriter block also writes Text05, with the same last argument of 1.
        if (CodeTables.IsBelowLimit(FormatVersion.Release2007, writer))
        {
            BlockEncoder.WriteStringValue(writer, record.Text05, 1);
        }
        // Four ranges are written with no version gate: SegmentC and SegmentD first, then SegmentE
        // and SegmentF after the Release2004 UInt32 group.
        BlockEncoder.WriteRange(writer, record.SegmentC, 40);
        BlockEncoder.WriteRange(writer, record.SegmentD, 40);
        CodeTables.IsAtOrAbove(FormatVersion.Release13, writer);
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, writer))
        {
            BlockEncoder.WriteUInt32Alt(writer, record.UInt10, StringResources.GetString(922894101), 0);
            BlockEncoder.WriteUInt32Alt(writer, record.UInt11, StringResources.GetString(922894101), 0);
            BlockEncoder.WriteUInt32Alt(writer, record.UInt12, StringResources.GetString(922894101), 0);
        }
        BlockEncoder.WriteRange(writer, record.SegmentE, 40);
        BlockEncoder.WriteRange(writer, record.SegmentF, 40);
        // Table01 is the first of the WriteHeader calls. Each of these calls receives stringWriter
        // as well as writer, unlike the scalar writes around them.
        BlockEncoder.WriteHeader(writer, stringWriter, record.Table01, 62);
        // FrameA goes through WriteOptionalRecord and passes BlockEncoder.NoValueMarker where the
        // other record writes pass a resource string.
        BlockEncoder.WriteOptionalRecord(writer, record.FrameA, BlockEncoder.NoValueMarker, 0);
        // FrameB, FrameC and FrameD share the fourth argument 5 but pass 8, 7 and 6 as the last
        // argument. Each record's pair of numbers has to stay with that record.
        BlockEncoder.WriteRecordForward(writer, record.FrameB, StringResources.GetString(922961407), 5, 8);
        BlockEncoder.WriteRecordForward(writer, record.FrameC, StringResources.GetString(922975380), 5, 7);
        BlockEncoder.WriteRecordForward(writer, record.FrameD, StringResources.GetString(922961523), 5, 6);
        // MatchesVersion is a FeatureFlags check, separate from the CodeTables gates used
        // elsewhere. FrameE is the only field between FrameD and FrameF that depends on it.
        if (FeatureFlags.MatchesVersion(FormatVersion.Release2007, writer))
        {
            BlockEncoder.WriteRecordForward(writer, record.FrameE, StringResources.GetString(922961394), 5, 0);
        }
        BlockEncoder.WriteRecordForward(writer, record.FrameF, StringResources.GetString(922890665), 5, 2);
        BlockEncoder.WriteRecordForward(writer, record.FrameG, StringResources.GetString(922961349), 5, 2);
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, writer))
        {
            BlockEncoder.WriteDoubleAlt(writer, record.Real26, StringResources.GetString(922894092), 40);
        }
        // From Release13, this block writes three triples, two pairs, Real27, three more triples
        // and FrameH. The unconditional group after the next block repeats exactly this shape,
        // with the same encoder calls and trailing numbers, for HeaderM to HeaderT, BlockC,
        // BlockD, Real28 and FrameK.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, writer))
        {
            BlockEncoder.WriteTriple(writer, record.HeaderA, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderB, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderC, 10);
            BlockEncoder.WritePair(writer, record.BlockA, 10);
            BlockEncoder.WritePair(writer, record.BlockB, 10);
            BlockEncoder.WriteDoubleAlt(writer, record.Real27, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteTriple(writer, record.HeaderD, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderE, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderF, 10);
            BlockEncoder.WriteRecordForward(writer, record.FrameH, StringResources.GetString(922976089), 5, 2);
        }
        // FrameJ is written before FrameI, the reverse of their letter order, with UShort37
        // between them and six triples after. The second MatchesVersion(Release2000) block below
        // repeats this pattern with FrameM, UShort42, FrameL and HeaderU to HeaderZ.
        if (FeatureFlags.MatchesVersion(FormatVersion.Release2000, writer))
        {
            BlockEncoder.WriteRecordForward(writer, record.FrameJ, StringResources.GetString(922975949), 5, 2);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort37, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteRecordForward(writer, record.FrameI, StringResources.GetString(922976104), 5, 2);
            BlockEncoder.WriteTriple(writer, record.HeaderG, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderH, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderI, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderJ, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderK, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderL, 10);
        }
        BlockEncoder.WriteTriple(writer, record.HeaderM, 10);
        BlockEncoder.WriteTriple(writer, record.HeaderN, 10);
        BlockEncoder.WriteTriple(writer, record.HeaderO, 10);
        BlockEncoder.WritePair(writer, record.BlockC, 10);
        BlockEncoder.WritePair(writer, record.BlockD, 10);
        BlockEncoder.WriteDoubleAlt(writer, record.Real28, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteTriple(writer, record.HeaderR, 10);
        BlockEncoder.WriteTriple(writer, record.HeaderS, 10);
        BlockEncoder.WriteTriple(writer, record.HeaderT, 10);
        BlockEncoder.WriteRecordForward(writer, record.FrameK, StringResources.GetString(922975213), 5, 2);
        if (FeatureFlags.MatchesVersion(FormatVersion.Release2000, writer))
        {
            BlockEncoder.WriteRecordForward(writer, record.FrameM, StringResources.GetString(922975094), 5, 2);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort42, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteRecordForward(writer, record.FrameL, StringResources.GetString(922975227), 5, 2);
            BlockEncoder.WriteTriple(writer, record.HeaderU, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderV, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderW, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderX, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderY, 10);
            BlockEncoder.WriteTriple(writer, record.HeaderZ, 10);
            // Text06 and Text07 are written here only when both the outer
            // MatchesVersion(Release2000) check and IsBelowLimit(Release2007) pass. The
            // MatchesVersionRange block and the trailing stringWriter block also write these two
            // fields.
            if (CodeTables.IsBelowLimit(FormatVersion.Release2007, writer))
            {
                BlockEncoder.WriteStringValue(writer, record.Text06, 1);
                BlockEncoder.WriteStringValue(writer, record.Text07, 1);
            }
        }
        // Inside Release13..Release14, Char30 to Char43, UShort43 to UShort57 and FrameN are
        // written in one run. The Release2000 blocks further on write most of the same fields,
        // spread over several groups and in a different order. UShort47, UShort49, UShort50 and
        // UShort52 appear only in this run.
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, writer))
        {
            BlockEncoder.WriteCharAlt(writer, record.Char30, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char31, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char32, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char33, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char34, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char35, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char36, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char37, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char38, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char39, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char40, StringResources.GetString(923160805), 70);
            // In this older layout, UShort43 to UShort51 go through WriteObjectCore with a
            // different resource string. The Release2000 blocks write the same fields with
            // WriteUInt16Alt.
            BlockEncoder.WriteObjectCore(writer, record.UShort43, StringResources.GetString(922894083), 70);
            BlockEncoder.WriteObjectCore(writer, record.UShort44, StringResources.GetString(922894083), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char41, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char42, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteObjectCore(writer, record.UShort45, StringResources.GetString(922894083), 70);
            BlockEncoder.WriteObjectCore(writer, record.UShort46, StringResources.GetString(922894083), 70);
            BlockEncoder.WriteObjectCore(writer, record.UShort47, StringResources.GetString(922894083), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char43, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteObjectCore(writer, record.UShort48, StringResources.GetString(922894083), 70);
            BlockEncoder.WriteObjectCore(writer, record.UShort49, StringResources.GetString(922894083), 70);
            BlockEncoder.WriteObjectCore(writer, record.UShort50, StringResources.GetString(922894083), 70);
            BlockEncoder.WriteObjectCore(writer, record.UShort51, StringResources.GetString(922894083), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort52, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort53, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort54, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort55, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort56, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort57, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteRecordForward(writer, record.FrameN, StringResources.GetString(922911354), 5, 7);
        }
        // Real31 to Real39 are nine unconditional doubles, all passed 40.
        BlockEncoder.WriteDoubleAlt(writer, record.Real31, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real32, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real33, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real34, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real35, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real36, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real37, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real38, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real39, StringResources.GetString(922894092), 40);
        // From Release2007, Real40, Real41 and UShort58 are added, followed by Table02, which like
        // every header write also receives stringWriter.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, writer))
        {
            BlockEncoder.WriteDoubleAlt(writer, record.Real40, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real41, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort58, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteHeader(writer, stringWriter, record.Table02, 70);
        }
        // This block starts the Release2000 layout of fields that the Release13..Release14 run
        // wrote together. Here UShort51 comes before UShort44 and is followed by UShort59, which
        // does not appear in the older run.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, writer))
        {
            BlockEncoder.WriteCharAlt(writer, record.Char30, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char31, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char32, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char33, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char34, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char35, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort51, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort44, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort59, StringResources.GetString(922894110), 70);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, writer))
        {
            BlockEncoder.WriteUInt16Alt(writer, record.UShort60, StringResources.GetString(922894110), 70);
        }
        BlockEncoder.WriteDoubleAlt(writer, record.Real42, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real43, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real44, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real45, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real46, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real47, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real48, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(writer, record.Real49, StringResources.GetString(922894092), 40);
        // MatchesVersionRange is the FeatureFlags check used for this text group. Text10, Text11
        // and Text12 are written only here, all with 1 as the last argument.
        if (FeatureFlags.MatchesVersionRange(FormatVersion.Release13, FormatVersion.Release14, writer))
        {
            BlockEncoder.WriteStringValue(writer, record.Text06, 1);
            BlockEncoder.WriteStringValue(writer, record.Text07, 1);
            BlockEncoder.WriteStringValue(writer, record.Text10, 1);
            BlockEncoder.WriteStringValue(writer, record.Text11, 1);
            BlockEncoder.WriteStringValue(writer, record.Text12, 1);
        }
        // Real50 opens this group, and Char36 to Char40 follow with UShort43 written between
        // Char36 and Char37.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, writer))
        {
            BlockEncoder.WriteDoubleAlt(writer, record.Real50, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteCharAlt(writer, record.Char36, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort43, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char37, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char38, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char39, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char40, StringResources.GetString(923160805), 70);
        }
        // Table03, Table04 and Table05 are written for every writer, each with stringWriter and
        // 70.
        BlockEncoder.WriteHeader(writer, stringWriter, record.Table03, 70);
        BlockEncoder.WriteHeader(writer, stringWriter, record.Table04, 70);
        BlockEncoder.WriteHeader(writer, stringWriter, record.Table05, 70);
        // UShort53 comes after UShort57 here, although the Release13..Release14 run wrote it
        // before UShort54. Because fields are not emitted in numeric order, a change should be
        // matched against these calls rather than against the field names.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, writer))
        {
            BlockEncoder.WriteUInt16Alt(writer, record.UShort64, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort54, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort55, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort56, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort57, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort53, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort65, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort66, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort67, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort68, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort46, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char41, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char42, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort45, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort48, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort69, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort70, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteCharAlt(writer, record.Char43, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort71, StringResources.GetString(922894110), 70);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, writer))
        {
            BlockEncoder.WriteCharAlt(writer, record.Char44, StringResources.GetString(923160805), 70);
        }
        // Release2010 adds Char45, Real51 and Real52 after the Release2007 character Char44. Each
        // newer version extends this stretch at its end.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, writer))
        {
            BlockEncoder.WriteCharAlt(writer, record.Char45, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteDoubleAlt(writer, record.Real51, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real52, StringResources.GetString(922894092), 40);
        }
        // From Release2000, FrameN is written again here with the same arguments as in the
        // Release13..Release14 run. FrameO to FrameR follow, each with 1 as the last argument.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, writer))
        {
            BlockEncoder.WriteRecordForward(writer, record.FrameN, StringResources.GetString(922911354), 5, 7);
            BlockEncoder.WriteRecordForward(writer, record.FrameO, StringResources.GetString(922911218), 5, 1);
            BlockEncoder.WriteRecordForward(writer, record.FrameP, StringResources.GetString(922911202), 5, 1);
            BlockEncoder.WriteRecordForward(writer, record.FrameQ, StringResources.GetString(922911189), 5, 1);
            BlockEncoder.WriteRecordForward(writer, record.FrameR, StringResources.GetString(922911175), 5, 1);
        }
        // FrameS, FrameT and FrameU appear only from Release2007 and share 6 as their last
        // argument.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, writer))
        {
            BlockEncoder.WriteRecordForward(writer, record.FrameS, StringResources.GetString(922911161), 5, 6);
            BlockEncoder.WriteRecordForward(writer, record.FrameT, StringResources.GetString(922911146), 5, 6);
            BlockEncoder.WriteRecordForward(writer, record.FrameU, StringResources.GetString(922911131), 5, 6);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, writer))
        {
            // Short01 and Short02 are the only fields passed to WriteBoxed, though they use the
            // same resource string as the WriteUInt16Alt calls.
            BlockEncoder.WriteBoxed(writer, record.Short01, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteBoxed(writer, record.Short02, StringResources.GetString(922894110), 70);
        }
        // FrameV to FrameAD are nine unconditional records written with 3 rather than 5 as the
        // fourth argument. FrameAE adds a tenth, but only inside Release13..Release2000.
        BlockEncoder.WriteRecordForward(writer, record.FrameV, StringResources.GetString(922942075), 3, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameW, StringResources.GetString(922942048), 3, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameX, StringResources.GetString(922942021), 3, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameY, StringResources.GetString(922941994), 3, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameZ, StringResources.GetString(922941967), 3, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameAA, StringResources.GetString(922941941), 3, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameAB, StringResources.GetString(922941916), 3, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameAC, StringResources.GetString(922941889), 3, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameAD, StringResources.GetString(922941862), 3, 0);
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release2000, writer))
        {
            BlockEncoder.WriteRecordForward(writer, record.FrameAE, StringResources.GetString(922941832), 3, 0);
        }
        // FrameAF, FrameAG and FrameAH go back to 5 as the fourth argument and have no version
        // gate.
        BlockEncoder.WriteRecordForward(writer, record.FrameAF, StringResources.GetString(922941745), 5, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameAG, StringResources.GetString(922941778), 5, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameAH, StringResources.GetString(922941808), 5, 0);
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, writer))
        {
            // UShort72 and UShort73 are seeded to 1 and 70 only when UseInitialDefaults accepts
            // this writer and file. Both are written right after, inside the same Release2000
            // gate.
            if (FeatureFlags.UseInitialDefaults(writer, file))
            {
                record.UShort72 = 1;
                record.UShort73 = 70;
            }
            BlockEncoder.WriteUInt16Alt(writer, record.UShort72, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort73, StringResources.GetString(922894110), 70);
            // Text15 and Text16 are written inline only below Release2007; the trailing
            // stringWriter block also writes both with 1.
            if (CodeTables.IsBelowLimit(FormatVersion.Release2007, writer))
            {
                BlockEncoder.WriteStringValue(writer, record.Text15, 1);
                BlockEncoder.WriteStringValue(writer, record.Text16, 1);
            }
            BlockEncoder.WriteRecordForward(writer, record.FrameAI, StringResources.GetString(922961243), 5, 0);
            BlockEncoder.WriteRecordForward(writer, record.FrameAJ, StringResources.GetString(922961166), 5, 0);
            BlockEncoder.WriteRecordForward(writer, record.FrameAK, StringResources.GetString(922961136), 5, 0);
        }
        // FrameAL and FrameAM (from Release2004), FrameAN (from Release2007) and FrameAP (from
        // Release2013) come in that order, so each newer version adds its record after the older
        // ones in this stretch.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, writer))
        {
            BlockEncoder.WriteRecordForward(writer, record.FrameAL, StringResources.GetString(922961192), 5, 0);
            BlockEncoder.WriteRecordForward(writer, record.FrameAM, StringResources.GetString(922961266), 5, 0);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, writer))
        {
            BlockEncoder.WriteRecordForward(writer, record.FrameAN, StringResources.GetString(922961105), 5, 0);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2013, writer))
        {
            BlockEncoder.WriteRecordForward(writer, record.FrameAP, StringResources.GetString(922974531), 5, 0);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, writer))
        {
            // With PackFlags on, the separate fields are folded into UInt13 before it is written.
            // The value of ToFlagBits(Short03) is OR-ed in, and a nonzero Char46 sets 96 (0x60).
            // OR only adds bits, so any bit already set stays set. For example, UInt13 = 0x200
            // with Char46 = 1 and ToFlagBits returning 5 becomes 0x265.
            if (FeatureFlags.PackFlags)
            {
                record.UInt13 |= (uint)ObjectFactory.ToFlagBits(record.Short03);
                if (record.Char46 != 0)
                {
                    record.UInt13 |= 96u;
                }
            }
            // The word goes out through WriteAnyValue. UInt13 is passed by value, so the unpacking
            // below reads the same number that was handed to the encoder.
            BlockEncoder.WriteAnyValue(writer, record.UInt13, StringResources.GetString(922894101), 70);
            // With UnpackFlags on, the word is split back into record fields. Tracing 0x265: the
            // low five bits give Short03 = 5; 0x60 is set, so Char46 = 1; 0x180 is clear, so
            // Char47 = 0; 0x200 is set, so Char48 = 1; 0x400, 0x800, 0x2000 and 0x4000 are clear,
            // so Char49 to Char52 are 0. Each mask that covers two bits gives 1 if either bit is
            // set. Bit 0x1000 and the bits above 0x4000 are not read.
            if (FeatureFlags.UnpackFlags)
            {
                record.Short03 = System.Convert.ToInt16(record.UInt13 & 0x1Fu);
                record.Char46 = System.Convert.ToChar(((record.UInt13 & 0x60u) != 0) ? 1 : 0);
                record.Char47 = System.Convert.ToChar(((record.UInt13 & 0x180u) != 0) ? 1 : 0);
                record.Char48 = System.Convert.ToChar(((record.UInt13 & 0x200u) != 0) ? 1 : 0);
                record.Char49 = System.Convert.ToChar(((record.UInt13 & 0x400u) != 0) ? 1 : 0);
                record.Char50 = System.Convert.ToChar(((record.UInt13 & 0x800u) != 0) ? 1 : 0);
                record.Char51 = System.Convert.ToChar(((record.UInt13 & 0x2000u) != 0) ? 1 : 0);
                record.Char52 = System.Convert.ToChar(((record.UInt13 & 0x4000u) != 0) ? 1 : 0);
            }
            BlockEncoder.WriteUInt16Alt(writer, record.UShort74, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort75, StringResources.GetString(922894110), 70);
            // FrameAQ is present only when the UShort75 value just written equals 3. Here a
            // field's presence depends on a record value rather than on the version or a feature
            // flag.
            if (record.UShort75 == 3)
            {
                BlockEncoder.WriteRecordForward(writer, record.FrameAQ, StringResources.GetString(922961321), 5, 0);
            }
            if (CodeTables.IsBelowLimit(FormatVersion.Release2007, writer))
            {
                // Inline, Text17 and Text18 are written with 2 as the last argument, while the
                // trailing stringWriter block writes both with 1.
                BlockEncoder.WriteStringValue(writer, record.Text17, 2);
                BlockEncoder.WriteStringValue(writer, record.Text18, 2);
            }
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, writer))
        {
            // From Release2004, these character fields use WriteChar with 280 as the last
            // argument. Char60 is the one exception, passed 290.
            BlockEncoder.WriteChar(writer, record.Char53, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteChar(writer, record.Char54, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteChar(writer, record.Char55, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteChar(writer, record.Char56, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteChar(writer, record.Char57, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteChar(writer, record.Char58, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort76, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort77, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteChar(writer, record.Char59, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteChar(writer, record.Char60, StringResources.GetString(922894083), 290);
            if (CodeTables.IsBelowLimit(FormatVersion.Release2007, writer))
            {
                BlockEncoder.WriteStringValue(writer, record.Text19, 1);
            }
        }
        // FrameAR to FrameAV are five unconditional records, all with 5 and 0 as their trailing
        // arguments.
        BlockEncoder.WriteRecordForward(writer, record.FrameAR, StringResources.GetString(922927926), 5, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameAS, StringResources.GetString(922927900), 5, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameAT, StringResources.GetString(922960272), 5, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameAU, StringResources.GetString(922960292), 5, 0);
        BlockEncoder.WriteRecordForward(writer, record.FrameAV, StringResources.GetString(922960252), 5, 0);
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, writer))
        {
            // When the two-argument UseLegacyDefaults accepts this writer and file, most fields of
            // this Release2007 block are overwritten before they are written. Real53, Real58,
            // Real63, Real64, Real67, Real68, UInt14, UInt15, Char61, Char68 and Char70 are not
            // seeded and always go out as the record holds them.
            if (FeatureFlags.UseLegacyDefaults(writer, file))
            {
                record.Real54 = 2.0;
                record.Real55 = 50.0;
                record.Real57 = 50.0;
                record.Real56 = 2.0;
                record.Real59 = 5.0;
                record.Real60 = 80.0;
                // Real61 and Real62 take the CodeTables.HalfPi constant rather than a literal.
                record.Real61 = CodeTables.HalfPi;
                record.Real62 = CodeTables.HalfPi;
                record.UShort78 = 7;
                record.Char64 = '\u0001';
                record.Real65 = 1.0;
                record.Real66 = 1.0;
                // The unchecked cast reinterprets -8000 as a uint, so UInt16 becomes 4294959296
                // (2^32 − 8000). This field is written with WriteGenericValue.
                record.UInt16 = unchecked((uint)-8000);
                record.Char65 = '\u0001';
                record.Char66 = '\u0001';
                record.Char62 = '\u0001';
                record.Char63 = '\u0001';
                record.Char67 = '\u0002';
                record.Char69 = '\u0001';
            }
            BlockEncoder.WriteCharAlt(writer, record.Char61, StringResources.GetString(923160805), 70);
            BlockEncoder.WriteUInt32Alt(writer, record.UInt14, StringResources.GetString(922894101), 0);
            BlockEncoder.WriteUInt32Alt(writer, record.UInt15, StringResources.GetString(922894101), 0);
            BlockEncoder.WriteDoubleAlt(writer, record.Real53, StringResources.GetString(922894092), 0);
            BlockEncoder.WriteDoubleAlt(writer, record.Real54, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real55, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real56, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real57, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real58, StringResources.GetString(922894092), 40);
            // Char62 and Char63 go through WriteChar but reuse the resource string and the 40 of
            // the doubles around them, not the 280 that the other WriteChar calls pass.
            BlockEncoder.WriteChar(writer, record.Char62, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteChar(writer, record.Char63, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real59, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real60, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real61, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real62, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real63, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real64, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort78, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteChar(writer, record.Char64, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteDoubleAlt(writer, record.Real65, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real66, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(writer, record.Real67, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteGenericValue(writer, record.UInt16, StringResources.GetString(922894101), 70);
            BlockEncoder.WriteChar(writer, record.Char65, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteChar(writer, record.Char66, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteChar(writer, record.Char67, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteChar(writer, record.Char68, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteCharAlt(writer, record.Char69, StringResources.GetString(923160805), 290);
            // Table06 is written with stringWriter and 62. FrameAW, FrameAX and FrameAY follow
            // with 345, 346 and 349 as their last arguments.
            BlockEncoder.WriteHeader(writer, stringWriter, record.Table06, 62);
            BlockEncoder.WriteRecordForward(writer, record.FrameAW, StringResources.GetString(922960609), 5, 345);
            BlockEncoder.WriteRecordForward(writer, record.FrameAX, StringResources.GetString(922960588), 5, 346);
            BlockEncoder.WriteRecordForward(writer, record.FrameAY, StringResources.GetString(922960895), 5, 349);
            BlockEncoder.WriteChar(writer, record.Char70, StringResources.GetString(922894083), 280);
            BlockEncoder.WriteDoubleAlt(writer, record.Real68, StringResources.GetString(922894092), 40);
        }
        // UShort79 to UShort82 only need Release13 but come after the Release2007 block. For
        // writers that fail the Release2007 check, they come directly after FrameAV.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, writer))
        {
            BlockEncoder.WriteUInt16Alt(writer, record.UShort79, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort80, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort81, StringResources.GetString(922894110), 70);
            BlockEncoder.WriteUInt16Alt(writer, record.UShort82, StringResources.GetString(922894110), 70);
        }
        // When MatchesVersion accepts Release2007, SwapWriter is called with writer and
        // stringWriter, and its return value is kept as previous. Each text field is then passed
        // to WriteStringTo together with stringWriter, and previous is handed to Noop after the
        // last one. Text01 to Text07 and Text13 to Text19 are written for these writers here, not
        // by the inline WriteStringValue calls.
        if (FeatureFlags.MatchesVersion(FormatVersion.Release2007, writer))
        {
            WriteContext previous = BlockEncoder.SwapWriter(writer, stringWriter);
            // Text01 to Text04 use 0 as the last argument and every later text here uses 1. That
            // includes Text17 and Text18, which the inline path writes with 2.
            BlockEncoder.WriteStringTo(writer, record.Text01, stringWriter, 0);
            BlockEncoder.WriteStringTo(writer, record.Text02, stringWriter, 0);
            BlockEncoder.WriteStringTo(writer, record.Text03, stringWriter, 0);
            BlockEncoder.WriteStringTo(writer, record.Text04, stringWriter, 0);
            BlockEncoder.WriteStringTo(writer, record.Text05, stringWriter, 1);
            BlockEncoder.WriteStringTo(writer, record.Text06, stringWriter, 1);
            BlockEncoder.WriteStringTo(writer, record.Text07, stringWriter, 1);
            // Text13 and Text14 are written nowhere else in this method, and only from
            // Release2010.
            if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, writer))
            {
                BlockEncoder.WriteStringTo(writer, record.Text13, stringWriter, 1);
                BlockEncoder.WriteStringTo(writer, record.Text14, stringWriter, 1);
            }
            BlockEncoder.WriteStringTo(writer, record.Text15, stringWriter, 1);
            BlockEncoder.WriteStringTo(writer, record.Text16, stringWriter, 1);
            BlockEncoder.WriteStringTo(writer, record.Text17, stringWriter, 1);
            BlockEncoder.WriteStringTo(writer, record.Text18, stringWriter, 1);
            BlockEncoder.WriteStringTo(writer, record.Text19, stringWriter, 1);
            // previous, the value SwapWriter returned, is passed on as the final step. Any new
            // text write in this block belongs before this call, between the SwapWriter and Noop
            // pair.
            BlockEncoder.Noop(writer, previous);
        }
    }
}
