internal sealed partial class RecordEncoder {
    /// <summary>
    /// Handles a record whose fields sit in slot Kappa, with two layouts chosen by format version.
    /// Before Release13 the pivot is always processed, and four optional fields follow, each gated
    /// by one bit of the record key: 1 for Rotation, 2 for Skew, 4 for Angle and 8 for Code. From
    /// Release13 on, Code and Pivot come first, then rotation and skew, Width, Layer (Release2010
    /// and later only) and Angle. Every path ends with ReadVersion13Data and then EndObject, whose
    /// value is returned.
    /// </summary>
    public static int WriteBaseSettings(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        // handleContext is a separate context built from the incoming one, and all handle calls in
        // these methods go through it. objectContext starts as the incoming context and may be
        // replaced by BeginObject through its ref parameter. Both are handed to EndObject, so
        // these three lines must stay before any field is touched.
        WriteContext handleContext = new WriteContext(context);
        WriteContext objectContext = context;
        ServiceResolver.BeginObject(context, record, name, objectType, handleContext, ref objectContext);
        ChannelTransform obj = record.Entries.Key.Slots.Kappa;
        if (ServiceResolver.IsBefore(FormatVersion.Release13, context))
        {
            ServiceResolver.ReadPoint3DRaw(ref obj.Pivot, context, 10);
            // The bits are tested independently, so any combination can be present. For example,
            // key bits 1 and 8 handle Rotation and Code but leave Skew and Angle untouched.
            if (FeatureFlags.TestFlag(record.Entries.Key, 1) != 0)
            {
                ServiceResolver.ReadBoundedDouble(record, context, ref obj.Rotation, 40);
            }
            if (FeatureFlags.TestFlag(record.Entries.Key, 2) != 0)
            {
                ServiceResolver.ReadBoundedDouble(record, context, ref obj.Skew, 41);
            }
            if (FeatureFlags.TestFlag(record.Entries.Key, 4) != 0)
            {
                ServiceResolver.ReadBoundedDouble(record, context, ref obj.Angle, 50);
            }
            if (FeatureFlags.TestFlag(record.Entries.Key, 8) != 0)
            {
                ServiceResolver.ReadCharValue(context, ref obj.Code, 70);
            }
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
        {
            ServiceResolver.ReadCharValue(context, ref obj.Code, 0);
            ServiceResolver.ReadPoint3DChecked(ref obj.Pivot, 10, context);
            // In legacy mode a nonzero Code brings in rotation and skew through the double
            // wrapper. If decoding is also on, the block below handles Rotation again.
            if (FeatureFlags.IsLegacyMode && obj.Code != 0)
            {
                ServiceResolver.ReadDoubleWrapper(ref obj.Rotation, 40, context);
                ServiceResolver.ReadDoubleWrapper(ref obj.Skew, 41, context);
            }
            if (FeatureFlags.IsDecoding)
            {
                ServiceResolver.ReadRangedDouble(ref obj.Rotation, 40, context);
                // A negative rotation is stored as its absolute value and copied into Skew, and no
                // separate Skew is processed. For example, -2.5 gives Rotation = 2.5 and Skew =
                // 2.5, while 3.0 keeps Rotation and then processes Skew on its own.
                if (obj.Rotation < 0.0)
                {
                    obj.Rotation = 0.0 - obj.Rotation;
                    obj.Skew = obj.Rotation;
                }
                else
                {
                    ServiceResolver.ReadRangedDouble(ref obj.Skew, 41, context);
                }
            }
            _ = FeatureFlags.IsEncoding;
            if (!FeatureFlags.IsTextMode())
            {
                ServiceResolver.ReadRangedDouble(ref obj.Width, 42, context);
            }
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
            {
                ServiceResolver.ReadUIntDelegate(context, ref obj.Layer, 91);
            }
            if (!FeatureFlags.IsTextMode())
            {
                ServiceResolver.ReadRangedDouble(ref obj.Angle, 50, context);
            }
        }
        ServiceResolver.ReadVersion13Data(context, record);
        return ServiceResolver.EndObject(context, handleContext, objectContext, record, 0);
    }

    /// <summary>
    /// Handles the slot Lambda record, which has only a Code character and a three-dimensional
    /// position, followed by the shared version-13 data. There is no handle field, so handleContext
    /// is used only to bracket the object for BeginObject and EndObject.
    /// </summary>
    public static int WriteTimerDefaults(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext objectContext = context;
        ServiceResolver.BeginObject(context, record, name, objectType, handleContext, ref objectContext);
        Cursor2 obj = record.Entries.Key.Slots.Lambda;
        ServiceResolver.ReadCharValue(context, ref obj.Code, 0);
        ServiceResolver.ReadPoint3DChecked(ref obj.Position, 10, context);
        _ = FeatureFlags.IsTextMode();
        ServiceResolver.ReadVersion13Data(context, record);
        return ServiceResolver.EndObject(context, handleContext, objectContext, record, 0);
    }

    /// <summary>
    /// Handles the slot Pi record: a flag, two characters, an optional handle count and a set of
    /// handles. The handle section is laid out by version range. Release13 to Release2000 carries
    /// exactly two single handles, Release2004 and later carries an array of HandleCount handles,
    /// and every version ends with the owner handle.
    /// </summary>
    public static int WriteModeFlags(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext objectContext = context;
        ServiceResolver.BeginObject(context, record, name, objectType, handleContext, ref objectContext);
        CharPair obj = record.Entries.Key.Slots.Pi;
        // Flag is forced to 1 whenever text mode is off. In text mode it keeps whatever value the
        // slot already holds.
        if (!FeatureFlags.IsTextMode())
        {
            obj.Flag = '\u0001';
        }
        FeatureFlags.ReadCharField(context, ref obj.FirstChar, 75);
        ServiceResolver.ReadCharValue(context, ref obj.SecondChar, 0);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
        {
            // HandleCount is processed only from Release2004, which matches the condition that
            // uses it below. This keeps the array length tied to a value handled in the same
            // version range.
            ServiceResolver.ReadUIntValue(context, ref obj.HandleCount, 0);
        }
        ServiceResolver.ReadVersion13Data(context, record);
        // The handle reads follow ReadVersion13Data, so the character fields and the handle fields
        // are handled in two separate phases for each object.
        if (FeatureFlags.IsVersionBetween(FormatVersion.Release13, FormatVersion.Release2000, context))
        {
            ServiceResolver.ReadHandle(handleContext, 4, fontFile, record, ref obj.FirstHandle, 0);
            ServiceResolver.ReadHandle(handleContext, 4, fontFile, record, ref obj.SecondHandle, 0);
        }
        if (FeatureFlags.IsVersionAtLeast(FormatVersion.Release2004, context))
        {
            // The array length comes directly from HandleCount. A count of 0 leads to an empty
            // handle array.
            ServiceResolver.ReadHandles(handleContext, ref obj.Handles, (int)obj.HandleCount, 3, fontFile, record);
        }
        ServiceResolver.ReadHandle(handleContext, 3, fontFile, record, ref obj.OwnerHandle, 0);
        return ServiceResolver.EndObject(context, handleContext, objectContext, record, 0);
    }

    /// <summary>
    /// Handles the slot Trims record: a nested table of Stride frames, each with Mask segments.
    /// Every segment holds a list of values and a list of fill values, each prefixed by its own
    /// count. Every count is checked against a limit before anything is allocated from it. If a
    /// limit is exceeded, the offending count is reset to 0 and 64 is returned at once, which skips
    /// ReadVersion13Data, the clip handle and EndObject.
    /// </summary>
    public static int WriteTableEntries(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext objectContext = context;
        ServiceResolver.BeginObject(context, record, name, objectType, handleContext, ref objectContext);
        Sprite obj = record.Entries.Key.Slots.Trims;
        _ = FeatureFlags.IsTextMode();
        ServiceResolver.ReadRangedDouble(ref obj.Scale, 40, context);
        ServiceResolver.ReadCharValue(context, ref obj.Layer, 70);
        ServiceResolver.ReadPoint3DWrapper(ref obj.Min, 10, context);
        ServiceResolver.ReadPoint3DWrapper(ref obj.Max, 210, context);
        ServiceResolver.ReadUShortField(context, ref obj.Width, 71);
        ServiceResolver.ReadCharPlain(ref obj.Mask, 73, context);
        ServiceResolver.ReadUShortField(context, ref obj.Stride, 72);
        // Stride is checked before Mask, so a record where both are too large reports only the
        // Stride failure and leaves Mask unchanged.
        if (FeatureFlags.ExceedsLimit(obj.Stride, 5000) != 0)
        {
            obj.Stride = 0;
            return 64;
        }
        if (FeatureFlags.ExceedsLimit(obj.Mask, 1000) != 0)
        {
            obj.Mask = '\0';
            return 64;
        }
        // The frame array is created only for a positive Stride. With Stride 0 the loop below runs
        // zero times, so Frames2 is never indexed.
        if (obj.Stride > 0)
        {
            obj.Frames2 = new Bundle[(int)obj.Stride];
            for (int i = 0; i < obj.Stride; i++)
            {
                obj.Frames2[i] = new Bundle();
            }
        }
        for (int j = 0; j < obj.Stride; j++)
        {
            FeatureFlags.ReadVector(ref obj.Frames2[j].Start, 11, context);
            FeatureFlags.ReadVector(ref obj.Frames2[j].Middle, 12, context);
            FeatureFlags.ReadVector(ref obj.Frames2[j].End, 13, context);
            // Each frame gets a Values allocation sized by Mask before its segments are filled.
            // The segments array is then created only when Mask is positive.
            ServiceResolver.AllocateValues(ref obj.Frames2[j].Values, (int)obj.Mask);
            if (obj.Mask > 0)
            {
                obj.Frames2[j].Segments = new Segment[(int)obj.Mask];
                for (int n = 0; n < obj.Mask; n++)
                {
                    obj.Frames2[j].Segments[n] = new Segment();
                }
            }
            for (int k = 0; k < obj.Mask; k++)
            {
                // Each segment handles its value count, checks it against the 5000 limit, and only
                // then handles that many values. The fill count and fill values are handled next
                // in the same way. A failure in any segment of any frame abandons the whole
                // record, leaving earlier frames filled and later ones at their defaults.
                FeatureFlags.ReadCount(context, ref obj.Frames2[j].Segments[k].ValueCount, 74);
                if (FeatureFlags.ExceedsLimit(obj.Frames2[j].Segments[k].ValueCount, 5000) != 0)
                {
                    obj.Frames2[j].Segments[k].ValueCount = 0;
                    return 64;
                }
                ServiceResolver.ReadValues(context, ref obj.Frames2[j].Segments[k].Values, StringResources.GetString(922894092), (uint)obj.Frames2[j].Segments[k].ValueCount, record, 41);
                FeatureFlags.ReadCount(context, ref obj.Frames2[j].Segments[k].FillCount, 75);
                if (FeatureFlags.ExceedsLimit(obj.Frames2[j].Segments[k].FillCount, 5000) != 0)
                {
                    obj.Frames2[j].Segments[k].FillCount = 0;
                    return 64;
                }
                ServiceResolver.ReadValues(context, ref obj.Frames2[j].Segments[k].FillValues, StringResources.GetString(922894092), (uint)obj.Frames2[j].Segments[k].FillCount, record, 42);
            }
        }
        ServiceResolver.ReadVersion13Data(context, record);
        // The clip handle is processed once per record, after all frames and the version-13 data.
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.Clip, 0);
        return ServiceResolver.EndObject(context, handleContext, objectContext, record, 0);
    }

