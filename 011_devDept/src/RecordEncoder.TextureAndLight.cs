internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Prints the texture held in Section22 of the record's table through Emitter: a label, the
    /// text, the width, the height and then the pixel bytes. ProcessSecondPass reads the texture
    /// from the same slot, writes its fields in the same order through BlockEncoder, and runs the
    /// same size check. The result is EndEntry's return value, or -1 when the size check fails.
    /// </summary>
    public static int ProcessFirstPass(string name, ObjectRecord record, WriteContext context, FontFile file, ObjectType objectType)
    {
        // handleContext is constructed from context, while stringContext is context itself. Both
        // are handed to BeginEntry together with the record, name and object type.
        WriteContext handleContext = new WriteContext(context);
        WriteContext stringContext = context;
        Emitter.BeginEntry(context, record, name, objectType, handleContext, stringContext);
        TextureSlot texture = record.Entries.Value.Table.Section22;
        Emitter.PrintLabel(StringResources.GetString(922923005), context);
        Emitter.PrintText(StringResources.GetString(923145239), texture.Text, context, 300);
        Emitter.PrintUShort(StringResources.GetString(922922989), texture.Width, context, 70);
        Emitter.PrintUShort(StringResources.GetString(922922975), texture.Height, context, 71);
        // CheckLimit compares the texture's Size with 10000, and any nonzero result returns -1
        // straight away. Because of this, the pixel bytes are never printed and EndEntry is never
        // reached for a texture that fails the check.
        if (FeatureFlags.CheckLimit(texture.Size, 10000) != 0)
        {
            return -1;
        }
        // Size, cast to int, is the byte count passed to PrintBytes. For example, a Size of 64
        // passes a count of 64 along with the pixel array.
        Emitter.PrintBytes(texture.Pixels, StringResources.GetString(922922958), context, (int)texture.Size, 5, 340);
        return Emitter.EndEntry();
    }

    /// <summary>
    /// Writes the texture from Section22 through BlockEncoder in the same field order that
    /// ProcessFirstPass prints it. Unlike the printer, this method writes Size as a field of its
    /// own before checking it. It returns 0 on success, or -1 when the size check fails.
    /// </summary>
    public static int ProcessSecondPass(string name, ObjectRecord record, WriteContext context, FontFile file, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext stringContext = context;
        BlockEncoder.OpenSession(context, handleContext, stringContext, record, name);
        TextureSlot texture = record.Entries.Value.Table.Section22;
        BlockEncoder.WriteStringTo(context, texture.Text, stringContext, 300);
        BlockEncoder.WriteUInt16Alt(context, texture.Width, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteUInt16Alt(context, texture.Height, StringResources.GetString(922894110), 71);
        // Size is written before the limit check below. A texture that fails the check therefore
        // still has its text, width, height and size written before the method returns -1.
        BlockEncoder.WriteUInt32Alt(context, texture.Size, StringResources.GetString(922894101), 0);
        if (FeatureFlags.CheckLimit(texture.Size, 10000) != 0)
        {
            return -1;
        }
        // EnsureDiagnostics runs after the scalar fields and before the pixel array. It only runs
        // once the size check has passed.
        BlockEncoder.EnsureDiagnostics(context, handleContext, stringContext, record, file);
        // A null pixel array, or a Size of 0, skips the array write entirely, so an empty texture
        // contributes only its scalar fields. The method still returns 0 in that case.
        if (texture.Pixels != null && texture.Size > 0)
        {
            BlockEncoder.WriteRecordArrayForward(context, texture.Pixels, (int)texture.Size, 5, 340);
        }
        return 0;
    }

    /// <summary>
    /// Reads a LightSource from Section10 of the record's table. Each field is filled through a ref
    /// argument, after ReadCommon has read the shared header. The field order and every condition
    /// here are repeated in ProcessFourthPass (print) and ProcessFifthPass (write), so a change to
    /// one pass needs the same change in the other two to stay aligned. The method returns 0 on
    /// every path.
    /// </summary>
    public static int ProcessThirdPass(string name, ObjectRecord record, WriteContext context, FontFile file, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext stringContext = context;
        ServiceResolver.BeginRead(context, record, name, objectType, handleContext, ref stringContext);
        LightSource light = record.Entries.Value.Table.Section10;
        FeatureFlags.ReadCommon(record, context, handleContext, stringContext, file, ref light.Header);
        // Before Release13, which fields are present depends on record.Sequence. For example,
        // Sequence 58 reads only Red and Layer2, and 66 reads Red, Green and Group. Sequence 90
        // reads Red, Green, Direction and Index. Sequence 92 reads Red, Green, Direction, Index
        // and Group.
        if (ServiceResolver.IsBefore(FormatVersion.Release13, context))
        {
            ServiceResolver.ReadBoundedDouble(record, context, ref light.Red, 40);
            if (record.Sequence == 58)
            {
                ServiceResolver.ReadCharValue(context, ref light.Layer2, 0);
            }
            if (record.Sequence > 58)
            {
                ServiceResolver.ReadBoundedDouble(record, context, ref light.Green, 41);
            }
            if (record.Sequence > 66)
            {
                ServiceResolver.ReadPoint3D(ref light.Direction, context, 11);
            }
            if (record.Sequence > 89)
            {
                ServiceResolver.ReadShortValue(context, ref light.Index, 0);
            }
            if (record.Sequence == 66 || record.Sequence == 92)
            {
                ServiceResolver.ReadCharValue(context, ref light.Group, 0);
            }
            // From R_10 up, and still below Release13, the position, mode, angles, intensity and
            // range follow. When IsExtendedFormat is true, Mode is read a second time, with 71 in
            // place of 0.
            if (ServiceResolver.IsAtLeast(FormatVersion.R_10, context))
            {
                ServiceResolver.ReadPoint3D(ref light.Position, context, 12);
                ServiceResolver.ReadNamedChar(context, StringResources.GetString(922893993), ref light.Mode, 0);
                ServiceResolver.ReadBoundedDouble(record, context, ref light.InnerAngle, 42);
                ServiceResolver.ReadBoundedDouble(record, context, ref light.OuterAngle, 43);
                ServiceResolver.ReadBoundedDouble(record, context, ref light.Intensity, 44);
                ServiceResolver.ReadBoundedDouble(record, context, ref light.Range, 50);
                if (FeatureFlags.IsExtendedFormat())
                {
                    ServiceResolver.ReadNamedChar(context, StringResources.GetString(922893993), ref light.Mode, 71);
                }
            }
        }
        else
        {
            // Release13 and later read Red and Green unconditionally, using ReadRangedDouble
            // instead of the bounded reader used in the older branch.
            ServiceResolver.ReadRangedDouble(ref light.Red, 40, context);
            ServiceResolver.ReadRangedDouble(ref light.Green, 0, context);
            // Blue is derived as Green divided by Red, with a zero Red giving 0 rather than a
            // division result. For example, Red 2.0 and Green 1.0 give 0.5. If IncludeRatio is
            // also set, the read that follows overwrites this computed value.
            if (FeatureFlags.ComputeRatio)
            {
                light.Blue = light.Red == 0.0 ? 0.0 : light.Green / light.Red;
            }
            if (FeatureFlags.IncludeRatio)
            {
                ServiceResolver.ReadRangedDouble(ref light.Blue, 0, context);
            }
            ServiceResolver.ReadPair(ref light.Shape, context, 10);
            // In the extended format, Green and Direction are read here, after the earlier Green
            // read. Direction is then read again two steps later whatever the format, so the last
            // read wins.
            if (FeatureFlags.IsExtendedFormat())
            {
                ServiceResolver.ReadRangedDouble(ref light.Green, 41, context);
                ServiceResolver.ReadPoint3DChecked(ref light.Direction, 11, context);
            }
            ServiceResolver.ReadPoint3DChecked(ref light.Position, 12, context);
            ServiceResolver.ReadPoint3DChecked(ref light.Direction, 0, context);
            ServiceResolver.ReadRangedDouble(ref light.Range, 50, context);
            ServiceResolver.ReadRangedDouble(ref light.InnerAngle, 42, context);
            ServiceResolver.ReadRangedDouble(ref light.OuterAngle, 43, context);
            ServiceResolver.ReadRangedDouble(ref light.Intensity, 44, context);
            ServiceResolver.ReadCharUnit(context, ref light.Mode, 71);
        }
        // Kind exists only from Release2000 onward, in both the read and the write passes.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            ServiceResolver.ReadCharValue(context, ref light.Kind, 281);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            // When UseDefaults returns true, Falloff and Layer get their defaults and
            // Settings.Checksum is set to 250. This happens before the reads below, which then
            // operate on these fields.
            if (FeatureFlags.UseDefaults())
            {
                ServiceResolver.AssignDefault(ref light.Falloff, 1);
                ServiceResolver.AssignDefault(ref light.Layer, 1);
                light.Settings.Checksum = 250;
            }
            // Object references go through handleContext, not context, each with a type argument
            // (4 here, 3 for Axis). Origin and Target are read with the same type and trailing
            // value.
            ServiceResolver.ReadHandleReference(handleContext, 4, file, record, ref light.Origin, 332);
            ServiceResolver.ReadHandleReference(handleContext, 4, file, record, ref light.Target, 332);
            ServiceResolver.ReadCharCode(context, ref light.Falloff, 292);
            ServiceResolver.ReadCharValue(context, ref light.Layer, 282);
            ServiceResolver.ReadRangedDouble(ref light.ShadowBias, 141, context);
            ServiceResolver.ReadRangedDouble(ref light.ShadowRange, 142, context);
            ServiceResolver.ReadHeader(context, stringContext, light.Settings, 63);
            ServiceResolver.ReadHandleReference(handleContext, 3, file, record, ref light.Axis, 361);
        }
        // The Shadow code is read for Release13 and later, after the 2007-only block. This keeps
        // the order shared with the print and write passes.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
        {
            ServiceResolver.ReadCharCode(context, ref light.Shadow, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            // Extended gates the whole block that follows. A value of 0 skips the Up, Right and
            // Forward vectors, Cookie, Priority and the Tangent and Bitangent references.
            ServiceResolver.ReadCharCode(context, ref light.Extended, 72);
            if (light.Extended != 0)
            {
                ServiceResolver.ReadPoint3DChecked(ref light.Up, 110, context);
                ServiceResolver.ReadPoint3DChecked(ref light.Right, 111, context);
                ServiceResolver.ReadPoint3DChecked(ref light.Forward, 112, context);
                ServiceResolver.ReadRangedDouble(ref light.Cookie, 146, context);
                ServiceResolver.ReadUShortField(context, ref light.Priority, 79);
                ServiceResolver.ReadHandleReference(handleContext, 5, file, record, ref light.Tangent, 346);
                ServiceResolver.ReadHandleReference(handleContext, 5, file, record, ref light.Bitangent, 345);
            }
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            ServiceResolver.ReadCharCode(context, ref light.Flags, 73);
        }
        // ReadTrailer sits between Flags and Normal for Release13 and later. The writer calls
        // EnsureDiagnostics in the same position.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
        {
            ServiceResolver.ReadTrailer(context, record);
        }
        // Normal is the last field for Release2007 and later, read through handleContext like the
        // other references.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            ServiceResolver.ReadHandleReference(handleContext, 4, file, record, ref light.Normal, 334);
        }
        return 0;
    }

    /// <summary>
    /// Prints the same LightSource from Section10 through Emitter, field by field, in the order and
    /// under the version and Sequence conditions that ProcessThirdPass uses. This makes a dump line
    /// up with what was read. The method returns 0 on every path.
    /// </summary>
    public static int ProcessFourthPass(string name, ObjectRecord record, WriteContext context, FontFile file, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext stringContext = context;
        Emitter.BeginEntry(context, record, name, objectType, handleContext, stringContext);
        LightSource light = record.Entries.Value.Table.Section10;
        FeatureFlags.DumpCommon(record, context, handleContext, file, ref light.Header);
        // The branch before Release13 uses PrintDouble and PrintPoint. The branch for later
        // versions uses PrintRawDouble and PrintVector, matching the two reader variants.
        if (ServiceResolver.IsBefore(FormatVersion.Release13, context))
        {
            Emitter.PrintDouble(context, StringResources.GetString(922935640), light.Red, 40);
            if (record.Sequence == 58)
            {
                Emitter.PrintChar(StringResources.GetString(922922945), light.Layer2, context, 0);
            }
            if (record.Sequence > 58)
            {
                Emitter.PrintDouble(context, StringResources.GetString(922918868), light.Green, 41);
            }
            if (record.Sequence > 66)
            {
                Emitter.PrintPoint(context, light.Direction, StringResources.GetString(922935574), 11);
            }
            if (record.Sequence > 89)
            {
                Emitter.PrintShort(StringResources.GetString(922922927), light.Index, context, 0);
            }
            if (record.Sequence == 66 || record.Sequence == 92)
            {
                Emitter.PrintChar(StringResources.GetString(922922913), light.Group, context, 0);
            }
            if (ServiceResolver.IsAtLeast(FormatVersion.R_10, context))
            {
                Emitter.PrintPoint(context, light.Position, StringResources.GetString(922935592), 12);
                Emitter.PrintObject(StringResources.GetString(922935488), (object)light.Mode, context, StringResources.GetString(922893993), 0);
                Emitter.PrintDouble(context, StringResources.GetString(922935543), light.InnerAngle, 42);
                Emitter.PrintDouble(context, StringResources.GetString(922935525), light.OuterAngle, 43);
                Emitter.PrintDouble(context, StringResources.GetString(922935506), light.Intensity, 44);
                Emitter.PrintDouble(context, StringResources.GetString(922923245), light.Range, 50);
                if (FeatureFlags.IsExtendedFormat())
                {
                    Emitter.PrintObject(StringResources.GetString(922935488), (object)light.Mode, context, StringResources.GetString(922893993), 71);
                }
            }
        }
        else
        {
            // Blue is not recomputed here. The stored value is printed only when IncludeRatio is
            // set, so a value derived during reading or writing appears only under that flag.
            Emitter.PrintRawDouble(context, StringResources.GetString(922935640), light.Red, 40);
            Emitter.PrintRawDouble(context, StringResources.GetString(922918868), light.Green, 40);
            if (FeatureFlags.IncludeRatio)
            {
                Emitter.PrintRawDouble(context, StringResources.GetString(922935625), light.Blue, 0);
            }
            Emitter.PrintPair(context, light.Shape, StringResources.GetString(922935606), 10);
            // As in the reader, the extended format prints Green and Direction here. Direction is
            // printed again after Position whatever the format.
            if (FeatureFlags.IsExtendedFormat())
            {
                Emitter.PrintRawDouble(context, StringResources.GetString(922918868), light.Green, 41);
                Emitter.PrintVector(context, light.Direction, StringResources.GetString(922935574), 11);
            }
            Emitter.PrintVector(context, light.Position, StringResources.GetString(922935592), 12);
            Emitter.PrintVector(context, light.Direction, StringResources.GetString(922935574), 11);
            Emitter.PrintRawDouble(context, StringResources.GetString(922923245), light.Range, 50);
            Emitter.PrintRawDouble(context, StringResources.GetString(922935543), light.InnerAngle, 42);
            Emitter.PrintRawDouble(context, StringResources.GetString(922935525), light.OuterAngle, 43);
            Emitter.PrintRawDouble(context, StringResources.GetString(922935506), light.Intensity, 44);
            Emitter.PrintFlags(StringResources.GetString(922935488), light.Mode, context, 71);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            Emitter.PrintChar(StringResources.GetString(922918851), light.Kind, context, 281);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            // This printing pass changes the light itself when UseDefaults returns true. Falloff,
            // Layer and Settings.Checksum are set before they are printed, so the dump shows the
            // defaults.
            if (FeatureFlags.UseDefaults())
            {
                ServiceResolver.AssignDefault(ref light.Falloff, 1);
                ServiceResolver.AssignDefault(ref light.Layer, 1);
                light.Settings.Checksum = 250;
            }
            Emitter.PrintReference(context, light.Origin, StringResources.GetString(922918823), 4, 332);
            Emitter.PrintReference(context, light.Target, StringResources.GetString(922938332), 5, 348);
            Emitter.PrintCharCode(StringResources.GetString(922918806), light.Falloff, context, 292);
            Emitter.PrintChar(StringResources.GetString(922918781), light.Layer, context, 282);
            Emitter.PrintRawDouble(context, StringResources.GetString(922918752), light.ShadowBias, 141);
            Emitter.PrintRawDouble(context, StringResources.GetString(922918735), light.ShadowRange, 142);
            Emitter.PrintHeader(context, StringResources.GetString(922942753), light.Settings, 63);
            Emitter.PrintReference(context, light.Axis, StringResources.GetString(922918833), 3, 361);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
        {
            Emitter.PrintCharCode(StringResources.GetString(922922896), light.Shadow, context, 0);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            Emitter.PrintCharCode(StringResources.GetString(922922880), light.Extended, context, 72);
            // The same Extended gate as the reader applies, so a zero Extended prints only the
            // flag itself.
            if (light.Extended != 0)
            {
                Emitter.PrintVector(context, light.Up, StringResources.GetString(922918688), 110);
                Emitter.PrintVector(context, light.Right, StringResources.GetString(922918675), 111);
                Emitter.PrintVector(context, light.Forward, StringResources.GetString(922918661), 113);
                Emitter.PrintRawDouble(context, StringResources.GetString(922936395), light.Cookie, 146);
                Emitter.PrintUShort(StringResources.GetString(922936375), light.Priority, context, 79);
                Emitter.PrintReference(context, light.Tangent, StringResources.GetString(922936269), 5, 346);
                Emitter.PrintReference(context, light.Bitangent, StringResources.GetString(922936254), 5, 345);
            }
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            Emitter.PrintCharCode(StringResources.GetString(922922859), light.Flags, context, 73);
        }
        ServiceResolver.IsAtLeast(FormatVersion.Release13, context);
        // Normal closes the dump for Release2007 and later.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
        {
            Emitter.PrintReference(context, light.Normal, StringResources.GetString(922922833), 4, 334);
        }
        return 0;
    }

    /// <summary>
    /// Writes the LightSource from Section10 through BlockEncoder, following the field order and
    /// conditions of ProcessThirdPass. CodeTables supplies the version checks in place of
    /// ServiceResolver. Here handleContext is constructed with no arguments, and every reference
    /// write goes through it. The method returns 0 on every path.
    /// </summary>
    public static int ProcessFifthPass(string name, ObjectRecord record, WriteContext context, FontFile file, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext();
        WriteContext stringContext = context;
        BlockEncoder.OpenSession(context, handleContext, stringContext, record, name);
        LightSource light = record.Entries.Value.Table.Section10;
        FeatureFlags.WriteCommon(record, context, handleContext, file, ref light.Header);
        // The branch below Release13 applies the same Sequence rules as the reader, so each
        // Sequence value writes the fields that the reader expects for it.
        if (CodeTables.IsBelowLimit(FormatVersion.Release13, context))
        {
            BlockEncoder.WriteDouble(context, light.Red, StringResources.GetString(922927708), 40);
            if (record.Sequence == 58)
            {
                BlockEncoder.WriteChar(context, light.Layer2, StringResources.GetString(922894083), 0);
            }
            if (record.Sequence > 58)
            {
                BlockEncoder.WriteDouble(context, light.Green, StringResources.GetString(922927708), 41);
            }
            if (record.Sequence > 66)
            {
                BlockEncoder.DumpTripleWithCount(context, light.Direction, 11);
            }
            if (record.Sequence > 89)
            {
                BlockEncoder.WriteInt16(context, light.Index, StringResources.GetString(922893993), 0);
            }
            if (record.Sequence == 66 || record.Sequence == 92)
            {
                BlockEncoder.WriteChar(context, light.Group, StringResources.GetString(922894083), 0);
            }
            // From R_10 up, still below Release13, this block writes Position, Mode, the angles,
            // intensity and range, in the order the reader reads them. In the extended format,
            // Mode is written a second time with 71.
            if (CodeTables.IsAtOrAbove(FormatVersion.R_10, context))
            {
                BlockEncoder.DumpTripleWithCount(context, light.Position, 12);
                BlockEncoder.WriteObjectCore(context, (object)light.Mode, StringResources.GetString(922893993), 0);
                BlockEncoder.WriteDouble(context, light.InnerAngle, StringResources.GetString(922927708), 42);
                BlockEncoder.WriteDouble(context, light.OuterAngle, StringResources.GetString(922927708), 43);
                BlockEncoder.WriteDouble(context, light.Intensity, StringResources.GetString(922927708), 44);
                BlockEncoder.WriteDouble(context, light.Range, StringResources.GetString(922927708), 50);
                if (FeatureFlags.IsExtendedFormat())
                {
                    BlockEncoder.WriteObjectCore(context, (object)light.Mode, StringResources.GetString(922893993), 71);
                }
            }
        }
        else
        {
            BlockEncoder.WriteDoubleAlt(context, light.Red, StringResources.GetString(922894092), 40);
            BlockEncoder.WriteDoubleAlt(context, light.Green, StringResources.GetString(922894092), 0);
            // Blue is recomputed from the current Red and Green before writing, with a zero Red
            // giving 0. With IncludeRatio set, it is this fresh value that is written. For
            // example, Red 4.0 and Green 1.0 write 0.25.
            if (FeatureFlags.ComputeRatio)
            {
                light.Blue = light.Red == 0.0 ? 0.0 : light.Green / light.Red;
            }
            if (FeatureFlags.IncludeRatio)
            {
                BlockEncoder.WriteDoubleAlt(context, light.Blue, StringResources.GetString(922894092), 0);
            }
            // The Shape pair comes before any of the triples, matching the reader's ReadPair
            // position.
            BlockEncoder.WritePair(context, light.Shape, 10);
            if (FeatureFlags.IsExtendedFormat())
            {
                BlockEncoder.WriteDoubleAlt(context, light.Green, StringResources.GetString(922894092), 41);
                BlockEncoder.WriteTriple(context, light.Direction, 11);
            }
            BlockEncoder.WriteTriple(context, light.Position, 12);
            // Direction is written again with 0 after Position, matching the reader's second
            // Direction read.
            BlockEncoder.WriteTriple(context, light.Direction, 0);
            BlockEncoder.WriteDoubleAlt(context, light.Range, StringResources.GetString(922894092), 50);
            BlockEncoder.WriteDoubleAlt(context, light.InnerAngle, StringResources.GetString(922894092), 42);
            BlockEncoder.WriteDoubleAlt(context, light.OuterAngle, StringResources.GetString(922894092), 43);
            BlockEncoder.WriteDoubleAlt(context, light.Intensity, StringResources.GetString(922894092), 44);
            // Mode is written as flag bits in this branch, rather than through WriteObjectCore as
            // in the older branch.
            BlockEncoder.DumpFlagBits(context, light.Mode, 71);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, context))
        {
            BlockEncoder.WriteChar(context, light.Kind, StringResources.GetString(922894083), 281);
        }
        // The result of UseDefaults is not used here, so unlike the other two light passes this
        // one does not assign defaults before writing Falloff and Layer.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
        {
            FeatureFlags.UseDefaults();
            // References are written through handleContext, each with a type argument and a
            // trailing value, in the order Origin, Target, then Axis after the header.
            BlockEncoder.WriteRecordForward(handleContext, light.Origin, StringResources.GetString(922918823), 4, 332);
            BlockEncoder.WriteRecordForward(handleContext, light.Target, StringResources.GetString(922938332), 4, 333);
            BlockEncoder.WriteCharAlt(context, light.Falloff, StringResources.GetString(923160805), 292);
            BlockEncoder.WriteChar(context, light.Layer, StringResources.GetString(922894083), 282);
            BlockEncoder.WriteDoubleAlt(context, light.ShadowBias, StringResources.GetString(922894092), 141);
            BlockEncoder.WriteDoubleAlt(context, light.ShadowRange, StringResources.GetString(922894092), 142);
            BlockEncoder.WriteHeader(context, stringContext, light.Settings, 63);
            BlockEncoder.WriteRecordForward(handleContext, light.Axis, StringResources.GetString(922934324), 3, 361);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, context))
        {
            BlockEncoder.WriteCharAlt(context, light.Shadow, StringResources.GetString(923160805), 0);
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, context))
        {
            BlockEncoder.WriteCharAlt(context, light.Extended, StringResources.GetString(923160805), 72);
            // A zero Extended writes only the flag. A nonzero value adds three triples, Cookie,
            // Priority and two references.
            if (light.Extended != 0)
            {
                BlockEncoder.WriteTriple(context, light.Up, 110);
                BlockEncoder.WriteTriple(context, light.Right, 111);
                BlockEncoder.WriteTriple(context, light.Forward, 112);
                BlockEncoder.WriteDoubleAlt(context, light.Cookie, StringResources.GetString(922894092), 146);
                BlockEncoder.WriteUInt16Alt(context, light.Priority, StringResources.GetString(922894110), 79);
                BlockEncoder.WriteRecordForward(handleContext, light.Tangent, StringResources.GetString(922936269), 5, 346);
                BlockEncoder.WriteRecordForward(handleContext, light.Bitangent, StringResources.GetString(922936254), 5, 345);
            }
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
        {
            BlockEncoder.WriteCharAlt(context, light.Flags, StringResources.GetString(923160805), 73);
        }
        // EnsureDiagnostics takes the place of the reader's ReadTrailer for Release13 and later.
        // It must stay between Flags and Normal.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, context))
        {
            BlockEncoder.EnsureDiagnostics(context, handleContext, stringContext, record, file);
        }
        // Normal is written last for Release2007 and later, closing the record in the same
        // position where the reader expects it.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, context))
        {
            BlockEncoder.WriteRecordForward(handleContext, light.Normal, StringResources.GetString(922922833), 4, 334);
        }
        return 0;
    }
}
