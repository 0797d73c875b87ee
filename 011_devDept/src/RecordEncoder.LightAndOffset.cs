/*
 * Serializes five record kinds (light, trajectory, glyph details, block reference and offset) into
 * a WriteContext, and every method follows the same sequence. It builds a second WriteContext from
 * the incoming one and lets Emitter.WriteCommonData write the shared header. It then takes its
 * payload from one slot of record.Entries.Key.Slots, writes a subclass marker, and emits fields
 * whose encoding and presence depend on the format version held by the context. Optional fields
 * are gated either by bits of the record key, tested through FeatureFlags.MaskFlagsA, or by flag
 * bits stored in the payload itself. Each method returns Emitter.Finish applied to a result that
 * starts and stays at zero.
 */
using System;

internal sealed partial class RecordEncoder {
    /// <summary>
    /// Has no version branching: the light payload is always written as the same six fields in the
    /// same order.
    /// </summary>
    public static int BuildLightRecord(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        // handleContext is a separate WriteContext built from context, while dataContext is the
        // very same object as context. Both go to WriteCommonData, and later handle writes in
        // these methods target handleContext.
        WriteContext handleContext = new WriteContext(context);
        WriteContext dataContext = context;
        Emitter.WriteCommonData(context, record, name, objectType, handleContext, dataContext);
        // The light payload lives in the Gains slot of the record key; the other methods read Tau,
        // Beta, Theta and Rho instead.
        Light light = record.Entries.Key.Slots.Gains;
        Emitter.WriteSubclassMarker(StringResources.GetString(922919341), context);
        // The three colour components are written one after another as raw doubles, each with its
        // own trailing integer (10, 20, 30).
        Emitter.WriteRawDouble(context, StringResources.GetString(923153331), light.Red, 10);
        Emitter.WriteRawDouble(context, StringResources.GetString(922895954), light.Green, 20);
        Emitter.WriteRawDouble(context, StringResources.GetString(922895946), light.Blue, 30);
        // Intensity and direction go through the thickness and extrusion writers rather than the
        // plain double or point writers.
        Emitter.WriteThickness(StringResources.GetString(922939257), light.Intensity, context, 39);
        Emitter.WriteExtrusion(StringResources.GetString(922939241), light.Direction, context, 210);
        Emitter.WriteRawDouble(context, StringResources.GetString(922919325), light.Reach, 50);
        return Emitter.Finish(result);
    }
    /// <summary>
    /// Writes a trajectory payload with two layouts. Formats up to Release13 use raw or bit
    /// encodings and key-bit gating. Later formats always write origin, duration, speed and target.
    /// </summary>
    public static int BuildTrajectoryRecord(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        WriteContext handleContext = new WriteContext(context);
        WriteContext dataContext = context;
        Emitter.WriteCommonData(context, record, name, objectType, handleContext, dataContext);
        Trajectory trajectory = record.Entries.Key.Slots.Tau;
        Emitter.WriteSubclassMarker(StringResources.GetString(922919313), context);
        // The version test decides both which fields appear and which encoding each one uses, so
        // the two branches are not interchangeable.
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, context)) {
            Emitter.WriteRawPoint(context, trajectory.Origin, StringResources.GetString(923214571), 10);
            Emitter.WriteBitDouble(context, StringResources.GetString(922924627), trajectory.Duration, 40);
            // Bit 1 of the record key gates the target vector and bit 2 gates the separate Z
            // value. With both bits clear, only origin and duration are written.
            if (FeatureFlags.MaskFlagsA(record.Entries.Key, 1) != 0) {
                Emitter.WriteRawVector(context, trajectory.Target, StringResources.GetString(922939241), 210);
            }
            if (FeatureFlags.MaskFlagsA(record.Entries.Key, 2) != 0) {
                // Only the Z component of the origin is written here, as a bit double, in addition
                // to the raw origin point above.
                Emitter.WriteBitDouble(context, StringResources.GetString(922919296), trajectory.Origin.Z, 38);
            }
        } else {
            // In the newer layout the origin is a bit point, duration becomes a raw double, and
            // Speed is written. Speed is never emitted in the Release13-or-older branch.
            Emitter.WriteBitPoint(context, trajectory.Origin, StringResources.GetString(923214571), 10);
            Emitter.WriteRawDouble(context, StringResources.GetString(922924627), trajectory.Duration, 40);
            Emitter.WriteThickness(StringResources.GetString(922939257), trajectory.Speed, context, 39);
            Emitter.WriteExtrusion(StringResources.GetString(922939241), trajectory.Target, context, 210);
        }
        return Emitter.Finish(result);
    }
    /// <summary>
    /// Writes glyph details through up to four version-dependent blocks: the at-most-Release13
    /// block, the Release13–Release14 block, the Release2000 entity-flag block, and a trailing
    /// handle for Release13 and later. The checks are independent, so a version matching several of
    /// them gets several blocks.
    /// </summary>
    public static int BuildFullDetails(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        WriteContext handleContext = new WriteContext(context);
        WriteContext dataContext = context;
        Emitter.WriteCommonData(context, record, name, objectType, handleContext, dataContext);
        GlyphInfo glyph = record.Entries.Key.Slots.Beta;
        // When layers can be written, the glyph Hash handle is written into the main context
        // before the subclass marker, separately from the handleContext write at the end.
        if (FeatureFlags.CanWriteLayers()) Emitter.WriteHandle(context, glyph.Hash, StringResources.GetString(922938051), 5, 7);
        Emitter.WriteSubclassMarker(StringResources.GetString(922926729), context);
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, context)) {
            Emitter.WriteRawPoint(context, glyph.Outline, StringResources.GetString(922926886), 10);
            Emitter.WriteBitDouble(context, StringResources.GetString(923149020), glyph.Midline, 40);
            Emitter.WriteText(StringResources.GetString(922922517), glyph.Name, context, 1);
            // Key bits 1, 2 and 4 gate Baseline, Xheight and Descender respectively. Each is
            // written only when MaskFlagsA returns non-zero for its bit.
            if (FeatureFlags.MaskFlagsA(record.Entries.Key, 1) != 0) Emitter.WriteBitDouble(context, StringResources.GetString(922937997), glyph.Baseline, 50);
            if (FeatureFlags.MaskFlagsA(record.Entries.Key, 2) != 0) Emitter.WriteBitDouble(context, StringResources.GetString(922938265), glyph.Xheight, 41);
            if (FeatureFlags.MaskFlagsA(record.Entries.Key, 4) != 0) Emitter.WriteBitDouble(context, StringResources.GetString(922938246), glyph.Descender, 51);
            if (FeatureFlags.MaskFlagsA(record.Entries.Key, 8) != 0) {
                if (FeatureFlags.TraceEnabled) record.Entries.Key.Tag = PrimitiveReader.ReadRawByte(context);
                if (FeatureFlags.SkipChecks) PrimitiveReader.WriteRawChar(context, (char)record.Entries.Key.Tag);
                FeatureFlags.CanWriteHandles();
            }
            // Key bits 16, 32, 64 and 256 gate Index, Weight, Pen and Flags. All four go through
            // WriteOptional with the same second resource string.
            if (FeatureFlags.MaskFlagsA(record.Entries.Key, 16) != 0) Emitter.WriteOptional(StringResources.GetString(922938226), glyph.Index, context, StringResources.GetString(922894083), 71);
            if (FeatureFlags.MaskFlagsA(record.Entries.Key, 32) != 0) Emitter.WriteOptional(StringResources.GetString(922926675), glyph.Weight, context, StringResources.GetString(922894083), 72);
            if (FeatureFlags.MaskFlagsA(record.Entries.Key, 64) != 0) Emitter.WriteOptional(StringResources.GetString(922926714), glyph.Pen, context, StringResources.GetString(922894083), 11);
            if (FeatureFlags.MaskFlagsA(record.Entries.Key, 256) != 0) Emitter.WriteOptional(StringResources.GetString(922926653), glyph.Flags, context, StringResources.GetString(922894083), 73);
        }
        // Writes every glyph field unconditionally, in a fixed order and as raw doubles and
        // points. The version test is separate from the one above, so a version passing both gets
        // both sets of fields.
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context)) {
            Emitter.WriteRawDouble(context, StringResources.GetString(922938951), glyph.Advance, 30);
            Emitter.WriteRawPoint(context, glyph.Outline, StringResources.GetString(922926886), 10);
            Emitter.WriteRawPoint(context, glyph.Pen, StringResources.GetString(922926714), 11);
            Emitter.WriteBitPoint(context, glyph.Origin, StringResources.GetString(922939241), 210);
            Emitter.WriteRawDouble(context, StringResources.GetString(922939257), glyph.Ascender, 39);
            Emitter.WriteRawDouble(context, StringResources.GetString(922938246), glyph.Descender, 51);
            Emitter.WriteRawDouble(context, StringResources.GetString(922937997), glyph.Baseline, 50);
            Emitter.WriteRawDouble(context, StringResources.GetString(923149020), glyph.Midline, 40);
            Emitter.WriteRawDouble(context, StringResources.GetString(922938265), glyph.Xheight, 41);
            Emitter.WriteText(StringResources.GetString(922922517), glyph.Name, context, 1);
            Emitter.WriteShort(StringResources.GetString(922938226), glyph.Index, context, 71);
            Emitter.WriteShort(StringResources.GetString(922926675), glyph.Weight, context, 72);
            Emitter.WriteShort(StringResources.GetString(922926653), glyph.Flags, context, 73);
        }
        // The Letter byte is written first, and each set bit then suppresses one field. For
        // example, Letter = 5 (bits 1 and 4) skips Advance and Descender but still writes Pen,
        // Baseline, Xheight, Index, Weight and Flags. Outline, Origin, Ascender, Midline and Name
        // are written regardless of Letter.
        if (FeatureFlags.HasEntityFlag(FormatVersion.Release2000, context)) {
            Emitter.WriteByte(StringResources.GetString(922926632), glyph.Letter, context, 0);
            char letter = glyph.Letter;
            if ((letter & 1) == 0) Emitter.WriteBitDouble(context, StringResources.GetString(922938951), glyph.Advance, 30);
            Emitter.WriteRawPoint(context, glyph.Outline, StringResources.GetString(922926886), 10);
            // Pen is written through WritePointWithDefault, which receives the constants 10d and
            // 20d along with the value.
            if ((letter & 2) == 0) Emitter.WritePointWithDefault(context, glyph.Pen, 10d, 20d, StringResources.GetString(922926714), 11);
            Emitter.WriteExtrusion(StringResources.GetString(922939241), glyph.Origin, context, 210);
            Emitter.WriteThickness(StringResources.GetString(922939257), glyph.Ascender, context, 39);
            if ((letter & 4) == 0) Emitter.WriteBitDouble(context, StringResources.GetString(922938246), glyph.Descender, 51);
            if ((letter & 8) == 0) Emitter.WriteBitDouble(context, StringResources.GetString(922937997), glyph.Baseline, 50);
            Emitter.WriteBitDouble(context, StringResources.GetString(923149020), glyph.Midline, 40);
            if ((letter & 16) == 0) Emitter.WriteBitDouble(context, StringResources.GetString(922938265), glyph.Xheight, 41);
            // Name uses WriteVariableText here, whereas the two older blocks use WriteText.
            Emitter.WriteVariableText(StringResources.GetString(922922517), glyph.Name, context, 1);
            if ((letter & 32) == 0) Emitter.WriteShort(StringResources.GetString(922938226), glyph.Index, context, 71);
            if ((letter & 64) == 0) Emitter.WriteShort(StringResources.GetString(922926675), glyph.Weight, context, 72);
            if ((letter & 128) == 0) Emitter.WriteShort(StringResources.GetString(922926653), glyph.Flags, context, 74);
        }
        // Hash is cleared on the legacy version check before the write, so the handle written in
        // that case is null. The write is also skipped entirely when OptionOne is set.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context)) {
            if (FeatureFlags.IsVersionLegacy()) glyph.Hash = null;
            if (!FlagSwitches.OptionOne) Emitter.WriteHandle(handleContext, glyph.Hash, StringResources.GetString(922938051), 5, 7);
        }
        return Emitter.Finish(result);
    }
    /// <summary>
    /// Writes a block reference: an anchor point, version-dependent scale factors, a scale value,
    /// offset and marker, then handles. The marker decides whether child count, child list and
    /// several handles follow.
    /// </summary>
    public static int BuildBlockReference(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        WriteContext handleContext = new WriteContext(context);
        WriteContext dataContext = context;
        Emitter.WriteCommonData(context, record, name, objectType, handleContext, dataContext);
        LayoutBlock layout = record.Entries.Key.Slots.Theta;
        Emitter.WriteSubclassMarker(StringResources.GetString(922922765), context);
        // Under OptionOne, a non-zero Marker is written early with trailing integer 66. A later
        // branch writes it again for versions past Release13.
        if (FlagSwitches.OptionOne && layout.Marker != 0) Emitter.WriteBool(StringResources.GetString(922926856), layout.Marker, context, 66);
        // Up to Release13 the anchor is a raw point; later versions use WritePoint.
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, context)) {
            Emitter.WriteRawPoint(context, layout.Anchor, StringResources.GetString(922926886), 10);
        } else Emitter.WritePoint(context, layout.Anchor, StringResources.GetString(922926886), 10);
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context)) Emitter.WriteScale(context, layout.Factors, StringResources.GetString(922938009), 41);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context)) {
            // StrictMode writes the Symbol pair followed by the full scale, with no compression of
            // the factors.
            if (FeatureFlags.StrictMode) {
                Emitter.WriteBitPair(StringResources.GetString(922926873), layout.Symbol, context, 0);
                Emitter.WriteScale(context, layout.Factors, StringResources.GetString(922938009), 41);
            }
            // AllowPartial writes the scale only when at least one factor differs from 1, so
            // (1,1,1) produces no output here.
            if (FeatureFlags.AllowPartial) {
                if (layout.Factors.X != 1d || layout.Factors.Y != 1d || layout.Factors.Z != 1d) Emitter.WriteScale(context, layout.Factors, StringResources.GetString(922938009), 41);
            }
            // Writes the stored Symbol as it is, then makes Factors agree with it. Symbol 3 forces
            // all factors to 1, symbol 1 forces X to 1, and symbol 2 copies X into Y and Z. The
            // SkipChecks branch below sees these adjusted factors.
            if (FeatureFlags.TraceEnabled) {
                Emitter.WriteBitPair(StringResources.GetString(922926873), layout.Symbol, context, 0);
                if (layout.Symbol == 3) {
                    layout.Factors.X = 1d;
                    layout.Factors.Y = 1d;
                    layout.Factors.Z = 1d;
                } else if (layout.Symbol == 1) {
                    layout.Factors.X = 1d;
                    Emitter.WriteDoubleWithDefault(context, StringResources.GetString(922919281), layout.Factors.Y, 42);
                    Emitter.WriteDoubleWithDefault(context, StringResources.GetString(922919267), layout.Factors.Z, 43);
                } else if (layout.Symbol == 2) {
                    Emitter.WriteBitDouble(context, StringResources.GetString(922919253), layout.Factors.X, 41);
                    layout.Factors.Y = layout.Factors.X;
                    layout.Factors.Z = layout.Factors.X;
                } else {
                    Emitter.WriteBitDouble(context, StringResources.GetString(922919253), layout.Factors.X, 41);
                    Emitter.WriteDoubleWithDefault(context, StringResources.GetString(922919281), layout.Factors.Y, 42);
                    Emitter.WriteDoubleWithDefault(context, StringResources.GetString(922919267), layout.Factors.Z, 43);
                }
            }
            // Derives Symbol from the factors and writes only the components that Symbol does not
            // imply. The checks run in order, so (1,1,1) matches the first case before the
            // all-equal test.
            if (FeatureFlags.SkipChecks) {
                // Examples: (1,1,1) gives symbol 3 and no doubles. (2,2,2) gives symbol 2 and X
                // only. (1,3,4) gives symbol 1 with Y and Z. (2,3,4) gives symbol 0 with all
                // three. Symbol is stored back onto layout.
                if (layout.Factors.X == 1d && layout.Factors.Y == 1d && layout.Factors.Z == 1d) {
                    layout.Symbol = System.Convert.ToChar(3);
                    Emitter.WriteBitPair(StringResources.GetString(922926873), layout.Symbol, context, 0);
                } else if (layout.Factors.X == layout.Factors.Y && layout.Factors.X == layout.Factors.Z) {
                    layout.Symbol = System.Convert.ToChar(2);
                    Emitter.WriteBitPair(StringResources.GetString(922926873), layout.Symbol, context, 0);
                    Emitter.WriteBitDouble(context, StringResources.GetString(922919253), layout.Factors.X, 41);
                } else if (layout.Factors.X == 1d) {
                    layout.Symbol = System.Convert.ToChar(1);
                    Emitter.WriteBitPair(StringResources.GetString(922926873), layout.Symbol, context, 0);
                    Emitter.WriteDoubleWithDefault(context, StringResources.GetString(922919281), layout.Factors.Y, 42);
                    Emitter.WriteDoubleWithDefault(context, StringResources.GetString(922919267), layout.Factors.Z, 43);
                } else {
                    layout.Symbol = System.Convert.ToChar(0);
                    Emitter.WriteBitPair(StringResources.GetString(922926873), layout.Symbol, context, 0);
                    Emitter.WriteBitDouble(context, StringResources.GetString(922919253), layout.Factors.X, 41);
                    Emitter.WriteDoubleWithDefault(context, StringResources.GetString(922919281), layout.Factors.Y, 42);
                    Emitter.WriteDoubleWithDefault(context, StringResources.GetString(922919267), layout.Factors.Z, 43);
                }
            }
        }
        // Up to Release13 only Scale is written, as a bit double. Later versions write it raw and
        // add Offset and the Marker bool.
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, context)) {
            Emitter.WriteBitDouble(context, StringResources.GetString(922937997), layout.Scale, 50);
        } else {
            Emitter.WriteRawDouble(context, StringResources.GetString(922937997), layout.Scale, 50);
            Emitter.WritePoint(context, layout.Offset, StringResources.GetString(922939241), 210);
            Emitter.WriteBool(StringResources.GetString(922926856), layout.Marker, context, 0);
        }
        // A non-zero Marker gates ChildCount from Release2004, the Right and Top handles between
        // Release13 and Release2000, the child handle list, and the Bottom handle.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context) && layout.Marker != 0) Emitter.WriteLong(StringResources.GetString(922937778), layout.ChildCount, context, 0);
        Emitter.WriteHandle(handleContext, layout.Left, StringResources.GetString(922936310), 5, 0);
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, context) && layout.Marker != 0) {
            Emitter.WriteHandle(handleContext, layout.Right, StringResources.GetString(922926780), 4, 0);
            Emitter.WriteHandle(handleContext, layout.Top, StringResources.GetString(922926761), 4, 0);
        }
        // The child list is written into context rather than handleContext, with its length taken
        // from ChildCount cast to int.
        if (FeatureFlags.HasEntityFlag(FormatVersion.Release2004, context) && layout.Marker != 0) Emitter.WriteHandleList(layout.Children, StringResources.GetString(922926743), context, (int)layout.ChildCount, 4, 0);
        if (layout.Marker != 0) Emitter.WriteHandle(handleContext, layout.Bottom, StringResources.GetString(922913064), 3, 0);
        return Emitter.Finish(result);
    }
    /// <summary>
    /// Writes an offset payload with the same two-layout scheme as the trajectory writer: key-bit
    /// gated fields up to Release13, and unconditional fields with a second subclass marker
    /// afterwards.
    /// </summary>
    public static int BuildOffsetRecord(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        WriteContext handleContext = new WriteContext(context);
        WriteContext dataContext = context;
        Emitter.WriteCommonData(context, record, name, objectType, handleContext, dataContext);
        OffsetData offset = record.Entries.Key.Slots.Rho;
        // Uses the same subclass marker resource id as BuildTrajectoryRecord.
        Emitter.WriteSubclassMarker(StringResources.GetString(922919313), context);
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, context)) {
            Emitter.WriteRawPoint(context, offset.Origin, StringResources.GetString(923214571), 10);
            Emitter.WriteBitDouble(context, StringResources.GetString(922924627), offset.OffsetX, 40);
            Emitter.WriteBitDouble(context, StringResources.GetString(922937908), offset.ScaleX, 50);
            Emitter.WriteBitDouble(context, StringResources.GetString(922937890), offset.ScaleY, 51);
            // Bit 1 of the record key gates the Direction vector and bit 2 gates the separate
            // origin Z, as in the trajectory writer.
            if (FeatureFlags.MaskFlagsA(record.Entries.Key, 1) != 0) {
                Emitter.WriteRawVector(context, offset.Direction, StringResources.GetString(922939241), 210);
            }
            if (FeatureFlags.MaskFlagsA(record.Entries.Key, 2) != 0) {
                Emitter.WriteBitDouble(context, StringResources.GetString(922919296), offset.Origin.Z, 38);
            }
        } else {
            // The newer layout writes OffsetY as a thickness and Direction as an extrusion.
            // OffsetY does not appear in the Release13-or-older branch.
            Emitter.WriteBitPoint(context, offset.Origin, StringResources.GetString(923214571), 10);
            Emitter.WriteRawDouble(context, StringResources.GetString(922924627), offset.OffsetX, 40);
            Emitter.WriteThickness(StringResources.GetString(922939257), offset.OffsetY, context, 39);
            Emitter.WriteExtrusion(StringResources.GetString(922939241), offset.Direction, context, 210);
            // A second subclass marker separates the origin and offset fields from the ScaleX and
            // ScaleY pair, which follow as raw doubles.
            Emitter.WriteSubclassMarker(StringResources.GetString(922919239), context);
            Emitter.WriteRawDouble(context, StringResources.GetString(922937908), offset.ScaleX, 50);
            Emitter.WriteRawDouble(context, StringResources.GetString(922937890), offset.ScaleY, 51);
        }
        return Emitter.Finish(result);
    }
}
