/*
 * Serializes several kinds of object records through one shared pattern. Each public method copies
 * the write context, opens the record with Emitter.BeginRecord, takes its payload from one slot of
 * record.Entries.Key.Slots, writes one or more subclass markers and then its fields, and closes
 * with Emitter.EndRecord. The format version held in the context, tested through ServiceResolver
 * and FeatureFlags, decides which fields appear, so one method covers both older and newer
 * layouts. Some methods also assign payload fields when FeatureFlags.IsReading is true, deriving
 * them from values handled just before. Every label comes from StringResources by numeric key.
 */
using System;
using System.Runtime.InteropServices;
using System.Numerics;

internal sealed partial class RecordEncoder {
    /// <summary>
    /// Writes the Keyframe payload from the Omicron slot. The result handed to EndRecord starts at
    /// 0 and is never changed here, so the return value is whatever EndRecord makes of 0.
    /// </summary>
    public static int WriteMainRecord(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        // The copy holds the context as it stood before the record begins. BeginRecord receives
        // both this snapshot and the live context.
        WriteContext saved = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, record, name, objectType, saved, current);
        Keyframe keyframe = record.Entries.Key.Slots.Omicron;
        Emitter.WriteSubclassMarker(StringResources.GetString(922913173), context);
        // In the legacy layout each optional field is written only when its bit is set in the
        // record key: bit 1 Flags, bit 2 Time, bit 4 Index, bit 8 Value. For example, a key with
        // bits 1 and 8 set writes Flags and Value and skips Time and Index.
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, context)) {
            if (FeatureFlags.TestBit(record.Entries.Key, 1) != 0) {
                Emitter.WriteValueWithDefault(StringResources.GetString(922894074), (object)keyframe.Flags, context, StringResources.GetString(922894083), 70);
            }
            if (FeatureFlags.TestBit(record.Entries.Key, 2) != 0) {
                Emitter.WriteLegacyDouble(context, StringResources.GetString(922913152), keyframe.Time, 40);
            }
            if (FeatureFlags.TestBit(record.Entries.Key, 4) != 0) {
                Emitter.WriteLegacyInt16(StringResources.GetString(922913134), keyframe.Index, context, 75);
            }
            if (FeatureFlags.TestBit(record.Entries.Key, 8) != 0) {
                Emitter.WriteLegacyDouble(context, StringResources.GetString(922913117), keyframe.Value, 41);
            }
        }
        // In the newer layout Flags and Index are written without any bit test. Time, Value,
        // Thickness and Tension are written only when HasOptionalFields holds. Extrusion is always
        // written, and ReferenceCount is written from Release2004 on.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context)) {
            FeatureFlags.IsEnabled();
            FeatureFlags.WriteVersionedInt16(StringResources.GetString(922894074), keyframe.Flags, context, 70);
            FeatureFlags.WriteVersionedInt16(StringResources.GetString(922913134), keyframe.Index, context, 75);
            if (FeatureFlags.HasOptionalFields) {
                Emitter.WriteDouble(context, StringResources.GetString(922913152), keyframe.Time, 40);
                Emitter.WriteDouble(context, StringResources.GetString(922913117), keyframe.Value, 41);
                Emitter.WriteThickness(StringResources.GetString(922939257), keyframe.Thickness, context, 39);
                Emitter.WriteDouble(context, StringResources.GetString(922938951), keyframe.Tension, 0);
            }
            FeatureFlags.IsEnabled();
            Emitter.WriteExtrusion(StringResources.GetString(922939241), keyframe.Extrusion, context, 210);
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context)) {
                Emitter.WriteInt32(StringResources.GetString(922937778), keyframe.ReferenceCount, context, 0);
            }
        }
        // Owner and parent references are written only for versions that IsVersionBetween accepts
        // for the Release13 to Release2000 range.
        if (FeatureFlags.IsVersionBetween(FormatVersion.Release13, FormatVersion.Release2000, context)) {
            Emitter.WriteReference(context, keyframe.OwnerReference, StringResources.GetString(922913101), 4, 0);
            Emitter.WriteReference(context, keyframe.ParentReference, StringResources.GetString(922913082), 4, 0);
        }
        if (FeatureFlags.MatchesVersion(FormatVersion.Release2004, context)) {
            // The list length passed is ReferenceCount cast to int, the same value written above
            // for Release2004 and later.
            Emitter.WriteReferenceList(keyframe.References, StringResources.GetString(923258963), context, (int)keyframe.ReferenceCount, 3, 0);
        }
        // The link reference is written only when the version matches Release13, unlike
        // WriteLightSettings, which writes it for every version.
        if (FeatureFlags.MatchesVersion(FormatVersion.Release13, context)) {
            Emitter.WriteReference(context, keyframe.LinkReference, StringResources.GetString(922913064), 3, 0);
        }
        return Emitter.EndRecord(result);
    }

    /// <summary>
    /// Writes the ChannelTransform payload from the Kappa slot. It starts with two subclass
    /// markers, and the first one is the same key that WriteShortRecord uses.
    /// </summary>
    public static int WriteSecondaryRecord(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        WriteContext saved = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, record, name, objectType, saved, current);
        ChannelTransform transform = record.Entries.Key.Slots.Kappa;
        Emitter.WriteSubclassMarker(StringResources.GetString(922913051), context);
        Emitter.WriteSubclassMarker(StringResources.GetString(922913034), context);
        // Legacy layout: the pivot point is always written first, then optional fields gated by
        // key bits: 1 Rotation, 2 Skew, 4 Angle, 8 Code.
        if (ServiceResolver.IsAtMost(FormatVersion.Release13, context)) {
            Emitter.WriteLegacyPoint(context, transform.Pivot, StringResources.GetString(922913015), 10);
            if (FeatureFlags.TestBit(record.Entries.Key, 1) != 0) {
                Emitter.WriteLegacyDouble(context, StringResources.GetString(922913152), transform.Rotation, 40);
            }
            if (FeatureFlags.TestBit(record.Entries.Key, 2) != 0) {
                Emitter.WriteLegacyDouble(context, StringResources.GetString(922913117), transform.Skew, 41);
            }
            if (FeatureFlags.TestBit(record.Entries.Key, 4) != 0) {
                Emitter.WriteLegacyDouble(context, StringResources.GetString(922913003), transform.Angle, 50);
            }
            if (FeatureFlags.TestBit(record.Entries.Key, 8) != 0) {
                Emitter.WriteInt16(StringResources.GetString(922894074), transform.Code, context, 70);
            }
        }
        // Newer layout: Code is written before Pivot, the reverse of the legacy order. Rotation
        // and Skew follow only when HasLegacyAngles holds and Code is nonzero.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context)) {
            Emitter.WriteInt16(StringResources.GetString(922894074), transform.Code, context, 0);
            Emitter.WritePoint(context, transform.Pivot, StringResources.GetString(922913015), 10);
            if (FeatureFlags.HasLegacyAngles && transform.Code != 0) {
                Emitter.WriteDouble(context, StringResources.GetString(922913152), transform.Rotation, 40);
                Emitter.WriteDouble(context, StringResources.GetString(922913117), transform.Skew, 41);
            }
            // When reading, a negative Rotation is used as a flag. Its absolute value becomes both
            // Rotation and Skew, and no separate Skew is read. For example, -2.5 yields Rotation
            // 2.5 and Skew 2.5. A value of zero or more reads Skew normally.
            if (FeatureFlags.IsReading) {
                ServiceResolver.ReadRangedDouble(ref transform.Rotation, 40, context);
                if (!(transform.Rotation < 0.0)) {
                    ServiceResolver.ReadRangedDouble(ref transform.Skew, 41, context);
                }
                else {
                    transform.Rotation = 0.0 - transform.Rotation;
                    transform.Skew = transform.Rotation;
                }
            }
            _ = FeatureFlags.IsWriting;
            // When IsEnabled is true, Width is written only for a nonzero Code. Otherwise Width is
            // always written.
            if (FeatureFlags.IsEnabled()) {
                if (transform.Code != 0) {
                    Emitter.WriteDouble(context, StringResources.GetString(922912985), transform.Width, 42);
                }
            }
            else {
                Emitter.WriteDouble(context, StringResources.GetString(922912985), transform.Width, 42);
            }
            // Layer is written only from Release2010 on.
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context)) {
                Emitter.WriteInt32(StringResources.GetString(922910511), transform.Layer, context, 91);
            }
            // Angle comes last in this layout and only when IsEnabled is false.
            if (!FeatureFlags.IsEnabled()) {
                Emitter.WriteDouble(context, StringResources.GetString(922913003), transform.Angle, 50);
            }
        }
        return Emitter.EndRecord(result);
    }

    /// <summary>
    /// Writes the Cursor2 payload from the Lambda slot: code, then position, with no version
    /// checks.
    /// </summary>
    public static int WriteShortRecord(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        WriteContext saved = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, record, name, objectType, saved, current);
        Cursor2 cursor = record.Entries.Key.Slots.Lambda;
        Emitter.WriteSubclassMarker(StringResources.GetString(922913051), context);
        Emitter.WriteSubclassMarker(StringResources.GetString(922912973), context);
        Emitter.WriteInt16(StringResources.GetString(922894074), cursor.Code, context, 0);
        Emitter.WritePoint(context, cursor.Position, StringResources.GetString(922913015), 10);
        FeatureFlags.IsEnabled();
        return Emitter.EndRecord(result);
    }

    /// <summary>
    /// Writes the MotionData payload from the Holds slot in a fixed order: three points (position,
    /// rotation, extrusion), then speed, acceleration and damping.
    /// </summary>
    public static int WriteLimitFields(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        WriteContext saved = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, record, name, objectType, saved, current);
        MotionData motion = record.Entries.Key.Slots.Holds;
        Emitter.WriteSubclassMarker(StringResources.GetString(922912946), context);
        Emitter.WritePoint(context, motion.Position, StringResources.GetString(923214571), 10);
        Emitter.WritePoint(context, motion.Rotation, StringResources.GetString(922912928), 1);
        Emitter.WritePoint(context, motion.Extrusion, StringResources.GetString(922939241), 210);
        Emitter.WriteDouble(context, StringResources.GetString(922912914), motion.Speed, 40);
        Emitter.WriteDouble(context, StringResources.GetString(922937908), motion.Acceleration, 41);
        Emitter.WriteDouble(context, StringResources.GetString(922937890), motion.Damping, 42);
        return Emitter.EndRecord(result);
    }

    /// <summary>
    /// Writes the CharPair payload from the Pi slot. The reference fields follow the same version
    /// rules as in WriteMainRecord.
    /// </summary>
    public static int WriteLightSettings(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        WriteContext saved = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, record, name, objectType, saved, current);
        CharPair charPair = record.Entries.Key.Slots.Pi;
        Emitter.WriteSubclassMarker(StringResources.GetString(922912897), context);
        // Marker is set to 1 before any field is written when IsEnabled is false. Marker itself is
        // not emitted in this method.
        if (!FeatureFlags.IsEnabled()) {
            charPair.Marker = '\u0001';
        }
        Emitter.WriteInt16(StringResources.GetString(922913134), charPair.FirstChar, context, 75);
        Emitter.WriteInt16(StringResources.GetString(922894074), charPair.SecondChar, context, 0);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context)) {
            // ReferenceCount is written from Release2004 on and is also the length passed to the
            // reference list below.
            Emitter.WriteInt32(StringResources.GetString(922937778), charPair.ReferenceCount, context, 0);
        }
        if (FeatureFlags.IsVersionBetween(FormatVersion.Release13, FormatVersion.Release2000, context)) {
            Emitter.WriteReference(context, charPair.OwnerReference, StringResources.GetString(922913101), 4, 0);
            Emitter.WriteReference(context, charPair.ParentReference, StringResources.GetString(922913082), 4, 0);
        }
        if (FeatureFlags.MatchesVersion(FormatVersion.Release2004, context)) {
            Emitter.WriteReferenceList(charPair.References, StringResources.GetString(923258963), context, (int)charPair.ReferenceCount, 3, 0);
        }
        // The link reference is written for every version here.
        Emitter.WriteReference(context, charPair.LinkReference, StringResources.GetString(922913064), 3, 0);
        return Emitter.EndRecord(result);
    }

    /// <summary>
    /// Writes the Sprite payload from the Trims slot, including a two-level nested array of frames
    /// and samples.
    /// </summary>
    public static int WriteSegments(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        WriteContext saved = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, record, name, objectType, saved, current);
        Sprite sprite = record.Entries.Key.Slots.Trims;
        Emitter.WriteSubclassMarker(StringResources.GetString(922912876), context);
        FeatureFlags.IsEnabled();
        Emitter.WriteDouble(context, StringResources.GetString(922938009), sprite.Opacity, 40);
        Emitter.WriteInt16(StringResources.GetString(922912860), sprite.Layer, context, 70);
        Emitter.WriteRawPoint(context, sprite.Min, StringResources.GetString(922912840), 10);
        Emitter.WriteRawPoint(context, sprite.Max, StringResources.GetString(922939241), 210);
        // Width, Mask and Stride are written as scalars before any array. Stride is the number of
        // outer frames and Mask is the number of samples per frame, so a reader knows both sizes
        // before the array blocks.
        Emitter.WriteCount(StringResources.GetString(922892940), sprite.Width, context, 71);
        Emitter.WriteInt16(StringResources.GetString(922937874), sprite.Mask, context, 73);
        Emitter.WriteCount(StringResources.GetString(922912823), sprite.Stride, context, 72);
        // With Stride 0 no frame array block is written at all. Otherwise the loop reads
        // Frames2[0] through Frames2[Stride - 1], so Frames2 needs at least Stride entries.
        if (sprite.Stride > 0) {
            Emitter.BeginArray(StringResources.GetString(922943061), (object)sprite.Stride, context);
            for (int i = 0; i < sprite.Stride; i++) {
                Emitter.BeginItem(context);
                Emitter.WriteVector(StringResources.GetString(923258963), sprite.Frames2[i].Origin, context, 11);
                Emitter.WriteVector(StringResources.GetString(922912807), sprite.Frames2[i].AxisX, context, 12);
                Emitter.WriteVector(StringResources.GetString(922912784), sprite.Frames2[i].AxisY, context, 13);
                // Each frame carries its own inner sample array of Mask entries. For example,
                // Stride 2 and Mask 3 produce two frame items, each holding three sample items, so
                // six sample entries in all.
                if (sprite.Mask > ((ushort)0)) {
                    Emitter.BeginArray(StringResources.GetString(922943073), (object)sprite.Mask, context);
                    for (int j = 0; j < sprite.Mask; j++) {
                        Emitter.BeginItem(context);
                        Emitter.WriteByte(StringResources.GetString(922912762), sprite.Frames2[i].Samples[j].FirstCount, context, 74);
                        // Each double array takes its length from the byte count written just
                        // before it, so FirstValues needs at least FirstCount elements. The same
                        // holds for SecondValues and SecondCount.
                        Emitter.WriteDoubleArray(context, sprite.Frames2[i].Samples[j].FirstValues, StringResources.GetString(922912743), (int)sprite.Frames2[i].Samples[j].FirstCount, 41);
                        Emitter.WriteByte(StringResources.GetString(922912728), sprite.Frames2[i].Samples[j].SecondCount, context, 75);
                        Emitter.WriteDoubleArray(context, sprite.Frames2[i].Samples[j].SecondValues, StringResources.GetString(922912704), (int)sprite.Frames2[i].Samples[j].SecondCount, 42);
                        Emitter.EndItem(context);
                    }
                    Emitter.EndArray(StringResources.GetString(922943073), context);
                }
                Emitter.EndItem(context);
            }
            Emitter.EndArray(StringResources.GetString(922943061), context);
        }
        // The clip reference is written after the arrays whether they were empty or not.
        Emitter.WriteReference(context, sprite.Clip, StringResources.GetString(922912684), 5, 0);
        return Emitter.EndRecord(result);
    }

    /// <summary>
    /// Writes the Interval payload from the Range slot as two points, start then end, both passed
    /// the same numeric code 10.
    /// </summary>
    public static int WriteTimingFields(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        WriteContext saved = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, record, name, objectType, saved, current);
        Interval interval = record.Entries.Key.Slots.Range;
        Emitter.WriteSubclassMarker(StringResources.GetString(922912667), context);
        Emitter.WritePoint(context, interval.Start, StringResources.GetString(922913015), 10);
        Emitter.WritePoint(context, interval.End, StringResources.GetString(922912651), 10);
        return Emitter.EndRecord(result);
    }

    /// <summary>
    /// Writes the FontFile2 payload from the Shifts slot. MinorVersion is written first, and its
    /// lowest bit chooses between two field layouts.
    /// </summary>
    public static int WriteFlagsRecord(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType) {
        int result = 0;
        WriteContext saved = new WriteContext(context);
        WriteContext current = context;
        Emitter.BeginRecord(context, record, name, objectType, saved, current);
        FontFile2 fontData = record.Entries.Key.Slots.Shifts;
        Emitter.WriteSubclassMarker(StringResources.GetString(922912638), context);
        Emitter.WriteInt32(StringResources.GetString(922912621), (int)fontData.MinorVersion, context, 0);
        // Before Release2013 FileSize is not stored. When reading, it is derived from
        // MinorVersion: 1 gives 8, 2 gives 9, and any other value leaves FileSize as it was.
        if (ServiceResolver.IsBefore(FormatVersion.Release2013, context)) {
            if (FeatureFlags.IsReading) {
                ushort version = fontData.MinorVersion;
                if (version == 1) {
                    fontData.FileSize = 8u;
                }
                else if (version == 2) {
                    fontData.FileSize = 9u;
                }
            }
        }
        // From Release2013 on, FileSize and TableCount are written explicitly instead of being
        // derived.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, context)) {
            Emitter.WriteInt32(StringResources.GetString(922912606), fontData.FileSize, context, 0);
            Emitter.WriteInt32(StringResources.GetString(922912588), fontData.TableCount, context, 0);
        }
        FeatureFlags.IsEnabled();
        Emitter.WriteInt32(StringResources.GetString(922912572), (int)fontData.Reserved, context, 71);
        // Odd MinorVersion values, such as 1 or 3, take this branch and write the flags, scale,
        // offset and weight and glyph data. Even values take the branch below.
        if ((fontData.MinorVersion & 1) != 0) {
            Emitter.WriteFlag(StringResources.GetString(922912559), fontData.Hinted, context, 0);
            Emitter.WriteFlag(StringResources.GetString(922912544), fontData.Kind, context, 0);
            Emitter.WriteFlag(StringResources.GetString(922912529), fontData.Mode, context, 0);
            Emitter.WriteDouble(context, StringResources.GetString(922912514), fontData.Scale, 0);
            Emitter.WriteDouble(context, StringResources.GetString(922912499), fontData.Offset, 0);
            // Checksum is later used as the length of the Weights array, and Revision as the glyph
            // count.
            Emitter.WriteInt32(StringResources.GetString(922912484), fontData.Checksum, context, 72);
            Emitter.WriteInt32(StringResources.GetString(922912468), fontData.Revision, context, 73);
            Emitter.WriteFlag(StringResources.GetString(922912449), fontData.Code, context, 0);
            FeatureFlags.IsEnabled();
            if (FeatureFlags.IsReading) {
                // When reading, MajorVersion is packed from the four flags as 8 + Kind + Mode*2 +
                // Hinted*4 + Code*16. For example, Kind 1, Mode 1, Hinted 0 and Code 1 give 8 + 1
                // + 2 + 0 + 16 = 27.
                fontData.MajorVersion = (ushort)(8 + fontData.Kind + (fontData.Mode << 1) + (fontData.Hinted << 2) + (fontData.Code << 4));
            }
            Emitter.WriteDoubleArray(context, fontData.Weights, StringResources.GetString(922912434), (int)fontData.Checksum, 40);
            // The glyph array block is skipped when Revision is zero or Glyphs is null. Otherwise
            // Glyphs[0] through Glyphs[Revision - 1] are written.
            if (fontData.Revision > ((byte)0) && fontData.Glyphs != null) {
                Emitter.BeginArray(StringResources.GetString(922942982), (object)fontData.Revision, context);
                for (int i = 0; i < fontData.Revision; i++) {
                    Emitter.BeginItem(context);
                    Emitter.WriteCoordinates(context, fontData.Glyphs[i].X, fontData.Glyphs[i].Y, fontData.Glyphs[i].Z, 10);
                    // When Code is 0 a glyph's weight is not written and is reset to 0.0 in the
                    // payload.
                    if (fontData.Code == 0) {
                        fontData.Glyphs[i].Weight = 0.0;
                    }
                    else {
                        Emitter.WriteOptionalDouble(StringResources.GetString(922912422), fontData.Glyphs[i].Weight, context, 41);
                    }
                    Emitter.EndItem(context);
                }
                Emitter.EndArray(StringResources.GetString(922942982), context);
            }
        }
        else {
            // On the even branch, reading sets MajorVersion from FileSize and sets both Scale and
            // Offset to 1E-07, since this layout does not carry them.
            if (FeatureFlags.IsReading) {
                fontData.MajorVersion = (ushort)(40 + (ushort)((fontData.FileSize & 18446744073709551610ul) << 7));
                fontData.Scale = 1E-07;
                fontData.Offset = 1E-07;
            }
            FeatureFlags.IsEnabled();
            Emitter.WriteDouble(context, StringResources.GetString(922912414), fontData.Timestamp, 44);
            Emitter.WritePoint(context, fontData.Origin, StringResources.GetString(922912400), 12);
            Emitter.WritePoint(context, fontData.Limit, StringResources.GetString(922912382), 13);
            // Alignment is written before the point array and is also the element count passed to
            // WritePointArray.
            Emitter.WriteInt32(StringResources.GetString(922912364), (int)fontData.Alignment, context, 0);
            Emitter.WritePointArray(StringResources.GetString(922912346), fontData.Points, fontData.Alignment, context, 11);
        }
        return Emitter.EndRecord(result);
    }
}
