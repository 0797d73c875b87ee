internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Writes the emitter stored in the record's Delta slot. The field layout depends on the format
    /// version checks, and in newer layouts on bits of the emitter's Key. It returns 0 when the
    /// whole record is written. It returns 64 as soon as Code or Variant fails its limit check, and
    /// that field is reset to '\0' first.
    /// </summary>
    public static int EncodeMainRecord(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType type)
    {
        // Nothing in this method changes status, so the final report always receives 0.
        int status = 0;
        // buffer is a fresh context that goes to both the preamble and the final report. target is
        // the same object as context, so writes through either one land in the same place.
        WriteContext buffer = new WriteContext();
        WriteContext target = context;
        // The preamble runs before any field is written. It receives the same context, buffer and
        // target that ReportIfDiagnostic gets near the end.
        BlockEncoder.ProcessWithPreamble(context, buffer, target, record, name);
        // Every later field is read from this emitter. The method also assigns Speed, Code and
        // Variant on it when a Key bit is set or a limit check fails.
        ParticleEmitter emitter = record.Entries.Key.Slots.Delta;
        CodeTables.IsBelowLimit(FormatVersion.Release13, context);
        // In the Release13 to Release14 range, fields are written in a fixed sequence with no Key
        // mask. Only Scale and Origin depend on IsSuppressed.
        if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, context))
        {
            if (!FeatureFlags.IsSuppressed())
            {
                BlockEncoder.WriteDoubleAlt(context, emitter.Scale, StringResources.GetString(922894092), 30);
                BlockEncoder.WritePair(context, emitter.Origin, 10);
            }
            BlockEncoder.WritePair(context, emitter.Target, 0);
            BlockEncoder.WriteTriple(context, emitter.Offset, 0);
            BlockEncoder.WriteRealValue(context, emitter.Duration, StringResources.GetString(922894092), 39);
            BlockEncoder.WriteRealValue(context, emitter.Delay, StringResources.GetString(922894092), 51);
            FeatureFlags.IsSuppressed();
            BlockEncoder.WriteRealValue(context, emitter.Opacity, StringResources.GetString(922894092), 50);
            BlockEncoder.WriteDoubleAlt(context, emitter.Rotation, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteRealValueOffset(context, emitter.Speed, StringResources.GetString(922894092), 41);
            BlockEncoder.WriteStringTo(context, emitter.Label, target, 1);
            BlockEncoder.WriteShortField(context, emitter.Flags, StringResources.GetString(922894110), 71);
            BlockEncoder.WriteShortField(context, emitter.Layer, StringResources.GetString(922894110), 72);
            BlockEncoder.WriteUInt16Alt(context, emitter.Priority, StringResources.GetString(922894110), 72);
            FeatureFlags.IsSuppressed();
        }
        // From Release2000, the Key byte is written first, and each low bit set in it drops one
        // later field. For example, Key = 5 has bits 1 and 4 set. Scale and Delay are skipped,
        // while Origin, Target, Opacity, Rotation and Speed are still written, unless IsSuppressed
        // turns off their groups.
        if (FeatureFlags.IsAtLeast(FormatVersion.Release2000, context))
        {
            BlockEncoder.WriteChar(context, emitter.Key, StringResources.GetString(922894083), 0);
            if (!FeatureFlags.IsSuppressed())
            {
                if ((emitter.Key & 1) == 0)
                {
                    BlockEncoder.WriteDouble(context, emitter.Scale, StringResources.GetString(922927708), 30);
                }
                BlockEncoder.WritePair(context, emitter.Origin, 10);
            }
            if (!FeatureFlags.IsSuppressed())
            {
                if ((emitter.Key & 2) == 0)
                {
                    // Target is written through ComparePairs against Origin's X and Y rather than
                    // as an absolute pair. Origin therefore has to hold its final value at this
                    // point.
                    BlockEncoder.ComparePairs(context, emitter.Target, emitter.Origin.X, emitter.Origin.Y, 0);
                }
                BlockEncoder.WriteTripleRecord(context, emitter.Offset, 0);
                BlockEncoder.LogObjectWithLevel(context, emitter.Duration, StringResources.GetString(922927592), 0);
            }
            if (!FeatureFlags.IsSuppressed())
            {
                if ((emitter.Key & 4) == 0)
                {
                    BlockEncoder.WriteDouble(context, emitter.Delay, StringResources.GetString(922927708), 0);
                }
                if ((emitter.Key & 8) == 0)
                {
                    BlockEncoder.WriteDouble(context, emitter.Opacity, StringResources.GetString(922927708), 0);
                }
                BlockEncoder.WriteDouble(context, emitter.Rotation, StringResources.GetString(922927708), 0);
                // Bit 16 drops Speed from the output. Instead, the emitter's Speed is set to 1, so
                // the in-memory value changes even though nothing is written.
                if ((emitter.Key & 16) == 0)
                {
                    BlockEncoder.WriteDouble(context, emitter.Speed, StringResources.GetString(922927708), 0);
                }
                else
                {
                    emitter.Speed = 1;
                }
            }
            BlockEncoder.WriteStringTo(context, emitter.Label, target, 1);
            // Bits 32, 64 and 128 gate Flags, Layer and Priority. These three fields sit outside
            // any IsSuppressed check, so only the Key decides them.
            if ((emitter.Key & 32) == 0)
            {
                BlockEncoder.WriteUInt16Alt(context, emitter.Flags, StringResources.GetString(922894110), 71);
            }
            if ((emitter.Key & 64) == 0)
            {
                BlockEncoder.WriteUInt16Alt(context, emitter.Layer, StringResources.GetString(922894110), 72);
            }
            if ((emitter.Key & 128) == 0)
            {
                BlockEncoder.WriteUInt16Alt(context, emitter.Priority, StringResources.GetString(922894110), 0);
            }
            FeatureFlags.IsSuppressed();
        }
        FeatureFlags.IsSuppressed();
        // From Release2010, Code is written and then checked against 10. On a nonzero ExceedsLimit
        // result, the method returns 64. Name, Index, Caption, the report and the Start record are
        // then never written.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            BlockEncoder.WriteChar(context, emitter.Code, StringResources.GetString(922894083), 0);
            if (FeatureFlags.ExceedsLimit(emitter.Code, 10) != 0)
            {
                emitter.Code = '\0';
                return 64;
            }
        }
        if (FeatureFlags.IsAtLeast(FormatVersion.Version2018, context))
        {
            // Tag is passed by ref, and its value after this call decides what follows. End and
            // LinkCount are written only when Tag is above 1. Symbol, LinkRecord and Stride are
            // written only when LinkCount is also above 1.
            ServiceResolver.ReadCharValue(context, ref emitter.Tag, 0);
            if (emitter.Tag > 1)
            {
                BlockEncoder.WriteRecordForward(context, emitter.End, StringResources.GetString(922926570), 0, 340);
                BlockEncoder.WriteUInt16Alt(context, emitter.LinkCount, StringResources.GetString(922894110), 70);
                if (emitter.LinkCount > 1)
                {
                    BlockEncoder.WriteChar(context, emitter.Symbol, StringResources.GetString(922894083), 0);
                    BlockEncoder.WriteRecordForward(context, emitter.LinkRecord, StringResources.GetString(922926495), 0, 0);
                    BlockEncoder.WriteUInt16Alt(context, emitter.Stride, StringResources.GetString(922894110), 0);
                }
            }
        }
        // Name, Index and Mode are written for every format version, after all the
        // version-specific groups.
        BlockEncoder.WriteStringTo(context, emitter.Name, target, 0);
        BlockEncoder.WriteUInt16Alt(context, emitter.Index, StringResources.GetString(922894110), 0);
        BlockEncoder.WriteChar(context, emitter.Mode, StringResources.GetString(922894083), 70);
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
        {
            BlockEncoder.WriteCharAlt(context, emitter.Shape, StringResources.GetString(922894101), 70);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
        {
            BlockEncoder.WriteChar(context, emitter.Variant, StringResources.GetString(922894083), 0);
            // Variant gets the same limit check against 10 as Code. A failure resets it and
            // returns 64, so Caption, the report and Start are skipped.
            if (FeatureFlags.ExceedsLimit(emitter.Variant, 10) != 0)
            {
                emitter.Variant = '\0';
                return 64;
            }
        }
        BlockEncoder.WriteStringTo(context, emitter.Caption, target, 0);
        // The report is written before the Start record, so Start follows it in the output.
        BlockEncoder.ReportIfDiagnostic(context, buffer, target, record, font, status);
        BlockEncoder.WriteRecordForward(context, emitter.Start, StringResources.GetString(922938051), 5, 0);
        return 0;
    }

    /// <summary>
    /// Writes the curve held in the record's Matrices slot. Degree works as a bit mask that chooses
    /// which optional scalars and arrays appear. The method returns 64 when Count is too large and
    /// 0 otherwise.
    /// </summary>
    public static int EncodeArrayBlock(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType type)
    {
        int status = 0;
        WriteContext buffer = new WriteContext();
        WriteContext target = context;
        BlockEncoder.ProcessWithPreamble(context, buffer, target, record, name);
        Curve2 curve = record.Entries.Key.Slots.Matrices;
        // OptionOne picks what leads the record. When it is set, Count is written here, Degree is
        // not, and the whole point section further down is skipped. Degree still gates the
        // optional fields in both cases.
        if (FlagSwitches.OptionOne)
        {
            BlockEncoder.WriteUInt32Alt(context, curve.Count, StringResources.GetString(922894101), 90);
        }
        else
        {
            BlockEncoder.WriteUInt16Alt(context, curve.Degree, StringResources.GetString(922894110), 70);
        }
        // The bit mapping is: 4 gives Tension (43), 8 gives Bias (38), 2 gives Tension (39), and 1
        // gives Offset (210). For example, Degree = 33 (bits 1 and 32) writes only Offset here,
        // and Total further down.
        if ((curve.Degree & 4) != 0)
        {
            BlockEncoder.WriteDoubleAlt(context, curve.Tension, StringResources.GetString(922894092), 43);
        }
        if ((curve.Degree & 8) != 0)
        {
            BlockEncoder.WriteDoubleAlt(context, curve.Bias, StringResources.GetString(922894092), 38);
        }
        if ((curve.Degree & 2) != 0)
        {
            BlockEncoder.WriteDoubleAlt(context, curve.Tension, StringResources.GetString(922894092), 39);
        }
        if ((curve.Degree & 1) != 0)
        {
            BlockEncoder.WriteTriple(context, curve.Offset, 210);
        }
        // Without OptionOne, Count comes after the optional scalars. If ExceedsLimit against 20000
        // is nonzero, Count is reset to 0 and the method returns 64 before any points are written.
        if (!FlagSwitches.OptionOne)
        {
            BlockEncoder.WriteUInt32Alt(context, curve.Count, StringResources.GetString(922894101), 90);
            if (FeatureFlags.ExceedsLimit(curve.Count, 20000) != 0)
            {
                curve.Count = 0;
                return 64;
            }
        }
        // Bit 16 writes Resolution and bit 32 writes Total. Bit 1024 writes Order, but only from
        // Release2010. These counts later size the bulge array, the index array and the width
        // loop.
        if ((curve.Degree & 16) != 0)
        {
            BlockEncoder.WriteUInt32Alt(context, curve.Resolution, StringResources.GetString(922894101), 0);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context) && (curve.Degree & 1024) != 0)
        {
            BlockEncoder.WriteUInt32Alt(context, curve.Order, StringResources.GetString(922894101), 0);
        }
        if ((curve.Degree & 32) != 0)
        {
            BlockEncoder.WriteUInt32Alt(context, curve.Total, StringResources.GetString(922894101), 0);
        }
        if (!FlagSwitches.OptionOne)
        {
            // A second cap applies unless Log2.FeatureFlag45 is set: a Count above 20000 is reset
            // and returns 64.
            if (!Log2.FeatureFlag45 && curve.Count > 20000)
            {
                curve.Count = 0;
                return 64;
            }
            // In the Release13 to Release14 range, every glyph is written as an absolute pair with
            // code 10.
            if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
            {
                for (int i = 0; i < curve.Count; i++)
                {
                    BlockEncoder.WritePair(context, curve.Glyphs[i], 10);
                }
            }
            // From Release2000, only the first glyph is absolute. Each later glyph goes through
            // ComparePairs against the previous one. For example, with glyphs (1,1) and (3,4), the
            // second is compared with X=1, Y=1. A Count of 0 writes no points.
            if (FeatureFlags.IsAtLeast(FormatVersion.Release2000, context))
            {
                if (curve.Count != 0)
                {
                    BlockEncoder.WritePair(context, curve.Glyphs[0], 10);
                }
                for (int index = 1; index < curve.Count; index++)
                {
                    BlockEncoder.ComparePairs(context, curve.Glyphs[index], curve.Glyphs[index - 1].X, curve.Glyphs[index - 1].Y, 10);
                }
            }
            // Bulges are written only when the array exists and Resolution is nonzero. Resolution
            // is passed as the element count, and the array is boxed into an object array first.
            if (curve.Bulges != null && curve.Resolution != 0)
            {
                BlockEncoder.WriteObjectArray(context, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<object>(curve.Bulges)), StringResources.GetString(922894092), (int)curve.Resolution, 42);
            }
            if (FeatureFlags.IsAtLeast(FormatVersion.Release2010, context))
            {
                // Indices are written only when the array exists and the target is Release2010
                // or later.
                if (curve.Indices != null)
                {
                    BlockEncoder.WriteObjectArray(context, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<object>(curve.Indices)), StringResources.GetString(922894101), (int)curve.Order, 91);
                }
            }
            // Total pairs of start and end widths are written from Stops. Stops must therefore
            // hold at least Total entries.
            for (int i = 0; i < curve.Total; i++)
            {
                BlockEncoder.WriteDoubleField(context, curve.Stops[i].StartWidth, StringResources.GetString(922894092), 40);
                BlockEncoder.WriteDoubleField(context, curve.Stops[i].EndWidth, StringResources.GetString(922894092), 41);
            }
        }
        BlockEncoder.ReportIfDiagnostic(context, buffer, target, record, font, status);
        return 0;
    }

    /// <summary>
    /// Writes the record's SectionTable slot. The output holds optional chunk data, a scalar
    /// header, a counted list of layers, an optional marker block, and a counted segment handle
    /// array. Each layer carries either edge commands or a vertex list. table.Flags is used as the
    /// layer count. Every count is capped at 10000, and the first failure resets that count and
    /// returns 64.
    /// </summary>
    public static int EncodeSectionTable(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType type)
    {
        int status = 0;
        WriteContext buffer = new WriteContext();
        WriteContext target = context;
        BlockEncoder.ProcessWithPreamble(context, buffer, target, record, name);
        SectionTableData table = record.Entries.Key.Slots.SectionTable;
        // Chunks are serialized only without OptionOne and from Release2004. Their result is ORed
        // into status, which is the only value the final report receives from this method.
        if (!FlagSwitches.OptionOne && ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
        {
            status |= SerializeChunks(context, target, record, table);
        }
        if (!FeatureFlags.IsSuppressed())
        {
            BlockEncoder.WriteDoubleAlt(context, table.Scale, StringResources.GetString(922894092), 30);
        }
        // NormalizeBefore and NormalizeAfter normalize Bounds before or after it is written. With
        // only NormalizeAfter set, the written Bounds are unnormalized while the table ends up
        // normalized.
        if (FeatureFlags.NormalizeBefore)
        {
            PrimitiveReader.Normalize(table.Bounds);
        }
        BlockEncoder.WriteTriple(context, table.Bounds, 210);
        if (FeatureFlags.NormalizeAfter)
        {
            PrimitiveReader.Normalize(table.Bounds);
        }
        if (!FeatureFlags.IsSuppressed())
        {
            BlockEncoder.WriteStringTo(context, table.Author, target, 2);
        }
        BlockEncoder.WriteCharAlt(context, table.Locale, StringResources.GetString(923160805), 70);
        BlockEncoder.WriteCharAlt(context, table.Associative, StringResources.GetString(923160805), 71);
        // Flags is written before its limit check against 10000. A failing count is therefore
        // already in the output when it is reset to 0 and 64 is returned.
        BlockEncoder.WriteUInt32Alt(context, table.Flags, StringResources.GetString(922894101), 91);
        if (FeatureFlags.ExceedsLimit(table.Flags, 10000) != 0)
        {
            table.Flags = 0;
            return 64;
        }
        for (int i = 0; i < table.Flags; i++)
        {
            BlockEncoder.WriteObjectAlt2(context, table.Layers[i].Flags, StringResources.GetString(922894101), 92);
            // Bit 2 of a layer's Flags chooses the layout. When it is clear, the layer holds
            // VertexCount edge commands. When it is set, the layer holds a plain vertex list with
            // optional bulges.
            if ((table.Layers[i].Flags & 2u) == 0)
            {
                BlockEncoder.WriteUInt32Alt(context, table.Layers[i].VertexCount, StringResources.GetString(922894101), 93);
                if (table.Layers[i].VertexCount > 10000)
                {
                    table.Layers[i].VertexCount = 0;
                    return 64;
                }
                for (int j = 0; j < table.Layers[i].VertexCount; j++)
                {
                    // The opcode is written before the switch, so an unrecognised opcode is in the
                    // output when it is reset to '\0' and 64 is returned.
                    FeatureFlags.WriteCode(context, table.Layers[i].Commands[j].Opcode, StringResources.GetString(922894083), 72);
                    // Opcode 1 writes two points (10, 11). Opcode 2 writes a center, radius, start
                    // and end angles, and direction. Opcode 3 writes a center, major axis, axis
                    // ratio, angles and direction. Opcode 4 writes spline data.
                    switch (table.Layers[i].Commands[j].Opcode)
                    {
                        case '\u0001':
                            FeatureFlags.WritePoint(table.Layers[i].Commands[j].ParamA, context, 10);
                            FeatureFlags.WritePoint(table.Layers[i].Commands[j].ParamB, context, 11);
                            break;
                        case '\u0002':
                            FeatureFlags.WritePoint(table.Layers[i].Commands[j].ParamC, context, 10);
                            BlockEncoder.WriteDoubleField(context, table.Layers[i].Commands[j].Radius, StringResources.GetString(922894092), 40);
                            BlockEncoder.WriteDoubleField(context, table.Layers[i].Commands[j].StartAngle, StringResources.GetString(922894092), 50);
                            BlockEncoder.WriteDoubleField(context, table.Layers[i].Commands[j].EndAngle, StringResources.GetString(922894092), 51);
                            BlockEncoder.WriteObjectField(context, table.Layers[i].Commands[j].IsCounterClockwise, StringResources.GetString(923160805), 73);
                            break;
                        case '\u0003':
                            FeatureFlags.WritePoint(table.Layers[i].Commands[j].ParamC, context, 10);
                            FeatureFlags.WritePoint(table.Layers[i].Commands[j].MajorAxis, context, 11);
                            BlockEncoder.WriteDoubleField(context, table.Layers[i].Commands[j].AxisRatio, StringResources.GetString(922894092), 40);
                            BlockEncoder.WriteDoubleField(context, table.Layers[i].Commands[j].StartAngle, StringResources.GetString(922894092), 50);
                            BlockEncoder.WriteDoubleField(context, table.Layers[i].Commands[j].EndAngle, StringResources.GetString(922894092), 51);
                            BlockEncoder.WriteObjectField(context, table.Layers[i].Commands[j].IsCounterClockwise, StringResources.GetString(923160805), 73);
                            break;
                        case '\u0004':
                            BlockEncoder.WriteObjectAlt2(context, table.Layers[i].Commands[j].SplineDegree, StringResources.GetString(922894101), 94);
                            BlockEncoder.WriteObjectField(context, table.Layers[i].Commands[j].IsRational, StringResources.GetString(923160805), 73);
                            BlockEncoder.WriteObjectField(context, table.Layers[i].Commands[j].IsPeriodic, StringResources.GetString(923160805), 74);
                            BlockEncoder.WriteObjectAlt2(context, table.Layers[i].Commands[j].KnotCount, StringResources.GetString(922894101), 95);
                            BlockEncoder.WriteObjectAlt2(context, table.Layers[i].Commands[j].ControlCount, StringResources.GetString(922894101), 96);
                            // KnotCount and ControlCount are both written before either is
                            // checked. A count above 10000 is reset and returns 64, even though
                            // the count was already emitted.
                            if (table.Layers[i].Commands[j].KnotCount > 10000)
                            {
                                table.Layers[i].Commands[j].KnotCount = 0;
                                return 64;
                            }
                            BlockEncoder.WriteObjectArray(context, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<object>(table.Layers[i].Commands[j].Knots)), StringResources.GetString(922894092), (int)table.Layers[i].Commands[j].KnotCount, 40);
                            if (table.Layers[i].Commands[j].ControlCount > 10000)
                            {
                                table.Layers[i].Commands[j].ControlCount = 0;
                                return 64;
                            }
                            for (int k = 0; k < table.Layers[i].Commands[j].ControlCount; k++)
                            {
                                FeatureFlags.WritePoint(table.Layers[i].Commands[j].Entries[k].EntryName, context, 10);
                                // A weight follows each control point only when IsRational is
                                // nonzero. Otherwise only the point with code 10 is written.
                                if (table.Layers[i].Commands[j].IsRational != 0)
                                {
                                    BlockEncoder.WriteDoubleField(context, table.Layers[i].Commands[j].Entries[k].EntryValue, StringResources.GetString(922894092), 40);
                                }
                            }
                            // Fit count and fit points are written only when Entries is null and
                            // the target is Release2013 or later.
                            if (table.Layers[i].Commands[j].Entries == null && ServiceResolver.IsAtLeast(FormatVersion.Release2013, context))
                            {
                                BlockEncoder.WriteObjectAlt2(context, table.Layers[i].Commands[j].FitCount, StringResources.GetString(922894101), 97);
                                BlockEncoder.WriteHandleArray(context, record, table.Layers[i].Commands[j].FitPoints, table.Layers[i].Commands[j].FitCount, 11);
                            }
                            break;
                        default:
                            table.Layers[i].Commands[j].Opcode = '\0';
                            return 64;
                    }
                }
            }
            else
            {
                // In vertex form, VertexCount has no upper cap before the loop. A bulge with code
                // 42 follows each point only when HasBulge is nonzero.
                BlockEncoder.WriteObjectField(context, table.Layers[i].HasBulge, StringResources.GetString(923160805), 72);
                BlockEncoder.WriteObjectField(context, table.Layers[i].IsClosed, StringResources.GetString(923160805), 73);
                BlockEncoder.WriteUInt32Alt(context, table.Layers[i].VertexCount, StringResources.GetString(923160805), 93);
                for (int j = 0; j < table.Layers[i].VertexCount; j++)
                {
                    FeatureFlags.WritePoint(table.Layers[i].Vertices[j].Point, context, 10);
                    if (table.Layers[i].HasBulge != 0)
                    {
                        BlockEncoder.WriteDoubleField(context, table.Layers[i].Vertices[j].Bulge, StringResources.GetString(922894092), 42);
                    }
                }
            }
            // Label2 is written before its limit check, then sizes the entity list written below.
            BlockEncoder.WriteObjectAlt2(context, table.Layers[i].Label2, StringResources.GetString(922894101), 97);
            // Under NormalizeAfter, Tag becomes 1 once any layer so far has bit 4 set, and then
            // stays 1. For example, layers with flags 0, 4, 0 leave Tag at 0, 1, 1 after each
            // pass.
            if (FeatureFlags.NormalizeAfter)
            {
                if (table.Tag != 0 || (table.Layers[i].Flags & 4u) != 0)
                {
                    table.Tag = '\u0001';
                }
                else
                {
                    table.Tag = '\0';
                }
            }
            if (FeatureFlags.ExceedsLimit(table.Layers[i].Label2, 10000) != 0)
            {
                table.Layers[i].Label2 = 0;
                return 64;
            }
            // The entity list goes to buffer, not to context. It uses the layer's own Tag and
            // Label2 entries with codes 4 and 330.
            BlockEncoder.WriteEntityList(buffer, font, record, table.Layers[i].Tag, table.Layers[i].Label2, 4, 330);
            // Attach runs only after all of the layer's fields have been written, including its
            // entity list.
            FeatureFlags.Attach(table.Layers[i], table);
        }
        BlockEncoder.WriteUInt16Alt(context, table.Width, StringResources.GetString(922894110), 75);
        BlockEncoder.WriteUInt16Alt(context, table.Height, StringResources.GetString(922894110), 76);
        // The marker block appears only when Locale is 0. Dpi is written as the marker count and
        // drives the loop.
        if (table.Locale == 0)
        {
            BlockEncoder.WriteDoubleAlt(context, table.Left, StringResources.GetString(922894092), 52);
            BlockEncoder.WriteDoubleAlt(context, table.Top, StringResources.GetString(922894092), 41);
            BlockEncoder.WriteCharAlt(context, table.Separator, StringResources.GetString(923160805), 77);
            BlockEncoder.WriteUInt16Alt(context, table.Dpi, StringResources.GetString(922894110), 78);
            for (int i = 0; i < table.Dpi; i++)
            {
                BlockEncoder.WriteDoubleField(context, table.Markers[i].Angle, StringResources.GetString(922894092), 53);
                FeatureFlags.WriteRawPoint(table.Markers[i].BasePoint, context);
                FeatureFlags.WriteRawPoint(table.Markers[i].OffsetPoint, context);
                // DashCount is always written. The dash array follows only when Dashes is
                // non-null, sized by DashCount.
                FeatureFlags.WriteCount(context, table.Markers[i].DashCount, 79);
                if (table.Markers[i].Dashes != null)
                {
                    BlockEncoder.WriteObjectArray(context, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<object>(table.Markers[i].Dashes)), StringResources.GetString(922894092), table.Markers[i].DashCount, 49);
                }
                FeatureFlags.Attach(table.Markers[i], table);
            }
        }
        // Tag is written only when WriteFlags is set. PixelSize depends only on Tag being nonzero,
        // so it can appear without Tag in the output.
        if (FeatureFlags.WriteFlags)
        {
            BlockEncoder.WriteCharAlt(context, table.Tag, StringResources.GetString(923160805), 0);
        }
        if (table.Tag != 0)
        {
            BlockEncoder.WriteDoubleAlt(context, table.PixelSize, StringResources.GetString(922894092), 47);
        }
        // Version is the segment count. It is written, checked against 10000, and then sizes the
        // handle array.
        BlockEncoder.WriteUInt32Alt(context, table.Version, StringResources.GetString(922894101), 98);
        if (FeatureFlags.ExceedsLimit(table.Version, 10000) != 0)
        {
            table.Version = 0;
            return 64;
        }
        BlockEncoder.WriteHandleArray(context, record, table.Segments, table.Version, 10);
        if (FlagSwitches.OptionOne)
        {
            CodeTables.IsAtOrAbove(FormatVersion.Release2004, context);
        }
        BlockEncoder.ReportIfDiagnostic(context, buffer, target, record, font, status);
        return 0;
    }

    /// <summary>
    /// Writes the segment in the record's Psi slot. EncodeSource writes the shared source part
    /// first, then the start and finish points, extrusion and length. After the report come the
    /// style and owner records.
    /// </summary>
    public static int EncodeLinkRecord(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType type)
    {
        int status = 0;
        WriteContext buffer = new WriteContext();
        WriteContext target = context;
        BlockEncoder.ProcessWithPreamble(context, buffer, target, record, name);
        Segment4 segment = record.Entries.Key.Slots.Psi;
        EncodeSource(context, target, record, segment.Source);
        _ = FeatureFlags.WriteFlags;
        // Up to R_9, Start and Finish are written as header pairs. Later versions write them as
        // triples. Both layouts use codes 13 and 14.
        if (CodeTables.IsAtOrBelow(FormatVersion.R_9, context))
        {
            BlockEncoder.WriteHeaderPair(context, segment.Start, 13);
            BlockEncoder.WriteHeaderPair(context, segment.Finish, 14);
        }
        else
        {
            BlockEncoder.WriteTriple(context, segment.Start, 13);
            BlockEncoder.WriteTriple(context, segment.Finish, 14);
        }
        BlockEncoder.WriteTriple(context, segment.Source.Extrusion, 13);
        BlockEncoder.WriteDoubleAlt(context, segment.Length, StringResources.GetString(922894092), 14);
        // The report comes before the two record forwards, so StyleRecord and OwnerRecord follow
        // it in the output.
        BlockEncoder.ReportIfDiagnostic(context, buffer, target, record, font, status);
        BlockEncoder.WriteRecordForward(context, segment.Source.StyleRecord, StringResources.GetString(922910998), 5, 0);
        BlockEncoder.WriteRecordForward(context, segment.Source.OwnerRecord, StringResources.GetString(922910998), 5, 0);
        return 0;
    }

    /// <summary>
    /// Writes the record's Holds slot as three triples and three doubles, in a fixed order. There
    /// are no version checks and no limits, and it always returns 0 after a report with status 0.
    /// </summary>
    public static int EncodeTrailer(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType type)
    {
        WriteContext buffer = new WriteContext();
        WriteContext target = context;
        BlockEncoder.ProcessWithPreamble(context, buffer, target, record, name);
        MotionData motion = record.Entries.Key.Slots.Holds;
        BlockEncoder.WriteTriple(context, motion.Position, 10);
        BlockEncoder.WriteTriple(context, motion.Rotation, 11);
        BlockEncoder.WriteTriple(context, motion.Offset, 210);
        BlockEncoder.WriteDoubleAlt(context, motion.Speed, StringResources.GetString(922894092), 40);
        BlockEncoder.WriteDoubleAlt(context, motion.Factor, StringResources.GetString(922894092), 41);
        BlockEncoder.WriteDoubleAlt(context, motion.Weight, StringResources.GetString(922894092), 42);
        BlockEncoder.ReportIfDiagnostic(context, buffer, target, record, font, 0);
        return 0;
    }
}