    /// <summary>
    /// Handles the slot Range record as two checked points, Start followed by End, then the shared
    /// version-13 data. The same tag is passed for both points, so the fields are told apart only
    /// by their order.
    /// </summary>
    public static int WriteRangeHeader(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext objectContext = context;
        ServiceResolver.BeginObject(context, record, name, objectType, handleContext, ref objectContext);
        PointRange obj = record.Entries.Key.Slots.Range;
        ServiceResolver.ReadPoint3DChecked(ref obj.Start, 10, context);
        ServiceResolver.ReadPoint3DChecked(ref obj.End, 10, context);
        ServiceResolver.ReadVersion13Data(context, record);
        return ServiceResolver.EndObject(context, handleContext, objectContext, record, 0);
    }

    /// <summary>
    /// Handles the slot Shifts record. MinorVersion selects between two bodies. An odd MinorVersion
    /// leads to a style, kind, mode and code header, a weight list and sample rows, while any other
    /// value leads to a timestamp, two points and a point array. In both bodies MajorVersion is
    /// derived from the processed fields only when decoding is on.
    /// </summary>
    public static int WriteStatusBits(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext objectContext = context;
        ServiceResolver.BeginObject(context, record, name, objectType, handleContext, ref objectContext);
        FontFile2 obj = record.Entries.Key.Slots.Shifts;
        ServiceResolver.ReadUShortValue(context, ref obj.MinorVersion, 0);
        // For versions up to Release2013, decoding fills FileSize from MinorVersion: 1 gives 8 and
        // 2 gives 9, and any other value leaves it unchanged. If a version also passes the check
        // below, the value processed there replaces the one set here.
        if (ServiceResolver.IsAtMost(FormatVersion.Release2013, context))
        {
            if (FeatureFlags.IsDecoding)
            {
                if (obj.MinorVersion == 1)
                {
                    obj.FileSize = 8u;
                }
                else if (obj.MinorVersion == 2)
                {
                    obj.FileSize = 9u;
                }
            }
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, context))
        {
            ServiceResolver.ReadUIntValue(context, ref obj.FileSize, 0);
            ServiceResolver.ReadUIntValue(context, ref obj.TableCount, 0);
            // For Release2013 and later, MinorVersion is derived again. An odd FileSize sets it to
            // 2, and TableCount 15 then sets it to 1. The second test runs last, so FileSize 9
            // with TableCount 15 ends with MinorVersion 1.
            if ((obj.FileSize & 1) != 0)
            {
                obj.MinorVersion = 2;
            }
            if (obj.TableCount == 15)
            {
                obj.MinorVersion = 1;
            }
        }
        _ = FeatureFlags.IsTextMode();
        ServiceResolver.ReadUShortValue(context, ref obj.Reserved, 71);
        if ((obj.MinorVersion & 1) != 0)
        {
            ServiceResolver.ReadCharCode(context, ref obj.Style, 0);
            ServiceResolver.ReadCharCode(context, ref obj.Kind, 0);
            ServiceResolver.ReadCharCode(context, ref obj.Mode, 0);
            ServiceResolver.ReadRangedDouble(ref obj.Scale, 0, context);
            ServiceResolver.ReadRangedDouble(ref obj.Offset, 0, context);
            ServiceResolver.ReadUIntValue(context, ref obj.Checksum, 72);
            ServiceResolver.ReadUIntValue(context, ref obj.Revision, 73);
            // Checksum and Revision are both processed before either is checked. When a check
            // fails, the offending value is reset to 0 and 64 is returned, before weights, samples
            // or EndObject are handled.
            if (obj.Checksum > 5000)
            {
                obj.Checksum = 0;
                return 64;
            }
            if (obj.Revision > 5000)
            {
                obj.Revision = 0;
                return 64;
            }
            ServiceResolver.ReadCharCode(context, ref obj.Code, 0);
            _ = FeatureFlags.IsTextMode();
            if (FeatureFlags.IsDecoding)
            {
                // The components are packed into MajorVersion above a base of 8: Kind adds
                // directly, Mode is shifted by 1, Style by 2 and Code by 4. For example, Kind 1,
                // Mode 1, Style 0 and Code 1 give 8 + 1 + 2 + 0 + 16 = 27.
                obj.MajorVersion = (ushort)(8 + obj.Kind + (obj.Mode << 1) + (obj.Style << 2) + (obj.Code << 4));
            }
            // Checksum serves as the number of weights, so it is capped at 5000 above.
            ServiceResolver.ReadValues(context, ref obj.Weights, StringResources.GetString(922894092), obj.Checksum, record, 40);
            if (obj.Revision > 0)
            {
                obj.Samples = new SampleData[(int)obj.Revision];
                for (int i = 0; i < obj.Revision; i++)
                {
                    obj.Samples[i] = new SampleData();
                }
            }
            // Each sample row processes three coordinates together. UpperY is processed only when
            // Code is nonzero, and otherwise it is set to 0.0.
            for (int j = 0; j < obj.Revision; j++)
            {
                FeatureFlags.ReadCoordinates(ref obj.Samples[j].LowerX, ref obj.Samples[j].UpperX, ref obj.Samples[j].LowerY, 10, context);
                if (obj.Code == 0)
                {
                    obj.Samples[j].UpperY = 0.0;
                }
                else
                {
                    FeatureFlags.ReadDouble(context, ref obj.Samples[j].UpperY, 41);
                }
            }
        }
        else
        {
            if (FeatureFlags.IsDecoding)
            {
                // The mask clears bits 0 and 2 of FileSize, the result is shifted left by 7 and
                // truncated to 16 bits, and 40 is added. For example, FileSize 9 becomes 8, then
                // 1024, giving MajorVersion 1064. Scale and Offset are set to fixed defaults,
                // because this body does not process them.
                obj.MajorVersion = (ushort)(40 + (ushort)((obj.FileSize & 0xFFFFFFFFFFFFFFFAuL) << 7));
                obj.Scale = 1E-07;
                obj.Offset = 1E-07;
            }
            _ = FeatureFlags.IsTextMode();
            ServiceResolver.ReadRangedDouble(ref obj.Timestamp, 44, context);
            ServiceResolver.ReadPoint3DChecked(ref obj.Origin, 12, context);
            ServiceResolver.ReadPoint3DChecked(ref obj.Limit, 13, context);
            ServiceResolver.ReadUShortValue(context, ref obj.Alignment, 0);
            // Alignment is processed just before the points, and it is passed by reference
            // together with the array of points.
            ServiceResolver.ReadHandleArray(context, ref obj.Points, ref obj.Alignment, record, 11);
        }
        ServiceResolver.ReadVersion13Data(context, record);
        return ServiceResolver.EndObject(context, handleContext, objectContext, record, 0);
    }

    /// <summary>
    /// Handles the slot Chi record. Common data for the embedded Extent part comes first, then two
    /// end points, the normal, a length and a curvature. The owner handle and the layer handle
    /// follow the version-13 data, in that order.
    /// </summary>
    public static int WriteLinkSettings(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext objectContext = context;
        ServiceResolver.BeginObject(context, record, name, objectType, handleContext, ref objectContext);
        Segment5 obj = record.Entries.Key.Slots.Chi;
        WriteCommonData(context, objectContext, record, obj.Extent);
        _ = FeatureFlags.IsJsonMode;
        // Up to R_9 the end points use the raw three-dimensional path, and later versions use the
        // checked path. The tags are the same either way.
        if (ServiceResolver.IsAtMost(FormatVersion.R_9, context))
        {
            ServiceResolver.ReadPoint3DRaw(ref obj.Start, context, 13);
            ServiceResolver.ReadPoint3DRaw(ref obj.End, context, 14);
        }
        else
        {
            ServiceResolver.ReadPoint3DChecked(ref obj.Start, 13, context);
            ServiceResolver.ReadPoint3DChecked(ref obj.End, 14, context);
        }
        ServiceResolver.ReadPoint3DChecked(ref obj.Extent.Normal, 0, context);
        // The order of the two scalars depends on the version. Up to R_12, Curvature comes before
        // Length and each has its own tag. Later versions handle Length first through the ranged
        // path, then Curvature.
        if (ServiceResolver.IsAtMost(FormatVersion.R_12, context))
        {
            ServiceResolver.ReadDoubleWrapper(ref obj.Curvature, 50, context);
            ServiceResolver.ReadDoubleWrapper(ref obj.Length, 52, context);
        }
        else
        {
            ServiceResolver.ReadRangedDouble(ref obj.Length, 0, context);
            ServiceResolver.ReadDoubleWrapper(ref obj.Curvature, 50, context);
        }
        ServiceResolver.ReadVersion13Data(context, record);
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.Extent.OwnerHandle, 0);
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.Extent.LayerHandle, 0);
        return ServiceResolver.EndObject(context, handleContext, objectContext, record, 0);
    }

    /// <summary>
    /// Handles the slot Phi record: common data for PrimaryFont, a normal, two range points and a
    /// separator character, then the version-13 data, followed by the owner and layer handles.
    /// </summary>
    public static int WriteLinkFlags(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext objectContext = context;
        ServiceResolver.BeginObject(context, record, name, objectType, handleContext, ref objectContext);
        FontCollectionEntry obj = record.Entries.Key.Slots.Phi;
        WriteCommonData(context, objectContext, record, obj.PrimaryFont);
        ServiceResolver.ReadPoint3DChecked(ref obj.PrimaryFont.Normal, 0, context);
        ServiceResolver.ReadPoint3DChecked(ref obj.FirstRange, 13, context);
        ServiceResolver.ReadPoint3DChecked(ref obj.SecondRange, 14, context);
        ServiceResolver.ReadCharValue(context, ref obj.Separator, 0);
        if (FeatureFlags.IsDecoding)
        {
            char code = obj.PrimaryFont.Code;
            // Bit 0 of Separator controls bit 7 of PrimaryFont.Code, and the other bits of Code
            // are kept. For example, Code 0x05 with Separator 1 becomes 0x85, and Code 0x85 with
            // Separator 0 becomes 0x05.
            code = (((obj.Separator & 1) == 0) ? ((char)(code & 0x7Fu)) : ((char)(code | 0x80u)));
            obj.PrimaryFont.Code = code;
        }
        _ = FeatureFlags.IsJsonMode;
        ServiceResolver.ReadVersion13Data(context, record);
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.PrimaryFont.OwnerHandle, 0);
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.PrimaryFont.LayerHandle, 0);
        return ServiceResolver.EndObject(context, handleContext, objectContext, record, 0);
    }

    /// <summary>
    /// Handles the slot WeightedOrigin record: common data for Origin, a direction, the origin
    /// normal and a weight. The direction comes before the normal here, while the next method uses
    /// the opposite order, so these sequences cannot be shared.
    /// </summary>
    public static int WriteAddressConfig(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext objectContext = context;
        ServiceResolver.BeginObject(context, record, name, objectType, handleContext, ref objectContext);
        WeightedOrigin obj = record.Entries.Key.Slots.WeightedOrigin;
        WriteCommonData(context, objectContext, record, obj.Origin);
        _ = FeatureFlags.IsJsonMode;
        ServiceResolver.ReadPoint3DChecked(ref obj.Direction, 15, context);
        ServiceResolver.ReadPoint3DChecked(ref obj.Origin.Normal, 0, context);
        ServiceResolver.ReadRangedDouble(ref obj.Weight, 40, context);
        ServiceResolver.ReadVersion13Data(context, record);
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.Origin.OwnerHandle, 0);
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.Origin.LayerHandle, 0);
        return ServiceResolver.EndObject(context, handleContext, objectContext, record, 0);
    }

    /// <summary>
    /// Handles the slot TimedTransform record: common data for Transform, then the normal, a
    /// direction and a time value. The owner and layer handles come after the version-13 data.
    /// </summary>
    public static int WriteAddressGroup(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext objectContext = context;
        ServiceResolver.BeginObject(context, record, name, objectType, handleContext, ref objectContext);
        TimedTransform obj = record.Entries.Key.Slots.TimedTransform;
        WriteCommonData(context, objectContext, record, obj.Transform);
        _ = FeatureFlags.IsJsonMode;
        ServiceResolver.ReadPoint3DChecked(ref obj.Transform.Normal, 0, context);
        ServiceResolver.ReadPoint3DChecked(ref obj.Direction, 15, context);
        ServiceResolver.ReadRangedDouble(ref obj.Time, 40, context);
        ServiceResolver.ReadVersion13Data(context, record);
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.Transform.OwnerHandle, 0);
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.Transform.LayerHandle, 0);
        return ServiceResolver.EndObject(context, handleContext, objectContext, record, 0);
    }

    /// <summary>
    /// Handles the slot Omega record: common data for Origin, the normal, then the Start, End and
    /// Apex points, which use consecutive tags. The owner and layer handles follow the version-13
    /// data.
    /// </summary>
    public static int WriteChannelGroup(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext objectContext = context;
        ServiceResolver.BeginObject(context, record, name, objectType, handleContext, ref objectContext);
        SectionRecord2 obj = record.Entries.Key.Slots.Omega;
        WriteCommonData(context, objectContext, record, obj.Origin);
        _ = FeatureFlags.IsJsonMode;
        ServiceResolver.ReadPoint3DChecked(ref obj.Origin.Normal, 0, context);
        ServiceResolver.ReadPoint3DChecked(ref obj.Start, 13, context);
        ServiceResolver.ReadPoint3DChecked(ref obj.End, 14, context);
        ServiceResolver.ReadPoint3DChecked(ref obj.Apex, 15, context);
        ServiceResolver.ReadVersion13Data(context, record);
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.Origin.OwnerHandle, 0);
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.Origin.LayerHandle, 0);
        return ServiceResolver.EndObject(context, handleContext, objectContext, record, 0);
    }

    /// <summary>
    /// Handles the slot Sample record: common data for Origin, an optional normal and four corner
    /// points with consecutive tags. The owner and layer handles follow the version-13 data.
    /// </summary>
    public static int WriteChannelMask(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
    {
        WriteContext handleContext = new WriteContext(context);
        WriteContext objectContext = context;
        ServiceResolver.BeginObject(context, record, name, objectType, handleContext, ref objectContext);
        QuadPoints obj = record.Entries.Key.Slots.Sample;
        WriteCommonData(context, objectContext, record, obj.Origin);
        _ = FeatureFlags.IsJsonMode;
        // The normal is processed only outside JSON mode. In JSON mode Origin.Normal keeps the
        // value the slot already holds, while the four points are processed in every mode.
        if (!FeatureFlags.IsJsonMode)
        {
            ServiceResolver.ReadPoint3DRaw(ref obj.Origin.Normal, context, 0);
        }
        ServiceResolver.ReadPoint3DChecked(ref obj.First, 13, context);
        ServiceResolver.ReadPoint3DChecked(ref obj.Second, 14, context);
        ServiceResolver.ReadPoint3DChecked(ref obj.Third, 15, context);
        ServiceResolver.ReadPoint3DChecked(ref obj.Fourth, 16, context);
        ServiceResolver.ReadVersion13Data(context, record);
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.Origin.OwnerHandle, 0);
        ServiceResolver.ReadHandle(handleContext, 5, fontFile, record, ref obj.Origin.LayerHandle, 0);
        return ServiceResolver.EndObject(context, handleContext, objectContext, record, 0);
    }
}
