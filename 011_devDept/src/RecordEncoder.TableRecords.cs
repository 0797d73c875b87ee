using System;

internal sealed partial class RecordEncoder
{
    public static int WriteHeaderBlock(string recordName, ObjectRecord source, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        // The local context is built from the caller's context here, whereas the table-record
        // writers below create theirs with the parameterless constructor. BeginObject receives
        // both this local context and the caller's context as parent.
        WriteContext local = new WriteContext(context);
        WriteContext parent = context;
        Emitter.BeginObject(context, source, recordName, objectType, local, parent);
        // The holder comes from the key side of the record's entries, while every table-record
        // writer below reads from source.Entries.Value.Table.
        LabelHolder holder = source.Entries.Key.Slots.Epsilon;
        Emitter.WriteSubclassMarker(StringResources.GetString(922935680), context);
        // The name field is emitted from holder.Caption before the optional read below, so the
        // written name is the caption as it stood on entry.
        FeatureFlags.WriteNameField(StringResources.GetString(923145239), holder.Caption, context, 2, 0);
        if (FeatureFlags.IsEnabled())
        {
            // The trace and the read run only when IsEnabled() is true, the opposite condition
            // from WriteCoreSettings, which writes its fields only when IsEnabled() is false.
            ServiceResolver.TraceIntPair(0, 70);
            // holder.Caption is passed by ref, so any value the reader assigns replaces the
            // caption in holder; parent and source are passed along with it.
            ServiceResolver.ReadStringRecord(context, ref holder.Caption, 3, parent, source);
        }
        // EndObject takes no arguments, so it has to close the object opened by the BeginObject
        // call above, and its result becomes this method's return value.
        return Emitter.EndObject();
    }

    /// <summary>
    /// Same opening and closing as WriteHeaderBlock, but the object holds only a subclass marker
    /// under a different resource key, with no name field and no read.
    /// </summary>
    public static int WriteHeaderMinimal(string recordName, ObjectRecord source, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext local = new WriteContext(context);
        WriteContext parent = context;
        Emitter.BeginObject(context, source, recordName, objectType, local, parent);
        Emitter.WriteSubclassMarker(StringResources.GetString(922935659), context);
        return Emitter.EndObject();
    }

