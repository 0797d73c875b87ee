/*
 * Each public method here handles the body of one kind of record held in an ObjectRecord, and all
 * of them use the same frame. The method copies the incoming WriteContext c into a second context
 * f and keeps g as c. It then opens the record with BeginObject or BeginEntity, which may replace
 * g through its ref parameter. Next it steps through one sub-structure taken from b.Entries with
 * ServiceResolver and FeatureFlags helpers. Finally it closes with EndObject or EndEntity, whose
 * int is the method's result. The order of the calls is the record's field order, and some steps
 * depend on the format version carried by c.
 */
using System;

internal sealed partial class RecordEncoder {
    /// <summary>
    /// Handles the PrimaryRecord at Table.PrimaryEntry. The trailing integer on each helper call is
    /// passed on unchanged, and fields that use the same helper mostly share one value: for
    /// example, 340 for every handle and 62 for every colour.
    /// </summary>
    public static int WritePrimaryBody(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e) {
        // f is a separate context built from c. Every handle field in this method goes through f
        // rather than c, and f is passed to EndObject.
        WriteContext f = new WriteContext(c);
        WriteContext g = c;
        // BeginObject receives g by ref, so g may no longer be c afterwards. The text and colour
        // calls below use that possibly replaced g.
        ServiceResolver.BeginObject(c, b, a, e, f, ref g);
        PrimaryRecord h = b.Entries.Value.Table.PrimaryEntry;
        ServiceResolver.ReadUShortField(c, ref h.Code, 70);
        ServiceResolver.ReadText(c, ref h.Name, b, g, 3);
        ServiceResolver.ReadCharCode(c, ref h.Kind, 290);
        // Summary and Size are handled only when c's version is at least Version2018. For older
        // versions both are skipped, and Level follows straight after Kind.
        if (ServiceResolver.IsAtLeast(FormatVersion.Version2018, c)) {
            ServiceResolver.ReadText(c, ref h.Summary, b, g, 300);
            ServiceResolver.ReadUIntValue(c, ref h.Size, 90);
        }
        ServiceResolver.ReadUShortField(c, ref h.Level, 70);
        ServiceResolver.ReadUIntValue(c, ref h.Weight, 90);
        ServiceResolver.ReadHandle(f, 5, d, b, ref h.Origin, 340);
        // Each colour field is guarded by CheckFlag: when it returns true the colour is skipped,
        // but the neighbouring handle, weight and double steps still run.
        if(!FeatureFlags.CheckFlag()) {
            ServiceResolver.ReadColor(c, g, h.Bounds, 62);
        }
        ServiceResolver.ReadRangedDouble(ref h.Scale, 40, c);
        ServiceResolver.ReadHandle(f, 5, d, b, ref h.Anchor, 340);
        ServiceResolver.ReadHandle(f, 5, d, b, ref h.Pivot, 340);
        if(!FeatureFlags.CheckFlag()) {
            ServiceResolver.ReadColor(c, g, h.Margins, 62);
        }
        ServiceResolver.ReadRangedDouble(ref h.Shift, 40, c);
        ServiceResolver.ReadText(c, ref h.Caption, b, g, 300);
        ServiceResolver.ReadRangedDouble(ref h.Angle, 40, c);
        FeatureFlags.CheckFlag();
        ServiceResolver.ReadHandle(f, 5, d, b, ref h.Leader, 340);
        ServiceResolver.ReadUIntValue(c, ref h.LeaderWeight, 90);
        if(!FeatureFlags.CheckFlag()) {
            ServiceResolver.ReadColor(c, g, h.LeaderBounds, 62);
        }
        ServiceResolver.ReadHandle(f, 5, d, b, ref h.Arrow, 340);
        ServiceResolver.ReadUIntValue(c, ref h.ArrowWeight, 90);
        if(!FeatureFlags.CheckFlag()) {
            ServiceResolver.ReadColor(c, g, h.ArrowBounds, 62);
        }
        ServiceResolver.ReadRangedDouble(ref h.ArrowSize, 40, c);
        FeatureFlags.CheckFlag();
        ServiceResolver.ReadRangedDouble(ref h.Gap, 40, c);
        FeatureFlags.CheckFlag();
        ServiceResolver.ReadHandle(f, 5, d, b, ref h.Tertiary, 340);
        if(!FeatureFlags.CheckFlag()) {
            ServiceResolver.ReadColor(c, g, h.Border, 62);
        }
        ServiceResolver.ReadRangedDouble(ref h.Bias, 40, c);
        ServiceResolver.ReadUIntValue(c, ref h.Extent, 90);
        ServiceResolver.ReadRangedDouble(ref h.Gain, 40, c);
        ServiceResolver.ReadUIntValue(c, ref h.Capacity, 90);
        ServiceResolver.ReadText(c, ref h.Note, b, g, 300);
        if(!FeatureFlags.CheckFlag()) {
            ServiceResolver.ReadColor(c, g, h.FirstExtension, 62);
            ServiceResolver.ReadColor(c, g, h.SecondExtension, 62);
        }
        ServiceResolver.ReadText(c, ref h.Label, b, g, 300);
        ServiceResolver.ReadRangedDouble(ref h.LabelHeight, 40, c);
        ServiceResolver.ReadUIntValue(c, ref h.Alignment, 90);
        ServiceResolver.ReadCharCode(c, ref h.FirstFlag, 290);
        ServiceResolver.ReadCharCode(c, ref h.SecondFlag, 290);
        ServiceResolver.ReadUIntValue(c, ref h.Mode, 0);
        ServiceResolver.ReadRangedDouble(ref h.Ratio, 0, c);
        ServiceResolver.ReadUIntValue(c, ref h.Direction, 0);
        ServiceResolver.ReadRangedDouble(ref h.Tolerance, 0, c);
        ServiceResolver.ReadUIntValue(c, ref h.ValueCount, 0);
        // ValueCount, set by the previous step, is cast to int and gives how many values this step
        // handles, so the two steps must stay adjacent and in this order.
        ServiceResolver.ReadUIntArray(c, ref h.Values, StringResources.GetString(922894092), (int)h.ValueCount, b, 40);
        // FinishObject runs before EndObject, and EndObject's result becomes the method's return
        // value.
        ServiceResolver.FinishObject(c, b);
        return ServiceResolver.EndObject(c, f, c, b, 0);
    }
    /// <summary>
    /// Uses the same frame and the same opening fields as WritePrimaryBody (Code through Scale,
    /// including the Version2018 gate), applied to the ProfileBlock at Section53. After Scale the
    /// layout differs: Caption, Ratio, a Symbol char value and the Primary handle follow, and the
    /// block ends with Mark.
    /// </summary>
    public static int WriteSecondaryBody(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e) {
        WriteContext f = new WriteContext(c);
        WriteContext g = c;
        ServiceResolver.BeginObject(c, b, a, e, f, ref g);
        ProfileBlock h = b.Entries.Value.Table.Section53;
        ServiceResolver.ReadUShortField(c, ref h.Code, 70);
        ServiceResolver.ReadText(c, ref h.Title, b, g, 3);
        ServiceResolver.ReadCharCode(c, ref h.Kind, 290);
        if (ServiceResolver.IsAtLeast(FormatVersion.Version2018, c)) {
            ServiceResolver.ReadText(c, ref h.Summary, b, g, 300);
            ServiceResolver.ReadUIntValue(c, ref h.Size, 90);
        }
        ServiceResolver.ReadUShortField(c, ref h.Level, 70);
        ServiceResolver.ReadUIntValue(c, ref h.Weight, 90);
        ServiceResolver.ReadHandle(f, 5, d, b, ref h.Origin, 340);
        if(!FeatureFlags.CheckFlag()) {
            ServiceResolver.ReadColor(c, g, h.Bounds, 62);
        }
        ServiceResolver.ReadRangedDouble(ref h.Scale, 40, c);
        FeatureFlags.CheckFlag();
        ServiceResolver.ReadText(c, ref h.Caption, b, g, 300);
        ServiceResolver.ReadRangedDouble(ref h.Ratio, 40, c);
        ServiceResolver.ReadCharValue(c, ref h.Symbol, 280);
        // Primary is the only handle here whose trailing value is 0 instead of 340. Shift, right
        // after it, also passes 0.
        ServiceResolver.ReadHandle(f, 5, d, b, ref h.Primary, 0);
        if(!FeatureFlags.CheckFlag()) {
            ServiceResolver.ReadColor(c, g, h.Margins, 62);
        }
        ServiceResolver.ReadRangedDouble(ref h.Shift, 0, c);
        ServiceResolver.ReadHandle(f, 5, d, b, ref h.Secondary, 340);
        ServiceResolver.ReadUIntValue(c, ref h.SecondaryWeight, 90);
        if(!FeatureFlags.CheckFlag()) {
            ServiceResolver.ReadColor(c, g, h.Padding, 62);
        }
        ServiceResolver.ReadHandle(f, 5, d, b, ref h.Tertiary, 340);
        if(!FeatureFlags.CheckFlag()) {
            ServiceResolver.ReadColor(c, g, h.Border, 62);
        }
        ServiceResolver.ReadRangedDouble(ref h.Bias, 40, c);
        ServiceResolver.ReadUIntValue(c, ref h.Extent, 90);
        ServiceResolver.ReadRangedDouble(ref h.Gain, 40, c);
        ServiceResolver.ReadUIntValue(c, ref h.Capacity, 90);
        ServiceResolver.ReadText(c, ref h.Note, b, g, 300);
        ServiceResolver.ReadHandle(f, 5, d, b, ref h.Source, 340);
        ServiceResolver.ReadUIntValue(c, ref h.SourceWeight, 90);
        if(!FeatureFlags.CheckFlag()) {
            ServiceResolver.ReadColor(c, g, h.Spacing, 62);
        }
        ServiceResolver.ReadHandle(f, 5, d, b, ref h.Boundary, 340);
        ServiceResolver.ReadUIntValue(c, ref h.Limit, 90);
        if(!FeatureFlags.CheckFlag()) {
            ServiceResolver.ReadColor(c, g, h.Inset, 62);
        }
        ServiceResolver.ReadCharValue(c, ref h.Mark, 280);
        ServiceResolver.FinishObject(c, b);
        return ServiceResolver.EndObject(c, f, c, b, 0);
    }
    /// <summary>
    /// Handles the SceneNode2 at Section49 as a counted list: ChildCount first, then for each child
    /// a handle followed by Size, Offset and Text.
    /// </summary>
    public static int WriteEntryTable(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e) {
        WriteContext f = new WriteContext(c);
        WriteContext g = c;
        ServiceResolver.BeginObject(c, b, a, e, f, ref g);
        SceneNode2 h = b.Entries.Value.Table.Section49;
        ServiceResolver.ReadUIntValue(c, ref h.ChildCount, 90);
        // If ExceedsLimit flags ChildCount against 20000, the count is zeroed and 64 is returned
        // at once, so no child is touched and EndObject is never reached for this record.
        if(FeatureFlags.ExceedsLimit(h.ChildCount, 20000) != 0) {
            h.ChildCount = 0;
            return 64;
        }
        // The bound casts ChildCount through ulong to long, so the comparison with i is done in 64
        // bits.
        for(int i=0;i<(long)(ulong)h.ChildCount;i++) {
            // The array is created only when Children is null, sized from ChildCount. An existing
            // array is reused as it is, and entries are created only where a slot is null. With
            // ChildCount 0 the loop never runs and Children keeps whatever it held.
            if(h.Children == null) {
                h.Children = new ChildEntry[(int)h.ChildCount];
            }
            if(h.Children[i] == null) {
                h.Children[i] = new ChildEntry();
            }
            // Each child's handle goes through WriteChildHandle with both contexts, then come
            // Size, Offset and Text. RegisterChild runs last, once all four fields of that child
            // have been set.
            WriteChildHandle(h.Children[i].Handle, c, f, g, d, b);
            FeatureFlags.ReadIndex(c, ref h.Children[i].Size, 90);
            FeatureFlags.ReadIndex(c, ref h.Children[i].Offset, 91);
            FeatureFlags.ReadString(c, ref h.Children[i].Text, g, b, 300);
            FeatureFlags.RegisterChild(h.Children[i], b);
        }
        return ServiceResolver.EndObject(c, f, c, b, 0);
    }
    /// <summary>
    /// Entity form of the frame: BeginEntity and EndEntity instead of the object pair, with only
    /// the common-data step in between. EndEntity receives g, possibly replaced by BeginEntity, as
    /// its third argument.
    /// </summary>
    public static int WriteSimpleRecord(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e) {
        WriteContext f = new WriteContext(c);
        WriteContext g = c;
        ServiceResolver.BeginEntity(c, b, a, e, f, ref g);
        FeatureFlags.ReadCommonData(c, b);
        return ServiceResolver.EndEntity(c, f, g, b, 0);
    }
    /// <summary>
    /// Handles the Segment3 at Slots.Upsilon. Start, End, Offset, Length and Tag are handled in a
    /// different form depending on the version tests against c, and each version block is tested on
    /// its own.
    /// </summary>
    public static int WriteExtendedRecord(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e) {
        WriteContext f = new WriteContext(c);
        WriteContext g = c;
        ServiceResolver.BeginEntity(c, b, a, e, f, ref g);
        Segment3 h = b.Entries.Key.Slots.Upsilon;
        // At or below Release13, TestBits with 4 chooses the full or flat point form for Start and
        // End, while HasFlag with 1 and 2 decides whether Offset and Length appear at all.
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, c)) {
            if (FeatureFlags.TestBits(b.Entries.Key, 4) != 0) {
                ServiceResolver.ReadPointFull(ref h.Start, c, 10);
            } else {
                ServiceResolver.ReadPointFlat(ref h.Start, c, 10);
            }
            if (FeatureFlags.TestBits(b.Entries.Key, 4) != 0) {
                ServiceResolver.ReadPointFull(ref h.End, c, 11);
            } else {
                ServiceResolver.ReadPointFlat(ref h.End, c, 11);
            }
            if (FeatureFlags.HasFlag(b.Entries.Key, 1) != 0) {
                ServiceResolver.ReadPointFull(ref h.Offset, c, 210);
            }
            if (FeatureFlags.HasFlag(b.Entries.Key, 2) != 0) {
                ServiceResolver.ReadBoundedDouble(b, c, ref h.Length, 39);
            }
        }
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, c)) {
            ServiceResolver.ReadPoint3DChecked(ref h.Start, 10, c);
            ServiceResolver.ReadPoint3DChecked(ref h.End, 11, c);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, c)) {
            // With InferFlatFlag set, Tag is derived from the points already held: 1 when both
            // Start.Z and End.Z are exactly 0, otherwise 0. For example, Start (1,2,0) and End
            // (3,4,0) give 1, while an End.Z of 0.5 gives 0.
            if(FeatureFlags.InferFlatFlag) {
                h.Tag = (h.Start.Z == 0d && h.End.Z == 0d) ? (char)1 : (char)0;
            }
            if(FeatureFlags.UseCompressedPoints) {
                // In the compressed branch, Tag is handled only when ReadFlatFlag is set.
                // Otherwise the inferred value, or whatever Tag already held, stays.
                if(FeatureFlags.ReadFlatFlag) {
                    ServiceResolver.ReadCharCode(c, ref h.Tag, 0);
                }
                ServiceResolver.ReadPoint3DWrapper(ref h.Start, 10, c);
                ServiceResolver.ReadPoint3DWrapper(ref h.End, 11, c);
            } else {
                // This form interleaves the axes: each End axis is passed the matching Start axis
                // as its base. Start.X must therefore be set before End.X, and the same holds for
                // Y and Z.
                ServiceResolver.ReadCharCode(c, ref h.Tag, 0);
                ServiceResolver.ReadBoundedDouble(b, c, ref h.Start.X, 10);
                ServiceResolver.ReadBitDouble(ref h.End.X, h.Start.X, c, 11);
                ServiceResolver.ReadBoundedDouble(b, c, ref h.Start.Y, 20);
                ServiceResolver.ReadBitDouble(ref h.End.Y, h.Start.Y, c, 21);
                // A nonzero Tag means the Z pair is not handled at all; both Z values are forced
                // to 0 instead.
                if (h.Tag != 0) {
                    h.Start.Z = 0d;
                    h.End.Z = 0d;
                } else {
                    ServiceResolver.ReadBoundedDouble(b, c, ref h.Start.Z, 30);
                    ServiceResolver.ReadBitDouble(ref h.End.Z, h.Start.Z, c, 31);
                }
            }
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, c)) {
            ServiceResolver.ReadDoubleValue(c, ref h.Length, 39);
            ServiceResolver.ReadPoint3DBits(c, ref h.Offset, 210);
        }
        // ReadVersion13Data runs for every version, just before EndEntity.
        ServiceResolver.ReadVersion13Data(c, b);
        return ServiceResolver.EndEntity(c, f, g, b, 0);
    }
    /// <summary>
    /// Handles the Curve2 at Slots.Matrices. Degree is a bit mask that decides which optional
    /// fields appear: 4 Tension, 8 Bias, 2 Length, 1 Offset, 16 Resolution, 1024 Order (only from
    /// Release2010), and 32 Total.
    /// </summary>
    public static int WriteFlaggedRecord(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e) {
        Curve2 f;
        int g, h;
        WriteContext i = new WriteContext(c);
        WriteContext j = c;
        ServiceResolver.BeginEntity(c, b, a, e, i, ref j);
        f = b.Entries.Key.Slots.Matrices;
        // OptionOne decides where Count sits. When it is set, Count is handled in place of Degree;
        // the mask tests then use whatever value Degree already held, and the whole array section
        // below is skipped.
        if(FlagSwitches.OptionOne) {
            ServiceResolver.ReadUIntValue(c, ref f.Count, 90);
        } else {
            ServiceResolver.ReadUShortField(c, ref f.Degree, 70);
        }
        // For example, Degree 6 (4|2) handles Tension and Length but neither Bias nor Offset.
        if ((f.Degree & 4) != 0) {
            ServiceResolver.ReadRangedDouble(ref f.Tension, 43, c);
        }
        if ((f.Degree & 8) != 0) {
            ServiceResolver.ReadRangedDouble(ref f.Bias, 38, c);
        }
        if ((f.Degree & 2) != 0) {
            ServiceResolver.ReadRangedDouble(ref f.Length, 39, c);
        }
        if ((f.Degree & 1) != 0) {
            ServiceResolver.ReadPoint3DChecked(ref f.Offset, 210, c);
        }
        if(!FlagSwitches.OptionOne) {
            ServiceResolver.ReadUIntValue(c, ref f.Count, 90);
            // If Count fails the ExceedsLimit check, it is zeroed and 64 is returned before
            // EndEntity.
            if(FeatureFlags.ExceedsLimit(f.Count, 20000) != 0) {
                f.Count = 0;
                return 64;
            }
        }
        if ((f.Degree & 16) != 0) {
            ServiceResolver.ReadUIntValue(c, ref f.Resolution, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, c) && (f.Degree & 1024) != 0) {
            ServiceResolver.ReadUIntValue(c, ref f.Order, 0);
        }
        if ((f.Degree & 32) != 0) {
            ServiceResolver.ReadUIntValue(c, ref f.Total, 0);
        }
        if(!FlagSwitches.OptionOne) {
            // Unless FeatureFlag45 is set, any Count above 20000 also zeroes Count and returns 64.
            if(!Log2.FeatureFlag45 && f.Count > 20000) {
                f.Count = 0;
                return 64;
            }
            // Glyphs use ReadItemArray in the Release13 to Release14 range and ReadLinkedItems
            // from Release2000 on; both take Count as the length.
            if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, c)) {
                ServiceResolver.ReadItemArray(c, b, ref f.Glyphs, f.Count, 10);
            }
            if(FeatureFlags.SinceVersion(FormatVersion.Release2000, c)) {
                ServiceResolver.ReadLinkedItems(c, b, ref f.Glyphs, f.Count, 10);
            }
            // The length of Weights comes from Resolution and the length of Indices from Order.
            // When those mask bits are clear, both lengths keep whatever value they held before.
            ServiceResolver.ReadValues(c, ref f.Weights, StringResources.GetString(922894092), f.Resolution, b, 42);
            if(FeatureFlags.SinceVersion(FormatVersion.Release2010, c)) {
                ServiceResolver.ReadValues(c, ref f.Indices, StringResources.GetString(922894101), f.Order, b, 91);
            }
            // Stops is allocated fresh only when Total is positive, replacing any earlier array.
            // With Total 0 both loops run zero times and Stops is left as it was.
            if (f.Total > 0) {
                f.Stops = new Interval2[(int)f.Total];
                for(h=0;h<(long)(ulong)f.Total;h++) {
                    f.Stops[h] = new Interval2();
                }
            }
            // Each stop takes Low then High. For example, Total 2 gives four calls in the order
            // Low0, High0, Low1, High1.
            for (g=0;g<(long)(ulong)f.Total;g++) {
                FeatureFlags.ReadDouble(c, ref f.Stops[g].Low, 40);
                FeatureFlags.ReadDouble(c, ref f.Stops[g].High, 41);
            }
        }
        ServiceResolver.ReadVersion13Data(c, b);
        return ServiceResolver.EndEntity(c, i, j, b, 0);
    }
    /// <summary>
    /// Handles the Keyframe at Slots.Omicron: the scalar fields first, then the version data, then
    /// the Previous, Next, Links and Owner handles through the copied context f.
    /// </summary>
    public static int WriteTrailerRecord(string a, ObjectRecord b, WriteContext c, FontFile d, ObjectType e) {
        WriteContext f = new WriteContext(c);
        WriteContext g = c;
        ServiceResolver.BeginEntity(c, b, a, e, f, ref g);
        Keyframe h = b.Entries.Key.Slots.Omicron;
        // At or below Release13, each scalar has its own key flag bit: 1 for Flags, 2 for Time, 4
        // for Mode and 8 for Value.
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, c)) {
            if (FeatureFlags.HasFlag(b.Entries.Key, 1) != 0) {
                ServiceResolver.ReadLabeledShort(c, StringResources.GetString(922894083), ref h.Flags, 70);
            }
            if (FeatureFlags.HasFlag(b.Entries.Key, 2) != 0) {
                ServiceResolver.ReadBoundedDouble(b, c, ref h.Time, 40);
            }
            if (FeatureFlags.HasFlag(b.Entries.Key, 4) != 0) {
                ServiceResolver.ReadUShortTyped(c, ref h.Mode, 75);
            }
            if (FeatureFlags.HasFlag(b.Entries.Key, 8) != 0) {
                ServiceResolver.ReadBoundedDouble(b, c, ref h.Value, 40);
            }
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, c)) {
            if(!FeatureFlags.CheckFlag()) {
                ServiceResolver.ReadMarker(ref h.Marker, 1);
            }
            FeatureFlags.ReadShortField(c, ref h.Flags, 70);
            FeatureFlags.ReadShortField(c, ref h.Mode, 75);
            // Time, Value, Length and Bias are handled here only when ReadLegacyValues is set;
            // otherwise they keep their prior values.
            if(FeatureFlags.ReadLegacyValues) {
                ServiceResolver.ReadRangedDouble(ref h.Time, 40, c);
                ServiceResolver.ReadRangedDouble(ref h.Value, 41, c);
                ServiceResolver.ReadDoubleValue(c, ref h.Length, 39);
                ServiceResolver.ReadRangedDouble(ref h.Bias, 0, c);
            }
            FeatureFlags.CheckFlag();
            ServiceResolver.ReadPoint3DBits(c, ref h.Offset, 210);
            // LinkCount, handled from Release2004 on, sets how many Links handles the later
            // Release2004 step processes.
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, c)) {
                ServiceResolver.ReadUIntValue(c, ref h.LinkCount, 0);
            }
        }
        ServiceResolver.ReadVersion13Data(c, b);
        if (FeatureFlags.IsInRange(FormatVersion.Release13, FormatVersion.Release2000, c)) {
            // The handles come after ReadVersion13Data. Previous and Next pass 4 as the second
            // argument, while Links and Owner pass 3.
            ServiceResolver.ReadHandle(f, 4, d, b, ref h.Previous, 0);
            ServiceResolver.ReadHandle(f, 4, d, b, ref h.Next, 0);
        }
        if(FeatureFlags.SinceVersion(FormatVersion.Release2004, c)) {
            // LinkCount is cast to int to give the number of Links handles. It is set only by the
            // Release2004 step above, which matches this step's version gate.
            ServiceResolver.ReadHandles(f, ref h.Links, (int)h.LinkCount, 3, d, b);
        }
        if(FeatureFlags.SinceVersion(FormatVersion.Release13, c)) {
            ServiceResolver.ReadHandle(f, 3, d, b, ref h.Owner, 0);
        }
        // As in the other entity methods, EndEntity receives the copied context f and the possibly
        // replaced g.
        return ServiceResolver.EndEntity(c, f, g, b, 0);
    }
}
