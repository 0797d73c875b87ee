/*
 * Moves table-style records between an ObjectRecord and a WriteContext through static routines
 * that all take the same five parameters and return 0. They come in matched families: one routine
 * fills record fields through ServiceResolver Read calls passed by ref, one emits labelled fields
 * through Emitter, and one writes a body through BlockEncoder. Within a family, the fields follow
 * the same order and group codes, and the same FormatVersion and flag checks gate the optional
 * fields. Changing the order, a code or a gate in one member therefore needs the same change in
 * its partners. Each routine opens its record with a section context and the caller's context as
 * the outer context, then takes its entry from document.Entries.
 */
using System;
using System.Linq;
using System.Text;

internal sealed partial class RecordEncoder
{
    /// <summary>
    /// Emits the Pads entry as labelled fields in this order: a heading, then Length (71). For
    /// Release2000 or later it adds Revision (72), and StatusFlag (73) if extended mode is on. It
    /// then writes Id (90) unless EnableFirstFlags is set, the name text (310), and StatusFlag once
    /// more under code 0 for Release2000 or later.
    /// </summary>
    public static int WriteHeaderSection(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        // The section context is built from the caller's context, while outerContext stays the
        // caller's own object; BeginRecord receives both.
        WriteContext sectionContext = new WriteContext(context);
        WriteContext outerContext = context;
        Emitter.BeginRecord(context, document, name, objectType, sectionContext, outerContext);
        NamedEntry2 entry = document.Entries.Key.Slots.Pads;
        Emitter.WriteHeading(StringResources.GetString(922963613), context);
        Emitter.WriteUInt16(StringResources.GetString(922896368), entry.Length, context, 71);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            Emitter.WriteUInt16(StringResources.GetString(922917448), entry.Revision, context, 72);
            if (FeatureFlags.IsExtendedEnabled())
            {
                Emitter.WriteFlag(StringResources.GetString(922963593), entry.StatusFlag, context, 73);
            }
        }
        // The body writer emits Id unconditionally, so with EnableFirstFlags set the two outputs
        // carry different field sets.
        if (!FlagSwitches.EnableFirstFlags)
        {
            Emitter.WriteUInt32(StringResources.GetString(922963575), entry.Id, context, 90);
        }
        // Id is passed as the text length argument, cast to int.
        Emitter.WriteText(context, entry.Name, (int)entry.Id, StringResources.GetString(923162703), 310);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            // With extended mode on and Release2000 or later, StatusFlag appears twice, first
            // under 73 and then under 0.
            Emitter.WriteFlag(StringResources.GetString(922963593), entry.StatusFlag, context, 0);
        }
        return 0;
    }

    /// <summary>
    /// Writes the same Pads fields as WriteHeaderSection, but through BlockEncoder. The first
    /// version gate uses CodeTables.IsAtOrAbove and the last uses ServiceResolver.IsAtLeast.
    /// ReportIfDiagnostic closes the record with status, which stays 0.
    /// </summary>
    public static int WriteSectionBody(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        int status = 0;
        // Unlike the labelled writer, this section context is built without the caller's context.
        WriteContext sectionContext = new WriteContext();
        WriteContext outerContext = context;
        BlockEncoder.ProcessWithPreamble(context, sectionContext, outerContext, document, name);
        NamedEntry2 entry = document.Entries.Key.Slots.Pads;
        // Shared FeatureFlags state is reset before any field of this record is written.
        FeatureFlags.ResetState();
        BlockEncoder.WriteUInt16Alt(context, entry.Length, StringResources.GetString(922894110), 71);
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, context))
        {
            BlockEncoder.WriteUInt16Alt(context, entry.Revision, StringResources.GetString(922894110), 72);
            if (FeatureFlags.IsExtendedEnabled())
            {
                BlockEncoder.LogObject(context, entry.StatusFlag, StringResources.GetString(922894083), 73);
            }
        }
        // The property is read and its value discarded, so only what its getter does takes effect.
        _ = FeatureFlags.IsVerbose;
        BlockEncoder.WriteUInt32Alt(context, entry.Id, StringResources.GetString(922894101), 90);
        // The name characters go out only when Name is non-null and Id is positive. For example,
        // Id 0 or a null Name writes nothing under 310.
        if (entry.Name != null && entry.Id > 0)
        {
            FeatureFlags.WriteChars(context, entry.Name.ToCharArray(), (int)entry.Id, 310);
        }
        // The return value is ignored. The call matters because it overwrites Format, Tag, Origin
        // and Extent on the entry before StatusFlag is written.
        if (FlagSwitches.EnableSecondFlags)
        {
            CopyTrailingBytes(entry);
        }
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
        {
            BlockEncoder.LogObject(context, entry.StatusFlag, StringResources.GetString(922894083), 0);
        }
        BlockEncoder.ReportIfDiagnostic(context, sectionContext, outerContext, document, font, status);
        return 0;
    }

    /// <summary>
    /// Encodes the name as ASCII and points a local WriteContext at those bytes, with a length of
    /// 128 and the character tables of the entry's font. It then sets fixed values on the entry's
    /// Format, Tag, Origin and Extent. When Id exceeds 128, it copies the bytes past offset 128
    /// into a new array on that local context. The context is local, so only the changes to the
    /// entry outlive the call.
    /// </summary>
    public static int CopyTrailingBytes(NamedEntry2 entry)
    {
        uint remaining = 0;
        // A null Name becomes an empty string, giving an empty byte array. ASCII encoding yields
        // one byte per character.
        byte[] nameBytes = System.Text.Encoding.ASCII.GetBytes(entry.Name ?? string.Empty);
        WriteContext buffer = new WriteContext();
        buffer.Marker = (char)(0);
        buffer.Offset = 0;
        buffer.Length = 128;
        buffer.Buffer = nameBytes;
        // GetKey is called once for each table, so both tables come from whatever the two calls
        // return.
        buffer.PrimaryTable = entry.GetKey().Font.CharMap.PrimaryTable;
        buffer.SecondaryTable = entry.GetKey().Font.CharMap.SecondaryTable;
        entry.Format = 2;
        entry.Tag = StringResources.GetString(922963559).ToCharArray();
        entry.Origin.X = 30.13602472538446;
        entry.Origin.Y = -18.98882829402869;
        entry.Extent.X = 35.27188116753285;
        entry.Extent.Y = -22.39344715050545;
        // Marker and Offset are reset again, and Length now takes the full Id instead of 128.
        buffer.Marker = (char)0;
        buffer.Offset = 0;
        buffer.Length = entry.Id;
        if (entry.Id > 128)
        {
            // Only an Id above 128 gives a tail, e.g. Id 200 leaves 72 bytes; a smaller Id
            // leaves none.
            remaining = entry.Id - 128;
        }
        if (remaining > 0)
        {
            buffer.Buffer = new byte[remaining];
            // Array.Copy throws when nameBytes holds fewer than Id bytes. For example, a
            // 150-character name with Id 200 cannot supply 72 bytes from offset 128.
            System.Array.Copy(nameBytes, 128, buffer.Buffer, 0, (long)remaining);
        }
        return 0;
    }

    /// <summary>
    /// Fills the Nodes command from the context through ServiceResolver reads, passing each field
    /// by ref so the values land in the record. The field order and codes match
    /// WriteLayoutRecordFields and WriteLayoutRecordBody.
    /// </summary>
    public static int WriteLayoutRecord(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext sectionContext = new WriteContext(context);
        WriteContext outerContext = context;
        // The header read takes outerContext by ref, so later use of it sees whatever the header
        // read set.
        ServiceResolver.ReadCommandHeader(context, document, name, objectType, sectionContext, ref outerContext);
        Command2 command = document.Entries.Key.Slots.Nodes;
        FeatureFlags.BeginRead(context, document);
        ServiceResolver.ReadUIntValue(context, ref command.Id, 90);
        ServiceResolver.ReadPoint3DWrapper(ref command.Position, 10, context);
        ServiceResolver.ReadPoint3DWrapper(ref command.Output, 11, context);
        ServiceResolver.ReadPoint3DWrapper(ref command.Target, 12, context);
        ServiceResolver.ReadGlyph(ref command.Glyph, context, 13);
        // Both references are resolved against the section context, the font and the document
        // under code 5, with 340 for Owner and 360 for Tail.
        ServiceResolver.ReadReference(sectionContext, 5, font, document, ref command.Owner, 340);
        ServiceResolver.ReadUShortField(context, ref command.Priority, 70);
        ServiceResolver.ReadCharCode(context, ref command.Key, 280);
        ServiceResolver.ReadCharValue(context, ref command.Modifier, 281);
        ServiceResolver.ReadCharValue(context, ref command.Shift, 282);
        ServiceResolver.ReadCharValue(context, ref command.Alt, 283);
        ServiceResolver.ReadReference(sectionContext, 5, font, document, ref command.Tail, 360);
        // For Release2010 or later, Ctrl is read under code 0 here, and again after the glyph
        // array when extended mode is also on.
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            ServiceResolver.ReadCharCode(context, ref command.Ctrl, 0);
        }
        ServiceResolver.ReadUShortField(context, ref command.Mode, 71);
        // Mode 1 fixes Hash at 2 without reading code 91. For example, Mode 1 reads exactly two
        // items under 14, while Mode 0 reads the count stored under 91.
        if (command.Mode == 1)
        {
            command.Hash = 2;
        }
        else
        {
            ServiceResolver.ReadUIntValue(context, ref command.Hash, 91);
        }
        // Hash is checked against 5000 before it sizes the item array read under 14.
        FeatureFlags.CheckLimit(command.Hash, 5000);
        ServiceResolver.ReadItemArray(context, document, ref command.Glyphs, command.Hash, 14);
        if (FeatureFlags.IsExtendedEnabled() && ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            ServiceResolver.ReadCharCode(context, ref command.Ctrl, 0);
        }
        // Version-specific trailing data is read last, after every command field.
        ServiceResolver.ReadVersion13Data(context, document);
        return 0;
    }

    /// <summary>
    /// Emits the command fields as labelled entries in the same order and with the same codes that
    /// WriteLayoutRecord reads them.
    /// </summary>
    public static int WriteLayoutRecordFields(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext sectionContext = new WriteContext(context);
        WriteContext outerContext = context;
        Emitter.BeginRecord(context, document, name, objectType, sectionContext, outerContext);
        Command2 command = document.Entries.Key.Slots.Nodes;
        FeatureFlags.BeginWrite(context, document);
        Emitter.WriteHeading(StringResources.GetString(922963549), context);
        Emitter.WriteUInt32(StringResources.GetString(922891860), command.Id, context, 90);
        Emitter.WritePoint(context, command.Position, StringResources.GetString(922924278), 10);
        Emitter.WritePoint(context, command.Output, StringResources.GetString(922923601), 11);
        Emitter.WritePoint(context, command.Target, StringResources.GetString(922923590), 12);
        // The glyph goes out under group 13 here, as in the reader and the body writer.
        Emitter.WriteGlyph(context, command.Glyph, StringResources.GetString(922893222), 13);
        // References are written through the section context, whereas scalar fields go through the
        // caller's context.
        Emitter.WriteReference(sectionContext, command.Owner, StringResources.GetString(922923579), 5, 340);
        Emitter.WriteUInt16(StringResources.GetString(922923564), command.Priority, context, 70);
        Emitter.WriteChar(StringResources.GetString(922923544), command.Key, context, 280);
        Emitter.WriteChar(StringResources.GetString(922918752), command.Modifier, context, 281);
        Emitter.WriteChar(StringResources.GetString(922918735), command.Shift, context, 282);
        Emitter.WriteChar(StringResources.GetString(922923529), command.Alt, context, 283);
        Emitter.WriteReference(sectionContext, command.Tail, StringResources.GetString(922923518), 5, 360);
        if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            Emitter.WriteChar(StringResources.GetString(922923496), command.Ctrl, context, 0);
        }
        Emitter.WriteUInt16(StringResources.GetString(922923480), command.Mode, context, 71);
        // Mode 1 also overwrites the record's Hash with 2. A stored Hash of 7 is replaced, and
        // only two items go out under 14.
        if (command.Mode == 1)
        {
            command.Hash = 2;
        }
        else
        {
            Emitter.WriteUInt32(StringResources.GetString(922923455), command.Hash, context, 91);
        }
        // The limit is checked on the Hash value that is about to size WriteItems.
        FeatureFlags.CheckLimit(command.Hash, 5000);
        Emitter.WriteItems(context, StringResources.GetString(922923434), command.Glyphs, command.Hash, 14);
        if (FeatureFlags.IsExtendedEnabled() && ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
        {
            Emitter.WriteChar(StringResources.GetString(922923496), command.Ctrl, context, 0);
        }
        return 0;
    }

    /// <summary>
    /// Writes the command through BlockEncoder in the same field order. If ShouldSkip returns true,
    /// the method returns before any field and before ReportIfDiagnostic runs.
    /// </summary>
    public static int WriteLayoutRecordBody(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        int status = 0;
        WriteContext sectionContext = new WriteContext();
        WriteContext outerContext = context;
        BlockEncoder.ProcessWithPreamble(context, sectionContext, outerContext, document, name);
        Command2 command = document.Entries.Key.Slots.Nodes;
        if (FeatureFlags.ShouldSkip(context, document))
        {
            return 0;
        }
        BlockEncoder.WriteUInt32Alt(context, command.Id, StringResources.GetString(922894101), 90);
        BlockEncoder.WriteEnvelope(context, command.Position, 10);
        BlockEncoder.WriteEnvelope(context, command.Output, 11);
        BlockEncoder.WriteEnvelope(context, command.Target, 12);
        BlockEncoder.WritePair(context, command.Glyph, 13);
        // Owner and Tail go through the section context under code 5, as in the reader.
        BlockEncoder.WriteRecordForward(sectionContext, command.Owner, StringResources.GetString(922923579), 5, 340);
        BlockEncoder.WriteUInt16Alt(context, command.Priority, StringResources.GetString(922894110), 70);
        BlockEncoder.WriteCharAlt(context, command.Key, StringResources.GetString(923160805), 280);
        BlockEncoder.WriteChar(context, command.Modifier, StringResources.GetString(922894083), 281);
        BlockEncoder.WriteChar(context, command.Shift, StringResources.GetString(922894083), 282);
        BlockEncoder.WriteChar(context, command.Alt, StringResources.GetString(922894083), 283);
        BlockEncoder.WriteRecordForward(sectionContext, command.Tail, StringResources.GetString(922923579), 5, 360);
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
        {
            BlockEncoder.WriteCharAlt(context, command.Ctrl, StringResources.GetString(923160805), 0);
        }
        BlockEncoder.WriteUInt16Alt(context, command.Mode, StringResources.GetString(922894110), 71);
        // As in the other two command routines, Mode 1 forces Hash to 2 and omits code 91, so all
        // three stay in step on the array length.
        if (command.Mode == 1)
        {
            command.Hash = 2;
        }
        else
        {
            BlockEncoder.WriteUInt32Alt(context, command.Hash, StringResources.GetString(922894101), 91);
        }
        FeatureFlags.CheckLimit(command.Hash, 5000);
        // The glyph handles are written with the document passed along, using Hash as the count.
        BlockEncoder.WriteHandleArray(context, document, command.Glyphs, command.Hash, 14);
        if (FeatureFlags.IsExtendedEnabled() && CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
        {
            BlockEncoder.WriteCharAlt(context, command.Ctrl, StringResources.GetString(923160805), 0);
        }
        BlockEncoder.ReportIfDiagnostic(context, sectionContext, outerContext, document, font, status);
        return 0;
    }

    /// <summary>
    /// Reads Version (90) and Count (91) into Section77, which sits under Entries.Value rather than
    /// Entries.Key. Each value is checked against 5000 right after it is read, then the trailer is
    /// read.
    /// </summary>
    public static int WriteIndexRecord(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext sectionContext = new WriteContext(context);
        WriteContext outerContext = context;
        ServiceResolver.ReadDirectoryHeader(context, document, name, objectType, sectionContext, ref outerContext);
        TableDirectory directory = document.Entries.Value.Table.Section77;
        FeatureFlags.BeginRead(context, document);
        ServiceResolver.ReadUIntValue(context, ref directory.Version, 90);
        FeatureFlags.CheckLimit(directory.Version, 5000);
        ServiceResolver.ReadUIntValue(context, ref directory.Count, 91);
        FeatureFlags.CheckLimit(directory.Count, 5000);
        ServiceResolver.ReadTrailer(context, document);
        return 0;
    }

    /// <summary>
    /// Emits Section77 as a heading plus Version (90) and Count (91). Each value is checked against
    /// 5000 after it is written.
    /// </summary>
    public static int WriteIndexRecordFields(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext sectionContext = new WriteContext(context);
        WriteContext outerContext = context;
        Emitter.BeginTableRecord(context, document, name, objectType, sectionContext, outerContext);
        TableDirectory directory = document.Entries.Value.Table.Section77;
        FeatureFlags.BeginWrite(context, document);
        Emitter.WriteHeading(StringResources.GetString(922963531), context);
        Emitter.WriteUInt32(StringResources.GetString(922963507), directory.Version, context, 90);
        FeatureFlags.CheckLimit(directory.Version, 5000);
        Emitter.WriteUInt32(StringResources.GetString(922963493), directory.Count, context, 91);
        FeatureFlags.CheckLimit(directory.Count, 5000);
        return 0;
    }

    /// <summary>
    /// Opens the record with OpenSession instead of ProcessWithPreamble. If ShouldSkip returns
    /// true, nothing is written, and there is no closing ReportIfDiagnostic call.
    /// </summary>
    public static int WriteIndexRecordBody(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext sectionContext = new WriteContext(context);
        WriteContext outerContext = context;
        BlockEncoder.OpenSession(context, sectionContext, outerContext, document, name);
        TableDirectory directory = document.Entries.Value.Table.Section77;
        if (FeatureFlags.ShouldSkip(context, document))
        {
            return 0;
        }
        BlockEncoder.WriteUInt32Alt(context, directory.Version, StringResources.GetString(922894101), 90);
        BlockEncoder.WriteUInt32Alt(context, directory.Count, StringResources.GetString(922894101), 91);
        return 0;
    }

    /// <summary>
    /// Emits the two label points of the entry, First under 10 and Second under 11, after a
    /// heading.
    /// </summary>
    public static int WriteLabelPair(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext sectionContext = new WriteContext(context);
        WriteContext outerContext = context;
        Emitter.BeginRecord(context, document, name, objectType, sectionContext, outerContext);
        Emitter.WriteHeading(StringResources.GetString(922963479), context);
        Emitter.WriteLabel(context, document.Entries.Key.Slots.Labels.First, StringResources.GetString(922913015), 10);
        Emitter.WriteLabel(context, document.Entries.Key.Slots.Labels.Second, StringResources.GetString(922912651), 11);
        return 0;
    }

    /// <summary>
    /// Writes the same two points as triples with codes 10 and 11, then closes the record with
    /// status 0.
    /// </summary>
    public static int WriteLabelPairBody(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext sectionContext = new WriteContext(context);
        WriteContext outerContext = context;
        BlockEncoder.ProcessWithPreamble(context, sectionContext, outerContext, document, name);
        BlockEncoder.WriteTriple(context, document.Entries.Key.Slots.Labels.First, 10);
        BlockEncoder.WriteTriple(context, document.Entries.Key.Slots.Labels.Second, 11);
        BlockEncoder.ReportIfDiagnostic(context, sectionContext, outerContext, document, font, 0);
        return 0;
    }

    /// <summary>
    /// Writes the compressed block body in this order: header, header base (0), Start, Middle and
    /// End (13 to 15), Style (70), StartParam and EndParam (41, 42), Mode (71), and the two
    /// tangents (16, 17). The source handle and link references follow after ReportIfDiagnostic.
    /// </summary>
    public static int WriteCompressedBlock(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        WriteContext sectionContext = new WriteContext();
        WriteContext outerContext = context;
        BlockEncoder.ProcessWithPreamble(context, sectionContext, outerContext, document, name);
        CompressedBlockData block = document.Entries.Key.Slots.CompressedBlock;
        WriteBlockHeader(context, outerContext, document, block.Header);
        BlockEncoder.WriteTriple(context, block.Header.Base, 0);
        BlockEncoder.WriteTriple(context, block.Start, 13);
        BlockEncoder.WriteTriple(context, block.Middle, 14);
        BlockEncoder.WriteTriple(context, block.End, 15);
        BlockEncoder.WriteCharAlt(context, block.Style, StringResources.GetString(923160805), 70);
        BlockEncoder.WriteDoubleAlt(context, block.StartParam, StringResources.GetString(922894092), 41);
        BlockEncoder.WriteDoubleAlt(context, block.EndParam, StringResources.GetString(922894092), 42);
        BlockEncoder.WriteCharAlt(context, block.Mode, StringResources.GetString(923160805), 71);
        BlockEncoder.WriteTriple(context, block.FirstTangent, 16);
        BlockEncoder.WriteTriple(context, block.SecondTangent, 17);
        BlockEncoder.ReportIfDiagnostic(context, sectionContext, outerContext, document, font, 0);
        // These references are written after the diagnostic close and through the caller's
        // context, with codes 0 and 2 after the 5.
        BlockEncoder.WriteRecordForward(context, block.Header.SourceHandle, StringResources.GetString(922910998), 5, 0);
        BlockEncoder.WriteRecordForward(context, block.Header.Link, StringResources.GetString(922918072), 5, 2);
        return 0;
    }

    /// <summary>
    /// Writes the mesh as a series of count-then-data pairs. Stride (91) sizes Vertices, Flags (92)
    /// sizes Anchors, Generation (93) sizes Indices, Span (94) sizes the bone pairs, and Mark (95)
    /// sizes Weights. Depth and Phase follow, then the diagnostic close.
    /// </summary>
    public static int WriteRowEntries(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType objectType)
    {
        int status = 0;
        WriteContext sectionContext = new WriteContext();
        WriteContext outerContext = context;
        BlockEncoder.ProcessWithPreamble(context, sectionContext, outerContext, document, name);
        MeshData mesh = document.Entries.Key.Slots.Paths;
        BlockEncoder.WriteUInt16Alt(context, mesh.Version, StringResources.GetString(922894110), 71);
        BlockEncoder.WriteCharAlt(context, mesh.Shade, StringResources.GetString(923160805), 72);
        BlockEncoder.WriteUInt32Alt(context, mesh.Stride, StringResources.GetString(922894101), 91);
        // Vertices and Anchors both go out under code 10, each preceded by its own count.
        BlockEncoder.WriteEntityArray(context, mesh.Vertices, mesh.Stride, document, 10);
        BlockEncoder.WriteUInt32Alt(context, mesh.Flags, StringResources.GetString(922894101), 92);
        BlockEncoder.WriteEntityArray(context, mesh.Anchors, mesh.Flags, document, 10);
        BlockEncoder.WriteUInt32Alt(context, mesh.Generation, StringResources.GetString(922894101), 93);
        // Indices is boxed element by element into an object array, and Generation, cast to int,
        // gives the count written.
        BlockEncoder.WriteObjectArray(context, mesh.Indices.Cast<object>().ToArray(), StringResources.GetString(922894101), (int)mesh.Generation, 90);
        BlockEncoder.WriteUInt32Alt(context, mesh.Span, StringResources.GetString(922894101), 94);
        // Bones needs at least Span elements. Each bone adds two values, both under 90; for
        // example, Span 3 writes six values.
        for (int index = 0; index < mesh.Span; index++)
        {
            AqxElement bone = mesh.Bones[index];
            BlockEncoder.WriteUInt32Alt(context, bone.StartIndex, StringResources.GetString(922894101), 90);
            BlockEncoder.WriteUInt32Alt(context, bone.EndIndex, StringResources.GetString(922894101), 90);
        }
        BlockEncoder.WriteUInt32Alt(context, mesh.Mark, StringResources.GetString(922894101), 95);
        // Weights are written under 1400, with Mark cast to int as their count.
        BlockEncoder.WriteObjectArray(context, mesh.Weights.Cast<object>().ToArray(), StringResources.GetString(922894092), (int)mesh.Mark, 1400);
        // Depth and Phase are both written under code 0, so only their order tells them apart.
        BlockEncoder.WriteCharAlt(context, mesh.Depth, StringResources.GetString(923160805), 0);
        BlockEncoder.WriteCharAlt(context, mesh.Phase, StringResources.GetString(923160805), 0);
        BlockEncoder.ReportIfDiagnostic(context, sectionContext, outerContext, document, font, status);
        return 0;
    }
}
