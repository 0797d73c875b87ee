internal sealed partial class RecordEncoder {
    /// <summary>
    /// Writes one record from the Phi slot of node.Entries.Key.Slots. BeginRecord opens it with a
    /// new WriteContext built from context, plus context itself. WriteCommonHeader then emits
    /// fields taken from PrimaryFont. After that come the subclass marker, extrusion, both ranges,
    /// Separator and the two handles. Every Build method in this class opens with BeginRecord and
    /// returns whatever EndRecord gives for a result of 0.
    /// </summary>
    public static int BuildPrimaryPanel(string name, ObjectRecord node, WriteContext context, FontFile fontFile, ObjectType objectType) {
        int result = 0;
        WriteContext nested = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, node, name, objectType, nested, current);
        // Phi has to be filled in on the slots. Its PrimaryFont supplies the header, extrusion,
        // status flags and both handles, so all later writes read from this one object.
        FontCollectionEntry entry = node.Entries.Key.Slots.Phi;
        WriteCommonHeader(context, node, entry.PrimaryFont);
        Emitter.WriteSubclass(StringResources.GetString(922910983), context);
        Emitter.WritePoint3D(context, entry.PrimaryFont.Extrusion, StringResources.GetString(922911057), 0);
        Emitter.WritePoint3D(context, entry.FirstRange, StringResources.GetString(922910955), 13);
        Emitter.WritePoint3D(context, entry.SecondRange, StringResources.GetString(922910929), 14);
        Emitter.WriteInt16(StringResources.GetString(922937762), entry.Separator, context, 0);
        // The sync runs before the optional write below. When both switches are on, the
        // StatusFlags that gets written already reflects Separator. The changed value is stored
        // back on PrimaryFont and stays on the record after this method returns.
        if (FeatureFlags.SyncFlagBits) {
            char statusFlags = entry.PrimaryFont.StatusFlags;
            // When bit 0 of Separator is set, bit 7 (128) of StatusFlags is set; otherwise bit 7
            // is cleared and the other bits are left as they were. Example: flags 0xC0 with
            // Separator 0 gives 0x40.
            statusFlags = (char)((entry.Separator & 1) != 0 ? (ushort)(statusFlags | 128) : (ushort)(statusFlags & ~128));
            entry.PrimaryFont.StatusFlags = statusFlags;
        }
        if (FeatureFlags.WriteExtendedData) {
            Emitter.WriteInt16(StringResources.GetString(922894074), entry.PrimaryFont.StatusFlags, context, 0);
        }
        // In each Build method that calls WriteCommonHeader, the owner handle is written just
        // before the record's own handle.
        Emitter.WriteHandle(context, entry.PrimaryFont.OwnerHandle, StringResources.GetString(922910998), 5, 0);
        Emitter.WriteHandle(context, entry.PrimaryFont.Handle, StringResources.GetString(922918072), 5, 0);
        return Emitter.EndRecord(result);
    }
    /// <summary>
    /// Writes the WeightedRecord slot, with Origin as the source for the header, extrusion and
    /// handles. It writes the same kinds of fields as BuildTertiaryPanel, but Position comes before
    /// the extrusion here, while the tertiary method writes the extrusion first, so the two outputs
    /// differ in order.
    /// </summary>
    public static int BuildSecondaryPanel(string name, ObjectRecord node, WriteContext context, FontFile fontFile, ObjectType objectType) {
        int result = 0;
        WriteContext nested = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, node, name, objectType, nested, current);
        WeightedRecord record = node.Entries.Key.Slots.WeightedRecord;
        WriteCommonHeader(context, node, record.Origin);
        Emitter.WriteSubclass(StringResources.GetString(922910910), context);
        Emitter.WritePoint3D(context, record.Position, StringResources.GetString(922910881), 15);
        Emitter.WritePoint3D(context, record.Origin.Extrusion, StringResources.GetString(922911057), 0);
        Emitter.WriteDouble(context, StringResources.GetString(922910862), record.Weight, 40);
        Emitter.WriteHandle(context, record.Origin.OwnerHandle, StringResources.GetString(922910998), 5, 0);
        Emitter.WriteHandle(context, record.Origin.Handle, StringResources.GetString(922918072), 5, 0);
        return Emitter.EndRecord(result);
    }
    /// <summary>
    /// Writes the TimedRecord slot, with Transform as the source for the header, extrusion and
    /// handles. Time goes out with the same string key and trailing argument 40 that
    /// BuildSecondaryPanel uses for Weight.
    /// </summary>
    public static int BuildTertiaryPanel(string name, ObjectRecord node, WriteContext context, FontFile fontFile, ObjectType objectType) {
        int result = 0;
        WriteContext nested = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, node, name, objectType, nested, current);
        TimedRecord record = node.Entries.Key.Slots.TimedRecord;
        WriteCommonHeader(context, node, record.Transform);
        Emitter.WriteSubclass(StringResources.GetString(922910845), context);
        Emitter.WritePoint3D(context, record.Transform.Extrusion, StringResources.GetString(922911057), 0);
        Emitter.WritePoint3D(context, record.Position, StringResources.GetString(922910881), 15);
        Emitter.WriteDouble(context, StringResources.GetString(922910862), record.Time, 40);
        Emitter.WriteHandle(context, record.Transform.OwnerHandle, StringResources.GetString(922910998), 5, 0);
        Emitter.WriteHandle(context, record.Transform.Handle, StringResources.GetString(922918072), 5, 0);
        return Emitter.EndRecord(result);
    }
    /// <summary>
    /// Writes the Omega slot as a SectionRecord2: header, extrusion, then Start, Finish and
    /// Direction. BuildDetailPanel begins with these same four point writes, using identical string
    /// keys, before adding its own fields.
    /// </summary>
    public static int BuildFooterPanel(string name, ObjectRecord node, WriteContext context, FontFile fontFile, ObjectType objectType) {
        int result = 0;
        WriteContext nested = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, node, name, objectType, nested, current);
        SectionRecord2 section = node.Entries.Key.Slots.Omega;
        WriteCommonHeader(context, node, section.Header);
        Emitter.WriteSubclass(StringResources.GetString(922910819), context);
        Emitter.WritePoint3D(context, section.Header.Extrusion, StringResources.GetString(922911057), 0);
        Emitter.WritePoint3D(context, section.Start, StringResources.GetString(922911089), 13);
        Emitter.WritePoint3D(context, section.Finish, StringResources.GetString(922911073), 14);
        Emitter.WritePoint3D(context, section.Direction, StringResources.GetString(922910786), 15);
        Emitter.WriteHandle(context, section.Header.OwnerHandle, StringResources.GetString(922910998), 5, 0);
        Emitter.WriteHandle(context, section.Header.Handle, StringResources.GetString(922918072), 5, 0);
        return Emitter.EndRecord(result);
    }
    /// <summary>
    /// Writes the Sample slot's four points, First through Fourth, with trailing arguments 13 to
    /// 16. Origin provides the header and both handles.
    /// </summary>
    public static int BuildListPanel(string name, ObjectRecord node, WriteContext context, FontFile fontFile, ObjectType objectType) {
        int result = 0;
        WriteContext nested = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, node, name, objectType, nested, current);
        QuadPoints quad = node.Entries.Key.Slots.Sample;
        WriteCommonHeader(context, node, quad.Origin);
        Emitter.WriteSubclass(StringResources.GetString(922910770), context);
        // The extrusion is written only when WriteExtendedData is set, and then through
        // WritePointCompact rather than WritePoint3D. With the switch off, the output goes
        // straight from the subclass marker to the first point.
        if (FeatureFlags.WriteExtendedData) {
            Emitter.WritePointCompact(context, quad.Origin.Extrusion, StringResources.GetString(922911057), 0);
        }
        Emitter.WritePoint3D(context, quad.First, StringResources.GetString(922910738), 13);
        Emitter.WritePoint3D(context, quad.Second, StringResources.GetString(922927101), 14);
        Emitter.WritePoint3D(context, quad.Third, StringResources.GetString(922927082), 15);
        Emitter.WritePoint3D(context, quad.Fourth, StringResources.GetString(922927061), 16);
        Emitter.WriteHandle(context, quad.Origin.OwnerHandle, StringResources.GetString(922910998), 5, 0);
        Emitter.WriteHandle(context, quad.Origin.Handle, StringResources.GetString(922918072), 5, 0);
        return Emitter.EndRecord(result);
    }
    /// <summary>
    /// Writes the DetailRecord slot. After the same four point fields as BuildFooterPanel it adds
    /// Kind, StartParameter, EndParameter, Mode and the start and end tangents. The own handle is
    /// written with a final argument of 2, as in BuildSummaryPanel, where the earlier panels pass
    /// 0.
    /// </summary>
    public static int BuildDetailPanel(string name, ObjectRecord node, WriteContext context, FontFile fontFile, ObjectType objectType) {
        int result = 0;
        WriteContext nested = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, node, name, objectType, nested, current);
        DetailRecord detail = node.Entries.Key.Slots.DetailRecord;
        // PrepareDetail runs after BeginRecord and before WriteCommonHeader. Whatever it sets up
        // on context or node is therefore in place before any field of this record is emitted.
        FeatureFlags.PrepareDetail(context, node);
        WriteCommonHeader(context, node, detail.Header);
        Emitter.WriteSubclass(StringResources.GetString(922927042), context);
        Emitter.WritePoint3D(context, detail.Header.Extrusion, StringResources.GetString(922911057), 0);
        Emitter.WritePoint3D(context, detail.Start, StringResources.GetString(922911089), 13);
        Emitter.WritePoint3D(context, detail.Finish, StringResources.GetString(922911073), 14);
        Emitter.WritePoint3D(context, detail.Direction, StringResources.GetString(922910786), 15);
        Emitter.WriteEnumValue(StringResources.GetString(922927019), detail.Kind, context, 70);
        Emitter.WriteDouble(context, StringResources.GetString(922927002), detail.StartParameter, 41);
        Emitter.WriteDouble(context, StringResources.GetString(922926980), detail.EndParameter, 42);
        Emitter.WriteEnumValue(StringResources.GetString(922926960), detail.Mode, context, 71);
        Emitter.WritePoint3D(context, detail.StartTangent, StringResources.GetString(922926943), 16);
        Emitter.WritePoint3D(context, detail.EndTangent, StringResources.GetString(922926926), 17);
        Emitter.WriteHandle(context, detail.Header.OwnerHandle, StringResources.GetString(922910998), 5, 0);
        Emitter.WriteHandle(context, detail.Header.Handle, StringResources.GetString(922918072), 5, 2);
        return Emitter.EndRecord(result);
    }
    /// <summary>
    /// Writes the Psi slot as a Segment4, with Source supplying the header, extrusion and handles.
    /// Length follows the extrusion.
    /// </summary>
    public static int BuildSummaryPanel(string name, ObjectRecord node, WriteContext context, FontFile fontFile, ObjectType objectType) {
        int result = 0;
        WriteContext nested = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, node, name, objectType, nested, current);
        Segment4 segment = node.Entries.Key.Slots.Psi;
        WriteCommonHeader(context, node, segment.Source);
        Emitter.WriteSubclass(StringResources.GetString(922911116), context);
        // Contexts at R_9 or earlier get Start and Finish as 2D points through WritePoint2D;
        // anything newer gets 3D points. Both branches use the same string keys and trailing
        // arguments 13 and 14.
        if (ServiceResolver.IsAtMost(FormatVersion.R_9, context)) {
            Emitter.WritePoint2D(context, segment.Start, StringResources.GetString(922911089), 13);
            Emitter.WritePoint2D(context, segment.Finish, StringResources.GetString(922911073), 14);
        } else {
            Emitter.WritePoint3D(context, segment.Start, StringResources.GetString(922911089), 13);
            Emitter.WritePoint3D(context, segment.Finish, StringResources.GetString(922911073), 14);
        }
        Emitter.WritePoint3D(context, segment.Source.Extrusion, StringResources.GetString(922911057), 0);
        Emitter.WriteDouble(context, StringResources.GetString(922938246), segment.Length, 0);
        Emitter.WriteHandle(context, segment.Source.OwnerHandle, StringResources.GetString(922910998), 5, 0);
        Emitter.WriteHandle(context, segment.Source.Handle, StringResources.GetString(922918072), 5, 2);
        return Emitter.EndRecord(result);
    }
    /// <summary>
    /// Writes the Iota slot as a CameraRig without WriteCommonHeader and without an owner handle.
    /// Which fields appear depends on the format version in context, on several FeatureFlags
    /// switches, and on whether Axis is zero.
    /// </summary>
    public static int BuildOptionsPanel(string name, ObjectRecord node, WriteContext context, FontFile fontFile, ObjectType objectType) {
        int result = 0;
        WriteContext nested = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, node, name, objectType, nested, current);
        CameraRig camera = node.Entries.Key.Slots.Iota;
        Emitter.WriteSubclass(StringResources.GetString(922926909), context);
        _ = FlagSwitches.OptionOne;
        Emitter.WriteVector(context, camera.Eye, StringResources.GetString(922926886), 10);
        // Within the Release13 to Release14 range, Scale is written here without any condition.
        // From Release2000 on, the branches below decide whether it appears.
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context)) {
            Emitter.WriteScale(context, camera.Scale, StringResources.GetString(922938009), 41);
        }
        // From Release2000 on, Scale is written once by the WriteExtendedData branch and once more
        // by the non-unit branch when both switches are on and the scale is not one in every
        // component.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context)) {
            if (FeatureFlags.WriteExtendedData) {
                Emitter.WriteMode(StringResources.GetString(922926873), camera.Mode, context, 0);
                Emitter.WriteScale(context, camera.Scale, StringResources.GetString(922938009), 41);
            }
            if (FeatureFlags.WriteNonUnitScale) {
                // Each component is compared exactly against 1d. A scale of (1, 1, 1) is skipped,
                // while (2, 1, 1) or (1, 1, 1.0000001) is written.
                if (camera.Scale.X != 1d || camera.Scale.Y != 1d || camera.Scale.Z != 1d) {
                    Emitter.WriteScale(context, camera.Scale, StringResources.GetString(922938009), 41);
                }
            }
            _ = FeatureFlags.LegacyMode;
        }
        Emitter.WriteDouble(context, StringResources.GetString(922937997), camera.Fov, 50);
        // The Up vector is left out only when FeatureFlags.IsBinary() returns true.
        if (!FeatureFlags.IsBinary()) {
            Emitter.WriteVector(context, camera.Up, StringResources.GetString(922939241), 0);
        }
        // Axis itself is always written. When it is 0, the plane count, the Look and Right
        // handles, the Planes array and the Pivot handle are all left out, so Position is the last
        // field emitted.
        Emitter.WriteEnumValue(StringResources.GetString(922926856), camera.Axis, context, 0);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context) && camera.Axis != 0) {
            Emitter.WriteCount(StringResources.GetString(922937778), camera.PlaneCount, context, 0);
        }
        Emitter.WriteInt32(StringResources.GetString(922926838), camera.Width, context, 70);
        Emitter.WriteInt32(StringResources.GetString(922926827), camera.Height, context, 71);
        Emitter.WriteDouble(context, StringResources.GetString(922926816), camera.Near, 44);
        Emitter.WriteDouble(context, StringResources.GetString(922926798), camera.Far, 45);
        Emitter.WriteHandle(context, camera.Position, StringResources.GetString(922936310), 5, 0);
        if (FeatureFlags.IsVersionBetween(FormatVersion.Release13, FormatVersion.Release2000, context) && camera.Axis != 0) {
            Emitter.WriteHandle(context, camera.Look, StringResources.GetString(922926780), 4, 0);
            Emitter.WriteHandle(context, camera.Right, StringResources.GetString(922926761), 4, 0);
        }
        if (FeatureFlags.SupportsVersion(FormatVersion.Release2004, context) && camera.Axis != 0) {
            // PlaneCount, converted to int, tells WriteArray how many Planes entries to emit. The
            // same count is written earlier, for Release2004 and later, when Axis is nonzero.
            Emitter.WriteArray(camera.Planes, StringResources.GetString(922926743), context, (int)camera.PlaneCount, 4, 0);
        }
        if (camera.Axis != 0) {
            Emitter.WriteHandle(context, camera.Pivot, StringResources.GetString(922913064), 3, 0);
        }
        return Emitter.EndRecord(result);
    }
    /// <summary>
    /// Writes the Delta slot as a ParticleEmitter in two subclass sections, with no common header.
    /// RequireVersion for Release13 is called right after the first subclass marker. The first
    /// section has a fixed layout for Release13 to Release14 and a Key-driven layout for
    /// Release2000 and later. The second section adds version-gated fields and an optional nested
    /// block, then ends with the Start handle.
    /// </summary>
    public static int BuildStatusPanel(string name, ObjectRecord node, WriteContext context, FontFile fontFile, ObjectType objectType) {
        int result = 0;
        WriteContext nested = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, node, name, objectType, nested, current);
        ParticleEmitter emitter = node.Entries.Key.Slots.Delta;
        Emitter.WriteSubclass(StringResources.GetString(922926729), context);
        ServiceResolver.RequireVersion(FormatVersion.Release13, context);
        // In this layout, Scale and Origin are skipped only in binary output. Every other field is
        // written in the order shown, with Speed, Flags and Layer going through the FeatureFlags
        // optional writers.
        if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context)) {
            if (!FeatureFlags.IsBinary()) {
                Emitter.WriteDouble(context, StringResources.GetString(922938951), emitter.Scale, 30);
                Emitter.WritePoint2D(context, emitter.Origin, StringResources.GetString(922926886), 10);
            }
            Emitter.WritePoint2D(context, emitter.Target, StringResources.GetString(922926714), 0);
            Emitter.WritePoint3D(context, emitter.Offset, StringResources.GetString(922939241), 0);
            Emitter.WriteDouble(context, StringResources.GetString(922939257), emitter.Duration, 39);
            Emitter.WriteDouble(context, StringResources.GetString(922938246), emitter.Delay, 51);
            FeatureFlags.IsBinary();
            Emitter.WriteDouble(context, StringResources.GetString(922937997), emitter.Opacity, 50);
            Emitter.WriteDouble(context, StringResources.GetString(923149020), emitter.Rotation, 40);
            FeatureFlags.WriteOptionalDouble(context, StringResources.GetString(922938265), emitter.Speed, 41);
            Emitter.WriteText(StringResources.GetString(922926695), emitter.Label, context, 1);
            FeatureFlags.WriteOptionalInt32(StringResources.GetString(922938226), emitter.Flags, context, 71);
            FeatureFlags.WriteOptionalInt32(StringResources.GetString(922926675), emitter.Layer, context, 72);
            Emitter.WriteInt32(StringResources.GetString(922926653), emitter.Priority, context, 0);
            FeatureFlags.IsBinary();
        }
        if (FeatureFlags.SupportsVersion(FormatVersion.Release2000, context)) {
            // Each set bit of Key suppresses one field: 1 Scale, 2 Target, 4 Delay, 8 Opacity, 16
            // Speed, 32 Flags, 64 Layer, 128 Priority. For example, Key 33 (1 + 32) drops Scale
            // and Flags and keeps the rest. The first five checks sit inside non-binary blocks, so
            // in binary output those fields are absent whatever Key holds. Flags, Layer and
            // Priority follow Key in both forms.
            Emitter.WriteInt16(StringResources.GetString(922926632), emitter.Key, context, 0);
            if (!FeatureFlags.IsBinary()) {
                if ((emitter.Key & 1) == 0) {
                    Emitter.WriteDoubleCompact(context, StringResources.GetString(922938951), emitter.Scale, 30);
                }
                Emitter.WritePoint2D(context, emitter.Origin, StringResources.GetString(922926886), 10);
            }
            if (!FeatureFlags.IsBinary()) {
                if ((emitter.Key & 2) == 0) {
                    // Target is written relative to Origin's X and Y, so Origin must hold its
                    // final value when this runs.
                    Emitter.WriteRelativePoint(context, emitter.Target, emitter.Origin.X, emitter.Origin.Y, StringResources.GetString(922926714), 0);
                }
                Emitter.WriteVectorValue(StringResources.GetString(922939241), emitter.Offset, context, 0);
                Emitter.WriteDoubleValue(StringResources.GetString(922939257), emitter.Duration, context, 0);
            }
            if (!FeatureFlags.IsBinary()) {
                if ((emitter.Key & 4) == 0) {
                    Emitter.WriteDoubleCompact(context, StringResources.GetString(922938246), emitter.Delay, 51);
                }
                if ((emitter.Key & 8) == 0) {
                    FeatureFlags.WriteOptionalDoubleCompact(context, StringResources.GetString(922937997), emitter.Opacity, 50);
                }
                Emitter.WriteDoubleCompact(context, StringResources.GetString(923149020), emitter.Rotation, 40);
                if ((emitter.Key & 16) == 0) {
                    Emitter.WriteDoubleCompact(context, StringResources.GetString(922938265), emitter.Speed, 41);
                }
            }
            // When EnableSecondFlags is set, Speed is overwritten with 1 after the write above may
            // already have emitted it. The output then keeps the earlier value, while the emitter
            // object keeps 1.
            if (FlagSwitches.EnableSecondFlags) {
                emitter.Speed = 1d;
            }
            Emitter.WriteText(StringResources.GetString(922926695), emitter.Label, context, 1);
            if ((emitter.Key & 32) == 0) {
                Emitter.WriteInt32(StringResources.GetString(922938226), emitter.Flags, context, 71);
            }
            if ((emitter.Key & 64) == 0) {
                Emitter.WriteInt32(StringResources.GetString(922926675), emitter.Layer, context, 72);
            }
            if ((emitter.Key & 128) == 0) {
                Emitter.WriteInt32(StringResources.GetString(922926653), emitter.Priority, context, 0);
            }
            FeatureFlags.IsBinary();
        }
        Emitter.WriteSubclass(StringResources.GetString(922926616), context);
        FeatureFlags.IsBinary();
        // Code is added from Release2010 and Tag from Version2018. A Tag of 1 or less skips the
        // nested subclass. Inside it, a SegmentCount of 1 or less skips Symbol, SymbolHandle and
        // Stride. Example: Tag 2 with SegmentCount 1 writes the marker, End and SegmentCount only.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
            Emitter.WriteInt16(StringResources.GetString(922891860), emitter.Code, context, 0);
        }
        if (FeatureFlags.SupportsVersion(FormatVersion.Version2018, context)) {
            Emitter.WriteInt16(StringResources.GetString(922896368), emitter.Tag, context, 0);
            if (emitter.Tag > 1) {
                Emitter.WriteSubclass(StringResources.GetString(922926586), context);
                Emitter.WriteHandle(context, emitter.End, StringResources.GetString(922926570), 0, 340);
                Emitter.WriteInt32(StringResources.GetString(922926550), emitter.SegmentCount, context, 70);
                if (emitter.SegmentCount > 1) {
                    Emitter.WriteInt16(StringResources.GetString(922926523), emitter.Symbol, context, 0);
                    Emitter.WriteHandle(context, emitter.SymbolHandle, StringResources.GetString(922926495), 0, 0);
                    Emitter.WriteInt32(StringResources.GetString(922926474), emitter.Stride, context, 0);
                }
            }
        }
        // Name, Index, Mode, Caption and the Start handle are written for every version. Shape is
        // inserted from Release2007 and Variant from Release2010, in that order, between Mode and
        // Caption.
        Emitter.WriteText(StringResources.GetString(922926451), emitter.Name, context, 0);
        Emitter.WriteInt32(StringResources.GetString(922926441), emitter.Index, context, 0);
        Emitter.WriteInt16(StringResources.GetString(922892940), emitter.Mode, context, 70);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context)) {
            Emitter.WriteEnumValue(StringResources.GetString(922926422), emitter.Shape, context, 70);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
            Emitter.WriteInt16(StringResources.GetString(922926397), emitter.Variant, context, 0);
        }
        Emitter.WriteText(StringResources.GetString(922926370), emitter.Caption, context, 0);
        Emitter.WriteHandle(context, emitter.Start, StringResources.GetString(922938051), 5, 0);
        return Emitter.EndRecord(result);
    }
}