    /// <summary>
    /// Writes a table record from the Section16 player state. Common table data comes first. Unless
    /// IsEnabled() is true, a version-dependent run of view, grid and snap fields follows, then the
    /// NamedUcs and BaseUcs handles. Each field pairs a resource-keyed name with a group code, so
    /// the order of the calls below is the order of the output.
    /// </summary>
    public static int WriteCoreSettings(string recordName, ObjectRecord source, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext local = new WriteContext();
        WriteContext parent = context;
        Emitter.BeginTableRecord(context, source, recordName, objectType, local, parent);
        PlayerState state = source.Entries.Value.Table.Section16;
        // Common data is written before any view field and passed by ref, so any change the writer
        // makes to state.CommonData stays in state.
        FeatureFlags.WriteCommonTableData(source, context, local, fontFile, ref state.CommonData);
        // When IsEnabled() returns true, the record contains only the table-record opening and the
        // common data before EndObject.
        if (!FeatureFlags.IsEnabled())
        {
            // Files older than Release 13 take the legacy real, 3D point and bit-short writers.
            // This list has no ViewWidth and always writes AspectRatio with code 41. It has no
            // render mode, lighting, UCS origin or axis, elevation or grid-flag fields.
            if (ServiceResolver.IsBefore(FormatVersion.Release13, context))
            {
                Emitter.WriteLegacyReal(context, StringResources.GetString(922935640), state.ViewHeight, 40);
                Emitter.WriteLegacyReal(context, StringResources.GetString(922935625), state.AspectRatio, 41);
                Emitter.WritePoint2D(context, state.ViewCenter, StringResources.GetString(922935606), 12);
                Emitter.WriteLegacyPoint3D(context, state.ViewTarget, StringResources.GetString(922935592), 17);
                Emitter.WriteLegacyPoint3D(context, state.ViewDirection, StringResources.GetString(922935574), 16);
                Emitter.WriteLegacyReal(context, StringResources.GetString(922935560), state.TwistAngle, 51);
                Emitter.WriteLegacyReal(context, StringResources.GetString(922935543), state.LensLength, 42);
                Emitter.WriteLegacyReal(context, StringResources.GetString(922935525), state.FrontClip, 43);
                Emitter.WriteLegacyReal(context, StringResources.GetString(922935506), state.BackClip, 44);
                // ViewMode and SnapOn both go through WriteFormatted with the same format resource
                // key; the newer branch writes them with WriteShortValue and WriteByte instead.
                Emitter.WriteFormatted(StringResources.GetString(922935488), state.ViewMode, context, StringResources.GetString(922893993), 71);
                Emitter.WritePoint2D(context, state.LowerLeft, StringResources.GetString(922935473), 10);
                Emitter.WritePoint2D(context, state.UpperRight, StringResources.GetString(922935456), 11);
                // In this branch UcsFollow, FastZoom, UcsIcon and GridOn are all Int16 values with
                // codes 71, 73, 74 and 76, so code 71 appears twice, once for ViewMode and once
                // for UcsFollow.
                Emitter.WriteInt16(StringResources.GetString(922935438), state.UcsFollow, context, 71);
                Emitter.WriteLegacyBitShort(StringResources.GetString(922935422), state.CircleZoom, context, 72);
                Emitter.WriteInt16(StringResources.GetString(922935404), state.FastZoom, context, 73);
                Emitter.WriteInt16(StringResources.GetString(922935389), state.UcsIcon, context, 74);
                Emitter.WriteInt16(StringResources.GetString(922935375), state.GridOn, context, 76);
                Emitter.WritePoint2D(context, state.GridSpacing, StringResources.GetString(922935360), 15);
                Emitter.WriteFormatted(StringResources.GetString(922935345), state.SnapOn, context, StringResources.GetString(922893993), 75);
                Emitter.WriteInt16(StringResources.GetString(922935330), state.SnapStyle, context, 77);
                Emitter.WriteLegacyBitShort(StringResources.GetString(922935314), state.SnapIsoPair, context, 78);
                Emitter.WriteLegacyReal(context, StringResources.GetString(922935296), state.SnapRotation, 50);
                Emitter.WritePoint2D(context, state.SnapBase, StringResources.GetString(922918898), 13);
                Emitter.WritePoint2D(context, state.SnapSpacing, StringResources.GetString(922918883), 14);
            }
            else
            {
                // Release 13 and later take this branch. Its fields keep the legacy order but
                // interleave version-gated groups: RenderMode after ViewMode, then the lighting
                // block, and the UCS and grid-flag blocks after SnapSpacing.
                Emitter.WriteReal(context, StringResources.GetString(922935640), state.ViewHeight, 40);
                // ViewWidth carries group code 0, the same code used for fields that are only written
                // under WriteOptionalFields. It still goes out unconditionally in this branch.
                Emitter.WriteReal(context, StringResources.GetString(922918868), state.ViewWidth, 0);
                // AspectRatio is written only when optional fields are switched on, so a reader must not
                // depend on it.
                if (FeatureFlags.WriteOptionalFields)
                {
                    Emitter.WriteReal(context, StringResources.GetString(922935625), state.AspectRatio, 0);
                }
                Emitter.WritePoint2D(context, state.ViewCenter, StringResources.GetString(922935606), 12);
                Emitter.WritePoint3D(context, state.ViewTarget, StringResources.GetString(922935592), 17);
                Emitter.WritePoint3D(context, state.ViewDirection, StringResources.GetString(922935574), 16);
                Emitter.WriteReal(context, StringResources.GetString(922935560), state.TwistAngle, 51);
                Emitter.WriteReal(context, StringResources.GetString(922935543), state.LensLength, 42);
                Emitter.WriteReal(context, StringResources.GetString(922935525), state.FrontClip, 43);
                Emitter.WriteReal(context, StringResources.GetString(922935506), state.BackClip, 44);
                Emitter.WriteShortValue(StringResources.GetString(922935488), state.ViewMode, context, 71);
                // RenderMode with group code 281 exists only from Release 2000 on.
                if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
                {
                    Emitter.WriteInt16(StringResources.GetString(922918851), state.RenderMode, context, 281);
                }
                // The whole block, from the defaults through the ambient colour, is written only
                // for Release 2007 and later, and it sits between RenderMode and LowerLeft.
                if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
                {
                    // The defaults are assigned to the record before the writes below, so DefaultLighting
                    // (292), DefaultLightingType (282) and the colour checksum go out with these values
                    // rather than the stored ones.
                    if (FeatureFlags.NeedsDefaults())
                    {
                        // Convert.ToChar(1) yields the character with code 1, so both lighting
                        // fields hold 1 when defaults are needed. The byte and Int16 writers below
                        // then receive that value.
                        state.DefaultLighting = Convert.ToChar(1);
                        state.DefaultLightingType = Convert.ToChar(1);
                        state.AmbientColor.Checksum = 250;
                    }
                    if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2004, context))
                    {
                        Emitter.WriteHandle(context, state.Sun, StringResources.GetString(922918833), 3, 361);
                    }
                    // From 2007 on, the handles are written in the order Background (332), VisualStyle (348),
                    // then Sun (361). Keep this order if fields are added.
                    if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
                    {
                        Emitter.WriteHandle(context, state.Background, StringResources.GetString(922918823), 4, 332);
                        Emitter.WriteHandle(context, state.VisualStyle, StringResources.GetString(922938332), 5, 348);
                        Emitter.WriteHandle(context, state.Sun, StringResources.GetString(922918833), 3, 361);
                    }
                    Emitter.WriteByte(StringResources.GetString(922918806), state.DefaultLighting, context, 292);
                    Emitter.WriteInt16(StringResources.GetString(922918781), state.DefaultLightingType, context, 282);
                    // LightBrightness (141) and Contrast (142) follow the two lighting fields, and
                    // the ambient colour closes the block with code 63.
                    Emitter.WriteReal(context, StringResources.GetString(922918752), state.LightBrightness, 141);
                    Emitter.WriteReal(context, StringResources.GetString(922918735), state.Contrast, 142);
                    // The colour is written from state.AmbientColor after its checksum may have been
                    // set to 250 above.
                    Emitter.WriteColor(context, StringResources.GetString(922942753), state.AmbientColor, 63);
                }
                Emitter.WritePoint2D(context, state.LowerLeft, StringResources.GetString(922935473), 10);
                Emitter.WritePoint2D(context, state.UpperRight, StringResources.GetString(922935456), 11);
                // UcsFollow goes out as a byte with group code 0 here, whereas the legacy branch writes
                // it as Int16 with code 71.
                Emitter.WriteByte(StringResources.GetString(922935438), state.UcsFollow, context, 0);
                // CircleZoom and SnapIsoPair use the bit-short writer here and the legacy
                // bit-short writer in the older branch; their group codes 72 and 78 match across
                // both branches.
                Emitter.WriteBitShort(StringResources.GetString(922935422), state.CircleZoom, context, 72);
                Emitter.WriteByte(StringResources.GetString(922935404), state.FastZoom, context, 73);
                // UcsIcon alone goes through WriteRawShort, while its neighbours FastZoom and
                // GridOn use WriteByte; all three keep the legacy codes 73, 74 and 76.
                Emitter.WriteRawShort(StringResources.GetString(922935389), state.UcsIcon, context, 74);
                Emitter.WriteByte(StringResources.GetString(922935375), state.GridOn, context, 76);
                Emitter.WritePoint2D(context, state.GridSpacing, StringResources.GetString(922935360), 15);
                Emitter.WriteByte(StringResources.GetString(922935345), state.SnapOn, context, 75);
                Emitter.WriteByte(StringResources.GetString(922935330), state.SnapStyle, context, 77);
                Emitter.WriteBitShort(StringResources.GetString(922935314), state.SnapIsoPair, context, 78);
                // When the font's char map format is 26, SnapRotation (50) and SnapBase (13) are left
                // out. SnapSpacing (14) is still written after them.
                if (fontFile.CharMap.Format != 26)
                {
                    // fontFile is consulted only by this condition within the method, and the
                    // legacy branch writes SnapRotation and SnapBase whatever the char map format.
                    // For example, format 4 writes codes 50, 13 and then 14, while format 26
                    // writes only 14.
                    Emitter.WriteReal(context, StringResources.GetString(922935296), state.SnapRotation, 50);
                    Emitter.WritePoint2D(context, state.SnapBase, StringResources.GetString(922918898), 13);
                }
                Emitter.WritePoint2D(context, state.SnapSpacing, StringResources.GetString(922918883), 14);
                // From Release 2000 on, the visibility flag, the UCS-per-viewport flag, the UCS origin
                // and axis points (110 to 112), the elevation and OrthographicType are appended after
                // SnapSpacing.
                if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
                {
                    // Hidden carries group code 0 and, unlike AspectRatio, is not gated by
                    // WriteOptionalFields, so it goes out for every Release 2000 or later file
                    // that reaches this branch.
                    Emitter.WriteByte(StringResources.GetString(922918720), state.Hidden, context, 0);
                    Emitter.WriteByte(StringResources.GetString(922918700), state.UcsPerViewport, context, 65);
                    Emitter.WritePoint3D(context, state.UcsOrigin, StringResources.GetString(922918688), 110);
                    Emitter.WritePoint3D(context, state.UcsXAxis, StringResources.GetString(922918675), 111);
                    Emitter.WritePoint3D(context, state.UcsYAxis, StringResources.GetString(922918661), 112);
                    Emitter.WriteReal(context, StringResources.GetString(922936395), state.Elevation, 146);
                    // OrthographicType with code 79 closes the Release 2000 block; GridFlags and
                    // GridMajor follow only when the file is also Release 2007 or later.
                    Emitter.WriteBitShort(StringResources.GetString(922936375), state.OrthographicType, context, 79);
                }
                // GridFlags (60) and GridMajor (61) go last, and only from 2007 on.
                if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
                {
                    Emitter.WriteBitShort(StringResources.GetString(922918647), state.GridFlags, context, 60);
                    Emitter.WriteBitShort(StringResources.GetString(922918630), state.GridMajor, context, 61);
                }
            }
            // This check sits outside both branches, so the NamedUcs (345) and BaseUcs (346) handles
            // follow whichever branch ran. The check uses FeatureFlags.IsAtLeast rather than
            // ServiceResolver.IsAtLeast.
            if (FeatureFlags.IsAtLeast(FormatVersion.Release2000, context))
            {
                Emitter.WriteHandle(context, state.NamedUcs, StringResources.GetString(922936254), 5, 345);
                Emitter.WriteHandle(context, state.BaseUcs, StringResources.GetString(922936269), 5, 346);
            }
        }
        // The return value is whatever EndObject yields; the branches above change only what was
        // written, not what is returned.
        return Emitter.EndObject();
    }

    /// <summary>
    /// Writes a table record holding only flags, a subclass marker and a name from the record's
    /// Viewport entry. The flags are written before the marker with code 70. They are also handed
    /// to WriteTextBlock along with the name and the arguments 4 and 0.
    /// </summary>
    public static int WriteViewportData(string recordName, ObjectRecord source, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext local = new WriteContext();
        WriteContext parent = context;
        Emitter.BeginTableRecord(context, source, recordName, objectType, local, parent);
        ViewportEntry viewport = source.Entries.Value.Table.Viewport;
        Emitter.WriteBitShort(StringResources.GetString(922893196), viewport.Common.Flags, context, 70);
        Emitter.WriteSubclassMarker(StringResources.GetString(922918613), context);
        Emitter.WriteTextBlock(viewport.Common.Name, StringResources.GetString(922893140), context, viewport.Common.Flags, 4, 0);
        return Emitter.EndObject();
    }

    /// <summary>
    /// Same sequence and resource keys as WriteViewportData, but flags and name come from the Layer
    /// entry; editing the field order in one leaves the other unchanged.
    /// </summary>
    public static int WriteLayerData(string recordName, ObjectRecord source, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext local = new WriteContext();
        WriteContext parent = context;
        Emitter.BeginTableRecord(context, source, recordName, objectType, local, parent);
        LayerEntry layer = source.Entries.Value.Table.Layer;
        Emitter.WriteBitShort(StringResources.GetString(922893196), layer.Common.Flags, context, 70);
        Emitter.WriteSubclassMarker(StringResources.GetString(922918613), context);
        Emitter.WriteTextBlock(layer.Common.Name, StringResources.GetString(922893140), context, layer.Common.Flags, 4, 0);
        return Emitter.EndObject();
    }

    /// <summary>
    /// Writes the Section73 label record with no version or flag checks. The subclass marker comes
    /// first, then Index (70), Text (300), OffsetX and OffsetY (140, 141) and Prefix (290). Text
    /// uses the same name resource key as the name field in WriteHeaderBlock.
    /// </summary>
    public static int WriteDimensionStyle(string recordName, ObjectRecord source, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext local = new WriteContext();
        WriteContext parent = context;
        Emitter.BeginTableRecord(context, source, recordName, objectType, local, parent);
        LabelRecord label = source.Entries.Value.Table.Section73;
        Emitter.WriteSubclassMarker(StringResources.GetString(922918595), context);
        Emitter.WriteBitShort(StringResources.GetString(922894074), label.Index, context, 70);
        Emitter.WriteString(StringResources.GetString(923145239), label.Text, context, 300);
        Emitter.WriteReal(context, StringResources.GetString(922918579), label.OffsetX, 140);
        Emitter.WriteReal(context, StringResources.GetString(922918561), label.OffsetY, 141);
        Emitter.WriteByte(StringResources.GetString(922918541), label.Prefix, context, 290);
        return Emitter.EndObject();
    }

    /// <summary>
    /// Writes the text style entry as a long fixed sequence of bit shorts, reals, colours, handles
    /// and bytes, with gates at a few points. Left depends on version and optional fields, and Kind
    /// on the value of Left. Position depends on WriteOptionalFields, and the last fields on
    /// Release 2010 and Release 2013.
    /// </summary>
    public static int WriteTextStyleData(string recordName, ObjectRecord source, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext local = new WriteContext();
        WriteContext parent = context;
        Emitter.BeginTableRecord(context, source, recordName, objectType, local, parent);
        TextStyleEntry style = source.Entries.Value.Table.TextStyle;
        Emitter.WriteSubclassMarker(StringResources.GetString(922918521), context);
        // For Release 2010 and later, Left is always written, with code 179. Before that it is
        // written only when optional fields are on, and then with code 0, so a pre-2010 file
        // without optional fields has no Left field.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            if (FeatureFlags.NeedsDefaults())
            {
                // Overwriting style.Left here also decides the Left >= 2 test further down, so
                // when defaults are needed on Release 2010 or later, Kind (297) is always written.
                style.Left = 2;
            }
            Emitter.WriteBitShort(StringResources.GetString(922891860), style.Left, context, 179);
        }
        else if (FeatureFlags.WriteOptionalFields)
        {
            Emitter.WriteBitShort(StringResources.GetString(922891860), style.Left, context, 0);
        }
        Emitter.WriteBitShort(StringResources.GetString(922918498), style.Top, context, 170);
        Emitter.WriteBitShort(StringResources.GetString(922918479), style.Middle, context, 171);
        Emitter.WriteBitShort(StringResources.GetString(922918459), style.Bottom, context, 172);
        Emitter.WriteBitLong(StringResources.GetString(922918440), style.Flags, context, 90);
        Emitter.WriteReal(context, StringResources.GetString(922918423), style.Radius, 40);
        Emitter.WriteReal(context, StringResources.GetString(922918401), style.Spacing, 41);
        Emitter.WriteBitShort(StringResources.GetString(922896368), style.Level, context, 173);
        Emitter.WriteColor(context, StringResources.GetString(922918378), style.Primary, 91);
        Emitter.WriteHandle(context, style.Head, StringResources.GetString(922918361), 5, 340);
        // The count goes through FeatureFlags.WriteCountField rather than an Emitter writer, with
        // group code 92.
        FeatureFlags.WriteCountField(StringResources.GetString(922928151), style.Count, context, 92);
        Emitter.WriteByte(StringResources.GetString(922918345), style.Prefix, context, 290);
        Emitter.WriteReal(context, StringResources.GetString(922918327), style.Ratio, 42);
        Emitter.WriteByte(StringResources.GetString(922918309), style.Suffix, context, 291);
        Emitter.WriteReal(context, StringResources.GetString(922918292), style.Opacity, 43);
        Emitter.WriteString(StringResources.GetString(922938156), style.Description, context, 3);
        Emitter.WriteHandle(context, style.Tail, StringResources.GetString(922918273), 5, 341);
        Emitter.WriteReal(context, StringResources.GetString(922918256), style.Angle, 44);
        Emitter.WriteString(StringResources.GetString(922918234), style.Caption, context, 300);
        Emitter.WriteHandle(context, style.Anchor, StringResources.GetString(922935862), 5, 342);
        Emitter.WriteBitShort(StringResources.GetString(922918215), style.Alignment, context, 174);
        Emitter.WriteBitShort(StringResources.GetString(922918197), style.Rows, context, 178);
        Emitter.WriteBitShort(StringResources.GetString(922918178), style.Justification, context, 175);
        Emitter.WriteBitShort(StringResources.GetString(922918156), style.Margin, context, 176);
        Emitter.WriteColor(context, StringResources.GetString(922935806), style.Secondary, 93);
        Emitter.WriteReal(context, StringResources.GetString(922935845), style.Threshold, 45);
        Emitter.WriteByte(StringResources.GetString(922918134), style.Enabled, context, 292);
        // The test reads style.Left whether or not Left itself was written. For example, a Release
        // 2007 file with optional fields off and Left = 3 writes no Left field but does write
        // Kind, while Left = 1 writes neither.
        if (style.Left >= 2)
        {
            Emitter.WriteByte(StringResources.GetString(922918113), style.Kind, context, 297);
        }
        Emitter.WriteReal(context, StringResources.GetString(922918090), style.Scale, 46);
        Emitter.WriteHandle(context, style.Reference, StringResources.GetString(922918072), 5, 343);
        Emitter.WriteColor(context, StringResources.GetString(922918060), style.Tertiary, 94);
        if (FeatureFlags.WriteOptionalFields)
        {
            // Position is the only 3D point in this record. It uses code 0 and is written only
            // when optional fields are on; the Symbol byte follows either way.
            Emitter.WritePoint3D(context, style.Position, StringResources.GetString(922918042), 0);
        }
        Emitter.WriteByte(StringResources.GetString(922918024), style.Symbol, context, 293);
        Emitter.WriteReal(context, StringResources.GetString(922918002), style.Density, 141);
        Emitter.WriteByte(StringResources.GetString(922917981), style.Separator, context, 294);
        Emitter.WriteBitShort(StringResources.GetString(922917956), style.Shade, context, 177);
        Emitter.WriteReal(context, StringResources.GetString(922938009), style.Offset, 142);
        Emitter.WriteByte(StringResources.GetString(922917933), style.Initial, context, 295);
        Emitter.WriteByte(StringResources.GetString(922917916), style.Visible, context, 296);
        Emitter.WriteReal(context, StringResources.GetString(922917896), style.Tolerance, 143);
        // The three Release 2010 fields go out as Steps, Repeat, then Phase, which is code order
        // 271, 273, 272, not ascending; reordering the calls changes the output.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            Emitter.WriteBitShort(StringResources.GetString(922917879), style.Steps, context, 271);
            Emitter.WriteBitShort(StringResources.GetString(922917862), style.Repeat, context, 273);
            Emitter.WriteBitShort(StringResources.GetString(922917845), style.Phase, context, 272);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, context))
        {
            // Tag (298) is written only from Release 2013 on and is the last field before
            // EndObject.
            Emitter.WriteByte(StringResources.GetString(922917825), style.Tag, context, 298);
        }
        return Emitter.EndObject();
    }

    /// <summary>
    /// Writes two or three fields, each named by the caller's prefix joined to a fixed suffix
    /// resource and using the group codes the caller supplies. Code is written as Int16 and
    /// Strength as a real. Index follows only when Code equals 1, so Code 0 gives two fields and
    /// Code 1 gives three, the third through FeatureFlags.WriteIndexField.
    /// </summary>
    public static void WritePrefixedValue(WriteContext context, string prefix, Marker2 marker, int codeGroup, int strengthGroup, int indexGroup)
    {
        Emitter.WriteInt16(prefix + StringResources.GetString(922917805), marker.Code, context, codeGroup);
        Emitter.WriteReal(context, prefix + StringResources.GetString(922917793), marker.Strength, strengthGroup);
        if (marker.Code == 1)
        {
            FeatureFlags.WriteIndexField(prefix + StringResources.GetString(922917779), marker.Index, context, indexGroup);
        }
    }

    /// <summary>
    /// Writes Pan, Gain and Kind as Int16 values, then the Samples array. Each name is formed from
    /// the prefix plus a suffix resource, and each code comes from the matching argument.
    /// </summary>
    public static void WriteDoubleArrayField(WriteContext context, string prefix, ChannelSettings settings, ObjectRecord source, int panGroup, int gainGroup, int kindGroup, int samplesGroup)
    {
        Emitter.WriteInt16(prefix + StringResources.GetString(922917768), settings.Pan, context, panGroup);
        Emitter.WriteInt16(prefix + StringResources.GetString(922917750), settings.Gain, context, gainGroup);
        Emitter.WriteInt16(prefix + StringResources.GetString(922917736), settings.Kind, context, kindGroup);
        // Array.ConvertAll throws on a null array, so a null Samples is passed on as null rather
        // than converted. Otherwise each double is boxed into an object element, which lets
        // WriteValueArray take an object array.
        object[] samples = settings.Samples == null
            ? null
            : Array.ConvertAll<double, object>(settings.Samples, value => value);
        Emitter.WriteValueArray(context, samples, prefix + StringResources.GetString(922917715), 16, samplesGroup);
    }

    /// <summary>
    /// Writes Volume, then the full Pan/Gain/Kind/Samples group, then Channel, then a
    /// channel-dependent tail. Channel 1 appends the Sound string. Channel 2 writes the
    /// Pan/Gain/Kind/Samples group a second time from the same settings and with the same group
    /// codes. Any other value ends after Channel.
    /// </summary>
    public static void WriteNestedRecord(WriteContext context, string prefix, ChannelSettings settings, ObjectRecord source, int volumeGroup, int channelGroup, int soundGroup, int panGroup, int gainGroup, int kindGroup, int samplesGroup)
    {
        Emitter.WriteReal(context, prefix + StringResources.GetString(922917696), settings.Volume, volumeGroup);
        WriteDoubleArrayField(context, prefix, settings, source, panGroup, gainGroup, kindGroup, samplesGroup);
        Emitter.WriteInt16(prefix + StringResources.GetString(922917677), settings.Channel, context, channelGroup);
        if (settings.Channel == 1)
        {
            Emitter.WriteString(prefix + StringResources.GetString(922917663), settings.Sound, context, soundGroup);
            // Returning here keeps Channel 1 away from the Channel 2 test; the two values exclude
            // each other anyway, so this only ends the method early.
            return;
        }
        if (settings.Channel == 2)
        {
            WriteDoubleArrayField(context, prefix, settings, source, panGroup, gainGroup, kindGroup, samplesGroup);
        }
    }
}
