/*
 * Fills two object records, a Style slot and a Fill slot of an ObjectRecord, by pulling field
 * after field from a WriteContext through the ServiceResolver and FeatureFlags helpers, which take
 * each target field by ref. Both methods share one pattern: BeginObject sets up a second context
 * for references and may swap in a third for strings, the fields are read in a fixed order with
 * FormatVersion checks choosing which optional groups are present, and EndObject closes the object
 * and gives the result. Counts read from the stream are capped before any loop uses them. A count
 * past its cap, an unknown node kind or an invalid angle zeroes the field involved and returns 64
 * at once, leaving the record partly filled.
 */
using System;

internal sealed partial class RecordEncoder {
    /// <summary>
    /// Reads a style object into binaryFile.Entries.Key.Slots.Style; the order of the calls below
    /// must match the stream exactly, since each read consumes the next value. It returns 64 on a
    /// rejected count or angle, and otherwise whatever EndObject returns.
    /// </summary>
    public static int SerializeV1(string file, ObjectRecord binaryFile, WriteContext binReader, FontFile localStruct, ObjectType currentBlock)
    {
        ConfigBlock3 block;
        int uintValue;
        int uintValue2;
        // Three contexts are in play: binReader for plain values, textReader (built from
        // binReader) for references and handles, and binReader2, which starts as binReader but is
        // passed by ref to BeginObject so it may be replaced before the string and label reads use
        // it.
        WriteContext textReader = new WriteContext(binReader);
        WriteContext binReader2 = binReader;
        ServiceResolver.BeginObject(binReader, binaryFile, file, currentBlock, textReader, ref binReader2);
        // block is taken from the record before anything is read, so every ref read below writes
        // straight into the Style slot of binaryFile.
        block = binaryFile.Entries.Key.Slots.Style;
        FeatureFlags.Prepare(binReader, binaryFile);
        // The leading Index exists only from Release2010 on; it is capped at 10, and a value over
        // the cap is cleared to 0 before the method gives up with 64.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, binReader))
        {
            ServiceResolver.ReadUShortField(binReader, ref block.Index, 270);
            if (FeatureFlags.CheckLimit(block.Index, 10) != 0)
            {
                block.Index = 0;
                return 64;
            }
        }
        _ = FlagSwitches.OptionOne;
        // RecordCount drives the outer loop; with a cap of 5000 a bad value is zeroed so later
        // code walking Records does not trust it.
        ServiceResolver.ReadUIntValue(binReader, ref block.Options.RecordCount, 0);
        if (FeatureFlags.CheckLimit(block.Options.RecordCount, 5000) != 0)
        {
            block.Options.RecordCount = 0u;
            return 64;
        }
        _ = FeatureFlags.DebugMode;
        int num;
        // The count is widened through ulong to long so a large uint cannot turn negative in the
        // comparison with the int index.
        for (int i = 0; i < (long)(ulong)block.Options.RecordCount; i++)
        {
            // The Records array is created lazily on the first pass, sized to RecordCount and
            // filled with fresh EntityRecord instances; when RecordCount is 0 the loop never runs
            // and Records is left as it was.
            if (block.Options.Records == null)
            {
                block.Options.Records = new EntityRecord[(int)block.Options.RecordCount];
                for (int j = 0; j < (long)(ulong)block.Options.RecordCount; j++)
                {
                    block.Options.Records[j] = new EntityRecord();
                }
            }
            FeatureFlags.ReadFlag(binReader, ref block.Options.Records[i].PrefixChar, 290);
            FeatureFlags.ReadFlag(binReader, ref block.Options.Records[i].SuffixChar, 291);
            // The two flags just read decide which link points follow: for example PrefixChar 1
            // and SuffixChar 0 reads only PrimaryLink, so the next value read is ItemCount rather
            // than SecondaryLink.
            if (block.Options.Records[i].PrefixChar != 0)
            {
                FeatureFlags.ReadPoint(binReader, ref block.Options.Records[i].PrimaryLink, 10);
            }
            if (block.Options.Records[i].SuffixChar != 0)
            {
                FeatureFlags.ReadPoint(binReader, ref block.Options.Records[i].SecondaryLink, 11);
            }
            FeatureFlags.ReadUInt(binReader, ref block.Options.Records[i].ItemCount, 0);
            if (FeatureFlags.CheckLimit(block.Options.Records[i].ItemCount, 5000) != 0)
            {
                block.Options.Records[i].ItemCount = 0u;
                return 64;
            }
            // Each of the ItemCount entries is a start and end point pair, read straight into the
            // existing Entries array.
            for (int k = 0; k < (long)(ulong)block.Options.Records[i].ItemCount; k++)
            {
                FeatureFlags.ReadPoint(binReader, ref block.Options.Records[i].Entries[k].Start, 11);
                FeatureFlags.ReadPoint(binReader, ref block.Options.Records[i].Entries[k].End, 12);
            }
            FeatureFlags.ReadUInt(binReader, ref block.Options.Records[i].Flags, 90);
            FeatureFlags.ReadDouble(binReader, ref block.Options.Records[i].Weight, 40);
            _ = FeatureFlags.DebugMode;
            FeatureFlags.ReadUInt(binReader, ref block.Options.Records[i].Count, 0);
            if (FeatureFlags.CheckLimit(block.Options.Records[i].Count, 5000) != 0)
            {
                block.Options.Records[i].Count = 0u;
                return 64;
            }
            // Count gives the number of ModelBlock items in this record; like Records, the Items
            // array is allocated on the first pass only.
            for (uintValue = 0; uintValue < (long)(ulong)block.Options.Records[i].Count; uintValue++)
            {
                if (block.Options.Records[i].Items == null)
                {
                    block.Options.Records[i].Items = new ModelBlock[(int)block.Options.Records[i].Count];
                    for (int l = 0; l < (long)(ulong)block.Options.Records[i].Count; l++)
                    {
                        block.Options.Records[i].Items[l] = new ModelBlock();
                    }
                }
                FeatureFlags.ReadUInt(binReader, ref block.Options.Records[i].Items[uintValue].ItemCount, 0);
                // ItemCount is passed by ref together with the Entries array, so the handle-array
                // read uses the count just read and may update it.
                ServiceResolver.ReadHandleArray(binReader, ref block.Options.Records[i].Items[uintValue].Entries, ref block.Options.Records[i].Items[uintValue].ItemCount, binaryFile, 10);
                FeatureFlags.ReadUInt(binReader, ref block.Options.Records[i].Items[uintValue].Revision, 0);
                // Revision serves as the shape count for this item; it is capped at 5000 like the
                // other counts and then sizes the lazily built Shapes array.
                if (FeatureFlags.CheckLimit(block.Options.Records[i].Items[uintValue].Revision, 5000) != 0)
                {
                    block.Options.Records[i].Items[uintValue].Revision = 0u;
                    return 64;
                }
                for (uintValue2 = 0; uintValue2 < (long)(ulong)block.Options.Records[i].Items[uintValue].Revision; uintValue2++)
                {
                    if (block.Options.Records[i].Items[uintValue].Shapes == null)
                    {
                        block.Options.Records[i].Items[uintValue].Shapes = new CellValue[(int)block.Options.Records[i].Items[uintValue].Revision];
                        for (int m = 0; m < (long)(ulong)block.Options.Records[i].Items[uintValue].Revision; m++)
                        {
                            block.Options.Records[i].Items[uintValue].Shapes[m] = new CellValue();
                        }
                    }
                    FeatureFlags.ReadPoint(binReader, ref block.Options.Records[i].Items[uintValue].Shapes[uintValue2].Start, 11);
                    FeatureFlags.ReadPoint(binReader, ref block.Options.Records[i].Items[uintValue].Shapes[uintValue2].End, 12);
                }
                FeatureFlags.ReadUInt(binReader, ref block.Options.Records[i].Items[uintValue].ShapeCount, 91);
                // Items carry a further run of fields only from Release2010 on; Origin and Target
                // go through textReader because they are references, while Settings is a label
                // read via binReader2.
                if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, binReader))
                {
                    FeatureFlags.ReadShort(binReader, ref block.Options.Records[i].Items[uintValue].Mode, 170);
                    ServiceResolver.ReadLabel(binReader, binReader2, block.Options.Records[i].Items[uintValue].Settings, 92);
                    ServiceResolver.ReadReference(textReader, 5, localStruct, binaryFile, ref block.Options.Records[i].Items[uintValue].Origin);
                    FeatureFlags.ReadInt(binReader, ref block.Options.Records[i].Items[uintValue].Index, 171);
                    FeatureFlags.ReadDouble(binReader, ref block.Options.Records[i].Items[uintValue].Scale, 40);
                    ServiceResolver.ReadReference(textReader, 5, localStruct, binaryFile, ref block.Options.Records[i].Items[uintValue].Target);
                    FeatureFlags.ReadUInt(binReader, ref block.Options.Records[i].Items[uintValue].Length, 93);
                }
            }
            // The per-record Tag appears only in Release2010 and later, and it is read after all
            // of the record's items.
            if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, binReader))
            {
                FeatureFlags.ReadShort(binReader, ref block.Options.Records[i].Tag, 271);
            }
            _ = FeatureFlags.DebugMode;
            // Each record is attached to block only once all of its fields and items have been
            // read.
            FeatureFlags.Attach(block.Options.Records[i], block);
        }
        // When OptionOne is off, the options gathered above get an extra pass through Deserialize
        // with all three contexts; the alignment fields that follow are read either way.
        if (!FlagSwitches.OptionOne)
        {
            Deserialize(binReader, textReader, binReader2, binaryFile, localStruct, block.Options);
        }
        _ = FeatureFlags.DebugMode;
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, binReader))
        {
            ServiceResolver.ReadUShortField(binReader, ref block.Options.FirstAlignment, 273);
            ServiceResolver.ReadUShortField(binReader, ref block.Options.SecondAlignment, 272);
        }
        _ = FeatureFlags.DebugMode;
        // From here the style's own scalar fields follow in fixed order; Head, Tail, Base and the
        // other references go through textReader, while strings use binReader2.
        ServiceResolver.ReadReferenceField(textReader, 5, localStruct, binaryFile, ref block.Head, 340);
        ServiceResolver.ReadUIntRaw(binReader, ref block.Mode, 90);
        ServiceResolver.ReadUShortField(binReader, ref block.Rate, 170);
        ServiceResolver.ReadString(binReader, binReader2, block.Primary, 91);
        ServiceResolver.ReadReferenceField(textReader, 5, localStruct, binaryFile, ref block.Tail, 341);
        ServiceResolver.ReadIntCast(ref block.Priority, 171, binReader);
        ServiceResolver.ReadCharCode(binReader, ref block.Prefix, 290);
        ServiceResolver.ReadCharCode(binReader, ref block.Postfix, 291);
        ServiceResolver.ReadRangedDouble(ref block.Angle, 41, binReader);
        // With Validate on, an angle that PrimitiveReader rejects is reset to 0.0 and the whole
        // read stops with 64; without Validate any value is kept.
        if (FeatureFlags.Validate && PrimitiveReader.IsInvalid(block.Angle))
        {
            block.Angle = 0.0;
            return 64;
        }
        FeatureFlags.ReadHandle(textReader, 5, localStruct, binaryFile, ref block.Pivot, 342);
        FeatureFlags.ReadDoubleValue(ref block.Radius, 42, binReader);
        ServiceResolver.ReadUShortField(binReader, ref block.Order, 172);
        ServiceResolver.ReadReferenceField(textReader, 5, localStruct, binaryFile, ref block.Base, 343);
        ServiceResolver.ReadUShortField(binReader, ref block.Slot, 173);
        ServiceResolver.ReadUShortField(binReader, ref block.Lane, 95);
        ServiceResolver.ReadUShortField(binReader, ref block.Track, 174);
        ServiceResolver.ReadUShortField(binReader, ref block.Level, 175);
        ServiceResolver.ReadString(binReader, binReader2, block.Secondary, 92);
        ServiceResolver.ReadCharCode(binReader, ref block.Marker, 292);
        FeatureFlags.ReadHandle(textReader, 5, localStruct, binaryFile, ref block.Parent, 344);
        ServiceResolver.ReadString(binReader, binReader2, block.Tertiary, 93);
        ServiceResolver.ReadPoint3DChecked(ref block.Measure, 10, binReader);
        ServiceResolver.ReadRangedDouble(ref block.Threshold, 43, binReader);
        ServiceResolver.ReadUShortField(binReader, ref block.Stride, 176);
        ServiceResolver.ReadCharCode(binReader, ref block.Toggle, 293);
        // The handler and attachment lists exist only for versions from Release2000 through
        // Release2007; newer streams skip straight to the Release2010 offsets.
        if (ServiceResolver.IsBetween(FormatVersion.Release2000, FormatVersion.Release2007, binReader))
        {
            ServiceResolver.ReadUIntValue(binReader, ref block.Depth, 0);
            if (FeatureFlags.CheckLimit(block.Depth, 5000) != 0)
            {
                block.Depth = 0u;
                return 64;
            }
            // Each of the Depth handlers pairs a flag with a reference and is attached to block as
            // soon as it is read.
            for (num = 0; num < (long)(ulong)block.Depth; num++)
            {
                FeatureFlags.ReadFlag(binReader, ref block.Handlers[num].Kind, 94);
                ServiceResolver.ReadReference(textReader, 5, localStruct, binaryFile, ref block.Handlers[num].Handle);
                FeatureFlags.Attach(block.Handlers[num], block);
            }
            ServiceResolver.ReadUIntValue(binReader, ref block.Total, 0);
            if (FeatureFlags.CheckLimit(block.Total, 5000) != 0)
            {
                block.Total = 0u;
                return 64;
            }
            // Attachments use reference kind 4 for their owner, unlike the kind 5 used for the
            // other references in this method, and each carries text, an index and a width.
            for (int n = 0; n < (long)(ulong)block.Total; n++)
            {
                ServiceResolver.ReadReference(textReader, 4, localStruct, binaryFile, ref block.Attachments[n].Owner);
                FeatureFlags.ReadText(binReader, ref block.Attachments[n].Text, binReader2, binaryFile, 302);
                FeatureFlags.ReadShort(binReader, ref block.Attachments[n].Index, 177);
                FeatureFlags.ReadDouble(binReader, ref block.Attachments[n].Width, 44);
                FeatureFlags.Attach(block.Attachments[n], block);
            }
            ServiceResolver.ReadCharCode(binReader, ref block.Glyph, 294);
            ServiceResolver.ReadUShortField(binReader, ref block.Span, 178);
            ServiceResolver.ReadUShortField(binReader, ref block.Step, 179);
            ServiceResolver.ReadRangedDouble(ref block.Weight, 45, binReader);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, binReader))
        {
            // From Release2010 on, Offset, Margin and Pad follow, then from Release2013 on, one
            // more char code, Hint.
            ServiceResolver.ReadUShortField(binReader, ref block.Offset, 271);
            ServiceResolver.ReadUShortField(binReader, ref block.Margin, 273);
            ServiceResolver.ReadUShortField(binReader, ref block.Pad, 272);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, binReader))
        {
            ServiceResolver.ReadCharCode(binReader, ref block.Hint, 295);
        }
        ServiceResolver.ReadVersion13Data(binReader, binaryFile);
        // EndObject receives all three contexts and its result becomes the method's return value
        // on the success path.
        return ServiceResolver.EndObject(binReader, textReader, binReader2, binaryFile, 0);
    }

    /// <summary>
    /// Reads a fill object into binaryFile.Entries.Key.Slots.Fill: optional chunk data first, then
    /// header values, a list of layers each holding either typed nodes or simple hatch points, an
    /// optional marker list and a closing segment list. Counts here are capped at 10000, and any
    /// rejected value returns 64.
    /// </summary>
    public static int SerializeV2(string file, ObjectRecord binaryFile, WriteContext binReader, FontFile localStruct, ObjectType currentBlock)
    {
        FillRecord block;
        int uintValue;
        int uintValue2;
        int num = 0;
        int num2;
        int num3;
        WriteContext binReader2;
        int num4;
        int num5;
        int num6;
        int num7;
        int num8;
        WriteContext textReader = new WriteContext(binReader);
        binReader2 = binReader;
        ServiceResolver.BeginObject(binReader, binaryFile, file, currentBlock, textReader, ref binReader2);
        block = binaryFile.Entries.Key.Slots.Fill;
        // The two DeserializeChunks calls depend on separate conditions, so both can run for one
        // object; their results are OR-ed into num.
        if (!FlagSwitches.OptionOne && ServiceResolver.IsAtLeast(FormatVersion.Release2004, binReader))
        {
            num |= DeserializeChunks(binReader, binReader2, binaryFile, block);
        }
        if (FlagSwitches.OptionFive && (int)binReader.MaintenanceVersion >= 25)
        {
            num |= DeserializeChunks(binReader, binReader2, binaryFile, block);
        }
        // Scale and Author are skipped for legacy input, so in that case the next values read are
        // Bounds and Locale.
        if (!FeatureFlags.IsLegacy())
        {
            ServiceResolver.ReadRangedDouble(ref block.Scale, 30, binReader);
        }
        _ = FeatureFlags.Verbose;
        ServiceResolver.ReadPoint3DChecked(ref block.Bounds, 210, binReader);
        // Bounds is passed to Normalize only when Validate is on.
        if (FeatureFlags.Validate)
        {
            PrimitiveReader.Normalize(block.Bounds);
        }
        if (!FeatureFlags.IsLegacy())
        {
            ServiceResolver.ReadTextValue(binReader, ref block.Author, binaryFile, binReader2, 2);
        }
        ServiceResolver.ReadCharCode(binReader, ref block.Locale, 70);
        ServiceResolver.ReadCharCode(binReader, ref block.Linked, 71);
        // Flags is used as the layer count, not as a bit set; it sizes the Layers array and the
        // loop below.
        ServiceResolver.ReadUIntValue(binReader, ref block.Flags, 91);
        if (FeatureFlags.CheckLimit(block.Flags, 10000) != 0)
        {
            block.Flags = 0u;
            return 64;
        }
        for (num2 = 0; num2 < (long)(ulong)block.Flags; num2++)
        {
            if (block.Layers == null)
            {
                block.Layers = new HatchData[(int)block.Flags];
                for (num4 = 0; num4 < (long)(ulong)block.Flags; num4++)
                {
                    block.Layers[num4] = new HatchData();
                }
            }
            FeatureFlags.ReadUInt(binReader, ref block.Layers[num2].startIndex, 92);
            // Bit value 2 of startIndex chooses the layer layout: clear means a list of typed
            // nodes, set means a list of hatch points. For example startIndex 5 (binary 101) takes
            // the node branch, while 6 (binary 110) takes the hatch branch.
            if ((block.Layers[num2].startIndex & 2u) == 0)
            {
                FeatureFlags.ReadUInt(binReader, ref block.Layers[num2].endIndex, 93);
                if (block.Layers[num2].endIndex > 10000)
                {
                    block.Layers[num2].endIndex = 0u;
                    return 64;
                }
                // Unlike the other arrays here, nodes is allocated up front and only when endIndex
                // is above 0, so a layer with no nodes keeps whatever nodes it had.
                if (block.Layers[num2].endIndex > 0)
                {
                    block.Layers[num2].nodes = new GlyphRecord[(int)block.Layers[num2].endIndex];
                    for (num5 = 0; num5 < (long)(ulong)block.Layers[num2].endIndex; num5++)
                    {
                        block.Layers[num2].nodes[num5] = new GlyphRecord();
                    }
                }
                object pvData = null;
                for (uintValue = 0; uintValue < (long)(ulong)block.Layers[num2].endIndex; uintValue++)
                {
                    // Each node starts with a kind value read as an object and cast to char; that
                    // char picks which fields follow in the switch.
                    FeatureFlags.ReadObject(binReader, ref pvData, StringResources.GetString(922894083), 72);
                    block.Layers[num2].nodes[uintValue].StartChar = (char)pvData;
                    switch (block.Layers[num2].nodes[uintValue].StartChar)
                    {
                        // Kind 1 holds two 2D points, Origin and Advance.
                        case '\x0001':
                            FeatureFlags.ReadPoint2D(ref block.Layers[num2].nodes[uintValue].Origin, binReader, 10);
                            FeatureFlags.ReadPoint2D(ref block.Layers[num2].nodes[uintValue].Advance, binReader, 11);
                            break;
                        // Kinds 2 and 3 share Extent, Descent, Width and Kind, but kind 2 reads
                        // Ascent where kind 3 reads a second point, Outline, and a Scale.
                        case '\x0002':
                            FeatureFlags.ReadPoint2D(ref block.Layers[num2].nodes[uintValue].Extent, binReader, 10);
                            FeatureFlags.ReadDouble(binReader, ref block.Layers[num2].nodes[uintValue].Ascent, 40);
                            FeatureFlags.ReadDouble(binReader, ref block.Layers[num2].nodes[uintValue].Descent, 50);
                            FeatureFlags.ReadDouble(binReader, ref block.Layers[num2].nodes[uintValue].Width, 51);
                            FeatureFlags.ReadFlag(binReader, ref block.Layers[num2].nodes[uintValue].Kind, 73);
                            break;
                        case '\x0003':
                            FeatureFlags.ReadPoint2D(ref block.Layers[num2].nodes[uintValue].Extent, binReader, 10);
                            FeatureFlags.ReadPoint2D(ref block.Layers[num2].nodes[uintValue].Outline, binReader, 11);
                            FeatureFlags.ReadDouble(binReader, ref block.Layers[num2].nodes[uintValue].Scale, 40);
                            FeatureFlags.ReadDouble(binReader, ref block.Layers[num2].nodes[uintValue].Descent, 50);
                            FeatureFlags.ReadDouble(binReader, ref block.Layers[num2].nodes[uintValue].Width, 51);
                            FeatureFlags.ReadFlag(binReader, ref block.Layers[num2].nodes[uintValue].Kind, 73);
                            break;
                        // Kind 4 reads its flags and both counts before checking either, so
                        // PointCount and DataOffset are each capped only just before the data they
                        // size is read.
                        case '\x0004':
                            FeatureFlags.ReadUInt(binReader, ref block.Layers[num2].nodes[uintValue].Flags, 94);
                            FeatureFlags.ReadFlag(binReader, ref block.Layers[num2].nodes[uintValue].Left, 73);
                            FeatureFlags.ReadFlag(binReader, ref block.Layers[num2].nodes[uintValue].Right, 74);
                            FeatureFlags.ReadUInt(binReader, ref block.Layers[num2].nodes[uintValue].PointCount, 95);
                            FeatureFlags.ReadUInt(binReader, ref block.Layers[num2].nodes[uintValue].DataOffset, 96);
                            if (block.Layers[num2].nodes[uintValue].PointCount > 10000)
                            {
                                block.Layers[num2].nodes[uintValue].PointCount = 0u;
                                return 64;
                            }
                            // PointCount values are read into Coordinates in one call, using the
                            // count just checked.
                            ServiceResolver.ReadValues(binReader, ref block.Layers[num2].nodes[uintValue].Coordinates, StringResources.GetString(922894092), block.Layers[num2].nodes[uintValue].PointCount, binaryFile, 40);
                            if (block.Layers[num2].nodes[uintValue].DataOffset > 10000)
                            {
                                block.Layers[num2].nodes[uintValue].DataOffset = 0u;
                                return 64;
                            }
                            for (int k = 0; k < (long)(ulong)block.Layers[num2].nodes[uintValue].DataOffset; k++)
                            {
                                if (block.Layers[num2].nodes[uintValue].Segments == null)
                                {
                                    block.Layers[num2].nodes[uintValue].Segments = new RunEntry[(int)block.Layers[num2].nodes[uintValue].DataOffset];
                                    for (num6 = 0; num6 < (long)(ulong)block.Layers[num2].nodes[uintValue].DataOffset; num6++)
                                    {
                                        block.Layers[num2].nodes[uintValue].Segments[num6] = new RunEntry();
                                    }
                                }
                                FeatureFlags.ReadPoint2D(ref block.Layers[num2].nodes[uintValue].Segments[k].Location, binReader, 10);
                                // Left decides whether each segment has a Value after its
                                // Location; with Left 0 a segment is a single point.
                                if (block.Layers[num2].nodes[uintValue].Left != 0)
                                {
                                    FeatureFlags.ReadDouble(binReader, ref block.Layers[num2].nodes[uintValue].Segments[k].Value, 40);
                                }
                            }
                            // From Release2010 on a kind 4 node ends with Tag, which serves as the
                            // count for Points, and then a Minimum and Maximum point.
                            if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, binReader))
                            {
                                FeatureFlags.ReadUInt(binReader, ref block.Layers[num2].nodes[uintValue].Tag, 97);
                                ServiceResolver.ReadItemArray(binReader, binaryFile, ref block.Layers[num2].nodes[uintValue].Points, block.Layers[num2].nodes[uintValue].Tag, 11);
                                FeatureFlags.ReadPoint2D(ref block.Layers[num2].nodes[uintValue].Minimum, binReader, 12);
                                FeatureFlags.ReadPoint2D(ref block.Layers[num2].nodes[uintValue].Maximum, binReader, 13);
                            }
                            break;
                        // Any other kind stops the whole read: the resolver is reset, the node
                        // kind is cleared to 0 and 64 is returned, since the size of the unknown
                        // node cannot be known.
                        default:
                            ServiceResolver.Reset();
                            block.Layers[num2].nodes[uintValue].StartChar = '\0';
                            return 64;
                    }
                }
            }
            else
            {
                // In the hatch layout side decides whether each point has a tolerance after it;
                // mode is stored but does not steer any read here.
                FeatureFlags.ReadFlag(binReader, ref block.Layers[num2].side, 72);
                FeatureFlags.ReadFlag(binReader, ref block.Layers[num2].mode, 73);
                FeatureFlags.ReadUInt(binReader, ref block.Layers[num2].endIndex, 93);
                if (block.Layers[num2].endIndex > 10000)
                {
                    block.Layers[num2].endIndex = 0u;
                    return 64;
                }
                for (uintValue2 = 0; uintValue2 < (long)(ulong)block.Layers[num2].endIndex; uintValue2++)
                {
                    if (block.Layers[num2].hatches == null)
                    {
                        block.Layers[num2].hatches = new StepContext[(int)block.Layers[num2].endIndex];
                        for (num7 = 0; num7 < (long)(ulong)block.Layers[num2].endIndex; num7++)
                        {
                            block.Layers[num2].hatches[num7] = new StepContext();
                        }
                    }
                    FeatureFlags.ReadPoint2D(ref block.Layers[num2].hatches[uintValue2].options, binReader, 10);
                    if (block.Layers[num2].side != 0)
                    {
                        FeatureFlags.ReadDouble(binReader, ref block.Layers[num2].hatches[uintValue2].tolerance, 42);
                    }
                }
            }
            FeatureFlags.ReadUInt(binReader, ref block.Layers[num2].count, 97);
            // With Validate on, block.Tag is sticky across layers: once nonzero it stays 1, and
            // otherwise it becomes 1 when this layer's startIndex has bit value 4. For example
            // layers with startIndex 4 then 0 leave Tag at 1. This runs before the count check
            // below.
            if (FeatureFlags.Validate)
            {
                if (block.Tag != 0 || (int)(block.Layers[num2].startIndex & 4u) != 0)
                {
                    block.Tag = '\u0001';
                }
                else
                {
                    block.Tag = '\0';
                }
            }
            if (FeatureFlags.CheckLimit(block.Layers[num2].count, 10000) != 0)
            {
                block.Layers[num2].count = 0u;
                return 64;
            }
            // The layer's sub-entities are read as count references of kind 4, and the layer is
            // attached to block only after them.
            ServiceResolver.ReadSubItems(textReader, localStruct, binaryFile, ref block.Layers[num2].subEntities, block.Layers[num2].count, 4, 330);
            FeatureFlags.Attach(block.Layers[num2], block);
        }
        ServiceResolver.ReadUShortField(binReader, ref block.Width, 75);
        ServiceResolver.ReadUShortField(binReader, ref block.Height, 76);
        // The marker section is present only when Locale is 0; Dpi acts as the marker count and
        // sizes the lazily allocated Markers array.
        if (block.Locale == 0)
        {
            ServiceResolver.ReadRangedDouble(ref block.Left, 52, binReader);
            ServiceResolver.ReadRangedDouble(ref block.Top, 41, binReader);
            ServiceResolver.ReadCharCode(binReader, ref block.Separator, 77);
            ServiceResolver.ReadUShortField(binReader, ref block.Dpi, 78);
            for (num3 = 0; num3 < block.Dpi; num3++)
            {
                if (block.Markers == null)
                {
                    block.Markers = new ElementRecord2[(int)block.Dpi];
                    for (num8 = 0; num8 < block.Dpi; num8++)
                    {
                        block.Markers[num8] = new ElementRecord2();
                    }
                }
                FeatureFlags.ReadDouble(binReader, ref block.Markers[num3].weight, 53);
                FeatureFlags.ReadRawPoint(ref block.Markers[num3].startPoint, binReader);
                FeatureFlags.ReadRawPoint(ref block.Markers[num3].endPoint, binReader);
                FeatureFlags.ReadShort(binReader, ref block.Markers[num3].flags, 79);
                // Each marker's short flags field is cast to uint and used as the number of
                // coordinate values to read.
                ServiceResolver.ReadValues(binReader, ref block.Markers[num3].coordinates, StringResources.GetString(922894092), (uint)block.Markers[num3].flags, binaryFile, 49);
                FeatureFlags.Attach(block.Markers[num3], block);
            }
        }
        // When HasTag is set, Tag is read from the stream and replaces any value set above;
        // whichever value ends up there decides whether PixelSize follows.
        if (FeatureFlags.HasTag)
        {
            ServiceResolver.ReadCharCode(binReader, ref block.Tag, 0);
        }
        if (block.Tag != 0)
        {
            ServiceResolver.ReadRangedDouble(ref block.PixelSize, 47, binReader);
        }
        // Version counts the trailing segments; it is capped at 10000 and zeroed with a 64 return
        // when over.
        ServiceResolver.ReadUIntValue(binReader, ref block.Version, 98);
        if (FeatureFlags.CheckLimit(block.Version, 10000) != 0)
        {
            block.Version = 0u;
            return 64;
        }
        ServiceResolver.ReadItemArray(binReader, binaryFile, ref block.Segments, block.Version, 10);
        if (FlagSwitches.OptionOne)
        {
            ServiceResolver.IsAtLeast(FormatVersion.Release2004, binReader);
        }
        ServiceResolver.ReadVersion13Data(binReader, binaryFile);
        // num is overwritten with EndObject's result, which is what the method returns on success.
        return num = ServiceResolver.EndObject(binReader, textReader, binReader2, binaryFile, 0);
    }
}
