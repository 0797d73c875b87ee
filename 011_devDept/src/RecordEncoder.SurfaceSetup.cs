/*
 * Serializes geometry and table records field by field, with each public method taking one slot
 * out of obj.Entries and passing its members to BlockEncoder along with a numeric group code. Most
 * methods follow one sequence: create a fresh start context, alias active to the caller's context,
 * run ProcessWithPreamble, write the fields, call ReportIfDiagnostic, and then write any handle
 * records. Which fields appear, and in what shape, depends on version checks in CodeTables and on
 * mode switches in FeatureFlags such as IsReading, IsWriting, IsTextOutput and exchange format. A
 * method returns 0 when it finishes and 64 when a count check fails partway through, which leaves
 * the remaining fields unwritten.
 */
using System;

internal sealed partial class RecordEncoder {

    #region Public Methods
    /// <summary>
    /// Emits one of two layouts for the Kappa slot, each behind its own version test. The layout
    /// below Release13 writes the pivot as a pair plus up to four optional fields. The layout at or
    /// above Release13 writes the code and the pivot triple first, then the real-valued fields.
    /// </summary>
    public static int WriteModeOneParams( string name,ObjectRecord obj,
      WriteContext context,FontFile file,ObjectType objectType ) {
        int error = 0;
        // start is a new, separate context, while active refers to the same context object the
        // caller passed in; both go to the preamble and diagnostic calls that bracket the field
        // writes.
        WriteContext  start = new WriteContext();
        WriteContext  active = context;
        BlockEncoder.ProcessWithPreamble( context, start, active, obj, name );
        ChannelTransform item = obj.Entries.Key.Slots.Kappa;
        if ( CodeTables.IsBelowLimit ( FormatVersion.Release13, context ) ) {
            BlockEncoder.WriteHeaderPair( context, item.Pivot, 10 );
            // HasOption is tested in turn against 1, 2, 4 and 8, and each nonzero result adds one
            // field. Example: if only the 1 and 4 tests pass, Rotation (40) and Angle (50) are
            // written, while Skew (41) and Code (70) are skipped.
            if ( FeatureFlags.HasOption( obj.Entries.Key, 1 ) != 0 ) {
               BlockEncoder.WriteDouble( context, item.Rotation, StringResources.GetString( 922927708 ), 40 );
            }
            if ( FeatureFlags.HasOption( obj.Entries.Key, 2 ) != 0 ) {
               BlockEncoder.WriteDouble( context, item.Skew, StringResources.GetString( 922927708 ), 41 );
            }
            if ( FeatureFlags.HasOption( obj.Entries.Key, 4 ) != 0 ) {
               BlockEncoder.WriteDouble( context, item.Angle, StringResources.GetString( 922927708 ), 50 );
            }
            if ( FeatureFlags.HasOption( obj.Entries.Key, 8 ) != 0 ) {
               BlockEncoder.WriteChar( context, item.Code, StringResources.GetString( 922894083 ), 70 );
            }
        }
        if ( CodeTables.IsAtOrAbove( FormatVersion.Release13, context ) ) {
            // In this layout the code comes first under group 0, and the pivot is a full triple
            // rather than the pair used in the older layout.
            BlockEncoder.WriteChar( context, item.Code, StringResources.GetString( 922894083 ), 0 );
            BlockEncoder.WriteTriple( context, item.Pivot, 10 );
            // In text output with a nonzero Code, Rotation and Skew go through WriteRealValue
            // here. When not reading, the block below also writes them through WriteDoubleAlt, so
            // groups 40 and 41 can pass through both calls.
            if ( FeatureFlags.IsTextOutput && item.Code !=0 ) {
               BlockEncoder.WriteRealValue( context, item.Rotation, StringResources.GetString( 922894092 ), 40 );
               BlockEncoder.WriteRealValue( context, item.Skew, StringResources.GetString( 922894092 ), 41 );
            }
            // The whole Rotation/Skew block is skipped in reading mode, so the sign handling
            // inside it only runs on the other path.
            if ( !FeatureFlags.IsReading ) {
               BlockEncoder.WriteDoubleAlt ( context, item.Rotation, StringResources.GetString( 922894092 ), 40 );
               // A negative Rotation is flipped to positive and copied into Skew, and no value is
               // written under code 41. Otherwise code 41 gets Skew.
               if ( item.Rotation < 0d ) {
                  item.Rotation = -item.Rotation;
                  item.Skew = item.Rotation;
               }
               else {
                  BlockEncoder.WriteDoubleAlt ( context, item.Skew, StringResources.GetString( 922894092 ), 41 );
               }
            }
            // Width (42) and Angle (50) are left out in exchange format, while Layer (91) between
            // them depends only on the Release2010 version check.
            if ( !FeatureFlags.IsExchangeFormat() ) {
               BlockEncoder.WriteDoubleAlt ( context, item.Width, StringResources.GetString( 922894092 ), 42 );
            }
            if ( CodeTables.IsAtOrAbove( FormatVersion.Release2010, context ) ) {
               BlockEncoder.WriteUInt32Alt( context, item.Layer, StringResources.GetString( 922894101 ), 91 );
            }
            if ( !FeatureFlags.IsExchangeFormat() ) {
               BlockEncoder.WriteDoubleAlt ( context, item.Angle, StringResources.GetString( 922894092 ), 50 );
            }
        }
        BlockEncoder.ReportIfDiagnostic( context, start, active, obj, file, error );
        return 0;
    }

    /// <summary>
    /// Writes the Lambda cursor as its code under group 0 and its position triple under group 10.
    /// This method has no version or mode branches, so every call emits the same two fields in the
    /// same order.
    /// </summary>
    public static int ResetLevelState( string name,ObjectRecord obj,
      WriteContext context,FontFile file,ObjectType objectType ) {
        WriteContext  start = new WriteContext();
        WriteContext  active = context;
        BlockEncoder.ProcessWithPreamble( context, start, active, obj, name );
        Cursor2 cursor = obj.Entries.Key.Slots.Lambda;
        BlockEncoder.WriteChar( context, cursor.Code, StringResources.GetString( 922894083 ), 0 );
        BlockEncoder.WriteTriple( context, cursor.Position, 10 );
        BlockEncoder.ReportIfDiagnostic( context, start, active, obj, file, 0 );
        return 0;
    }

    /// <summary>
    /// Writes the Section75 mesh batch from obj.Entries.Value.Table. It opens with OpenSession
    /// rather than ProcessWithPreamble, and it ends with EnsureDiagnostics instead of
    /// ReportIfDiagnostic. Revision serves both as a written field and as the element count of both
    /// arrays.
    /// </summary>
    public static int WriteEntryTables( string name,ObjectRecord obj,
      WriteContext context,FontFile file,ObjectType objectType ) {
        WriteContext  start = new WriteContext();
        WriteContext  active = context;
        BlockEncoder.OpenSession( context, start, active, obj, name );
        MeshBatch batch = obj.Entries.Value.Table.Section75;
        BlockEncoder.WriteUInt32Alt( context, batch.Revision, StringResources.GetString( 922894101 ), 0 );
        // Revision is written before this check, so when ExceedsLimit fires (limit 50000) the
        // output holds the count but no vertices or handles, and the method returns 64.
        if ( FeatureFlags.ExceedsLimit( batch.Revision, 50000 ) != 0 ) {
           return 64;
       }
       // For the vertex write, active is set to the fresh context and start to the caller's. The
       // assignment after the write points start back at the fresh context, so EnsureDiagnostics
       // receives the fresh context for both.
       active = start;
       start = context;
        // Vertices and Handles are both written with (int)Revision as their length, so each array
        // is expected to hold at least that many entries.
        BlockEncoder.WriteRecordArrayForward( context, batch.Vertices ,(int)batch.Revision ,0 ,0 );
        start = active;
        BlockEncoder.EnsureDiagnostics( context, start, active, obj, file );
        BlockEncoder.WriteRecordForward( context, batch.Pivot, StringResources.GetString( 922964414 ), 4, 0 );
        BlockEncoder.WriteRecordArray( context, batch.Handles, (int)batch.Revision, 4, 0 );
        // In exchange format each index writes its handle (331) and then its vertex (5) again as
        // single records, on top of the array writes above. Example: Revision 3 adds six records.
        if ( FeatureFlags.IsExchangeFormat() ) {
            for ( int index=0; index<batch.Revision; index++ ) {
               BlockEncoder.WriteRecordForward( context, batch.Handles[index], StringResources.GetString( 922964396 ), 4, 331 );
               BlockEncoder.WriteRecordForward( context, batch.Vertices[index], StringResources.GetString( 922964430 ), 0, 5 );
            }
        }
        return 0;
    }

    /// <summary>
    /// Writes the Sample quad: the entity header from Origin, the normal, and four corner triples
    /// under groups 13 through 16. The two handle records come after ReportIfDiagnostic, the same
    /// order the other entity writers use.
    /// </summary>
    public static int WriteSurfaceSetup( string name,ObjectRecord obj,
      WriteContext context,FontFile file,ObjectType objectType ) {
        int error = 0;
        WriteContext  start = new WriteContext();
        WriteContext  active = context;
        BlockEncoder.ProcessWithPreamble( context, start, active, obj, name );
        QuadPoints quad = obj.Entries.Key.Slots.Sample;
        WriteEntityHeader ( context, active, obj, quad.Origin );
        // The normal is written as a pair only when not compact, so compact output goes straight
        // from the header to the corners.
        if ( !FeatureFlags.IsCompact ) {
           BlockEncoder.WriteHeaderPair ( context, quad.Origin.Normal, 0 );
        }
        BlockEncoder.WriteTriple( context, quad.First, 13 );
        BlockEncoder.WriteTriple( context, quad.Second, 14 );
        BlockEncoder.WriteTriple( context, quad.Third, 15 );
        BlockEncoder.WriteTriple( context, quad.Fourth, 16 );
        BlockEncoder.ReportIfDiagnostic( context, start, active, obj, file, error );
        BlockEncoder.WriteRecordForward( context, quad.Origin.PrimaryHandle, StringResources.GetString( 922910998 ), 5, 0 );
        BlockEncoder.WriteRecordForward( context, quad.Origin.SecondaryHandle, StringResources.GetString( 922918072 ), 5, 0 );
        return 0;
    }

    /// <summary>
    /// Same frame as the quad writer, but the Omega normal is always written as a full triple,
    /// followed by Start, End and Direction under groups 13 to 15.
    /// </summary>
    public static int WriteSurfaceSetupAlt( string name,ObjectRecord obj,
      WriteContext context,FontFile file,ObjectType objectType ) {
        WriteContext  start = new WriteContext();
        WriteContext  active = context;
        BlockEncoder.ProcessWithPreamble( context, start, active, obj, name );
        SectionRecord2 section = obj.Entries.Key.Slots.Omega;
        WriteEntityHeader ( context, active, obj, section.Origin );
        BlockEncoder.WriteTriple( context, section.Origin.Normal, 0 );
        BlockEncoder.WriteTriple( context, section.Start, 13 );
        BlockEncoder.WriteTriple( context, section.End, 14 );
        BlockEncoder.WriteTriple( context, section.Direction, 15 );
        BlockEncoder.ReportIfDiagnostic( context, start, active, obj, file, 0 );
        BlockEncoder.WriteRecordForward( context, section.Origin.PrimaryHandle, StringResources.GetString( 922910998 ), 5, 0 );
        BlockEncoder.WriteRecordForward( context, section.Origin.SecondaryHandle, StringResources.GetString( 922918072 ), 5, 0 );
        return 0;
    }

    /// <summary>
    /// Writes the WeightedRecord. Here the Axis triple (15) comes before the normal (0), and the
    /// Weight (40) follows them.
    /// </summary>
    public static int WriteHeaderFlags( string name,ObjectRecord obj,
      WriteContext context,FontFile file,ObjectType objectType ) {
        WriteContext  start = new WriteContext();
        WriteContext  active = context;
        BlockEncoder.ProcessWithPreamble( context, start, active, obj, name );
        WeightedRecord record = obj.Entries.Key.Slots.WeightedRecord;
        WriteEntityHeader ( context, active, obj, record.Origin );
        BlockEncoder.WriteTriple( context, record.Axis, 15 );
        BlockEncoder.WriteTriple( context, record.Origin.Normal, 0 );
        BlockEncoder.WriteDoubleAlt( context, record.Weight, StringResources.GetString( 922894092 ), 40 );
        BlockEncoder.ReportIfDiagnostic( context, start, active, obj, file, 0 );
        BlockEncoder.WriteRecordForward( context, record.Origin.PrimaryHandle, StringResources.GetString( 922910998 ), 5, 0 );
        BlockEncoder.WriteRecordForward( context, record.Origin.SecondaryHandle, StringResources.GetString( 922918072 ), 5, 0 );
        return 0;
    }

    /// <summary>
    /// Writes the Chi segment, with two version gates choosing the point and scalar layouts.
    /// Example: at R_9 or below, Start and End are pairs and Curvature precedes Length (50, 52).
    /// Above R_12, Length is written first under group 0, followed by Curvature (50).
    /// </summary>
    public static int WriteMixedConfig( string name,ObjectRecord obj,
      WriteContext context,FontFile file,ObjectType objectType ) {
        int error = 0;
        WriteContext  start = new WriteContext();
        WriteContext  active = context;
        BlockEncoder.ProcessWithPreamble( context, start, active, obj, name );
        Segment5 segment = obj.Entries.Key.Slots.Chi;
        WriteEntityHeader ( context, active, obj, segment.Extent );
        if ( CodeTables.IsAtOrBelow ( FormatVersion.R_9, context ) ) {
            BlockEncoder.WriteHeaderPair( context, segment.Start, 13 );
            BlockEncoder.WriteHeaderPair( context, segment.End, 14 );
        }
        else {
            BlockEncoder.WriteTriple( context, segment.Start, 13 );
            BlockEncoder.WriteTriple( context, segment.End, 14 );
        }
        BlockEncoder.WriteTriple( context, segment.Extent.Normal, 0 );
        if ( CodeTables.IsAtOrBelow ( FormatVersion.R_12, context ) ) {
            BlockEncoder.WriteRealValue( context, segment.Curvature, StringResources.GetString( 922894092 ), 50 );
            BlockEncoder.WriteRealValue( context, segment.Length, StringResources.GetString( 922894092 ), 52 );
        }
        else {
            BlockEncoder.WriteDoubleAlt( context, segment.Length, StringResources.GetString( 922894092 ), 0 );
            BlockEncoder.WriteRealValue( context, segment.Curvature, StringResources.GetString( 922894092 ), 50 );
        }
        BlockEncoder.ReportIfDiagnostic( context, start, active, obj, file, error );
        BlockEncoder.WriteRecordForward( context, segment.Extent.PrimaryHandle, StringResources.GetString( 922910998 ), 5, 0 );
        BlockEncoder.WriteRecordForward( context, segment.Extent.SecondaryHandle, StringResources.GetString( 922918072 ), 5, 0 );
        return 0;
    }

    public static int WriteFlaggedLayout( string name,ObjectRecord obj,
      WriteContext context,FontFile file,ObjectType objectType ) {
        FontCollectionEntry entry;
        char  code;
        WriteContext  active;
        WriteContext  start;
        int error=0;
        start = new WriteContext();
        active = context;
        BlockEncoder.ProcessWithPreamble( context, start, active, obj, name );
        entry = obj.Entries.Key.Slots.Phi;
        WriteEntityHeader ( context, active, obj, entry.PrimaryFont );
        BlockEncoder.WriteTriple( context, entry.PrimaryFont.Normal, 0 );
        BlockEncoder.WriteTriple( context, entry.FirstRange, 13 );
        BlockEncoder.WriteTriple( context, entry.SecondRange, 14 );
        // Separator is written under group 15 after the two range triples, and its low bit then
        // feeds the font code adjustment below.
        BlockEncoder.WriteChar( context, entry.Separator, StringResources.GetString( 922894083 ), 15 );
        // The font code change sits after the Separator write, so it uses whatever Separator holds
        // once that call returns. It only runs in reading mode, so writing leaves Code untouched.
        if ( FeatureFlags.IsReading ) {
            code = entry.PrimaryFont.Code;
            // On read, bit 0 of Separator sets bit 128 (0x80) of the font code; when bit 0 is
            // clear, the code is masked with 127 (0x7F), which clears 0x80. Example: code
            // 0xC5 with an even Separator becomes 0x45.
            code = (char)( ( entry.Separator & 1 ) != 0 ? code | 128 : code & 127 );
            entry.PrimaryFont.Code = code;
        }
        BlockEncoder.ReportIfDiagnostic( context, start, active, obj, file, error );
        BlockEncoder.WriteRecordForward( context, entry.PrimaryFont.PrimaryHandle, StringResources.GetString( 922910998 ), 5, 0 );
        BlockEncoder.WriteRecordForward( context, entry.PrimaryFont.SecondaryHandle, StringResources.GetString( 922918072 ), 5, 0 );
        return 0;
    }

    /// <summary>
    /// Writes the TimedRecord: the Transform header and normal, then the Axis triple (15) and Time
    /// (40), with the handle records last.
    /// </summary>
    public static int WriteLevelBlock( string name,ObjectRecord obj,
      WriteContext context,FontFile file,ObjectType objectType ) {
        WriteContext  start = new WriteContext();
        WriteContext  active = context;
        BlockEncoder.ProcessWithPreamble( context, start, active, obj, name );
        TimedRecord record = obj.Entries.Key.Slots.TimedRecord;
        WriteEntityHeader ( context, active, obj, record.Transform );
        BlockEncoder.WriteTriple( context, record.Transform.Normal, 0 );
        BlockEncoder.WriteTriple( context, record.Axis, 15 );
        BlockEncoder.WriteDoubleAlt( context, record.Time, StringResources.GetString( 922894092 ), 40 );
        BlockEncoder.ReportIfDiagnostic( context, start, active, obj, file, 0 );
        BlockEncoder.WriteRecordForward( context, record.Transform.PrimaryHandle, StringResources.GetString( 922910998 ), 5, 0 );
        BlockEncoder.WriteRecordForward( context, record.Transform.SecondaryHandle, StringResources.GetString( 922918072 ), 5, 0 );
        return 0;
    }

    /// <summary>
    /// Writes the GlyphRecord. Between Release13 and Release14 the four points and Flags are
    /// written as plain triples. From Release2000 on, the Glyph char, the Shortcut-dependent anchor
    /// and the chained coordinate triples are written instead.
    /// </summary>
    public static int WriteChannelGroup2( string name,ObjectRecord obj,
      WriteContext context,FontFile file,ObjectType objectType ) {
        int error = 0;
        WriteContext  start = new WriteContext();
        WriteContext  active = context;
        BlockEncoder.ProcessWithPreamble( context, start, active, obj, name );
        GlyphRecord glyph = obj.Entries.Key.Slots.GlyphRecord;
        if ( CodeTables.IsWithinRange ( FormatVersion.Release13, FormatVersion.Release14, context ) ) {
            BlockEncoder.WriteTriple( context, glyph.Anchor, 10 );
            BlockEncoder.WriteTriple( context, glyph.Pivot, 11 );
            BlockEncoder.WriteTriple( context, glyph.Offset, 12 );
            BlockEncoder.WriteTriple( context, glyph.Scale, 13 );
            BlockEncoder.WriteShortField( context, glyph.Flags, StringResources.GetString( 922894110 ), 70 );
        }
        if ( CodeTables.IsAtOrAbove( FormatVersion.Release2000, context ) ) {
            BlockEncoder.WriteCharAlt( context, glyph.Glyph, StringResources.GetString( 923160805 ), 0 );
            if ( FeatureFlags.IsTextOutput ) {
               BlockEncoder.WriteEnvelope( context, glyph.Anchor, 10 );
            }
            // In reading mode, Anchor.Z is only read when Shortcut is 0; otherwise Z is set to 0.
            // Example: Shortcut 1 gives X and Y from groups 10 and 20, and Z becomes 0.
            if ( FeatureFlags.IsReading ) {
               BlockEncoder.WriteCharAlt( context, glyph.Shortcut, StringResources.GetString( 923160805 ), 0 );
               BlockEncoder.WriteDouble( context, glyph.Anchor.X, StringResources.GetString( 922927708 ), 10 );
               BlockEncoder.WriteDouble( context, glyph.Anchor.Y, StringResources.GetString( 922927708 ), 20 );
               if ( glyph.Shortcut !=0 ) {
                   glyph.Anchor.Z = 0d;
               }
               else {
                   BlockEncoder.WriteDouble( context, glyph.Anchor.Z, StringResources.GetString( 922927708 ), 30 );
               }
            }
            // The writing branch mirrors the reading branch field for field, writing Z (30) only
            // when Shortcut is 0. The two sides therefore agree on whether group 30 is present.
            if ( FeatureFlags.IsWriting ) {
               BlockEncoder.WriteCharAlt( context, glyph.Shortcut, StringResources.GetString( 923160805 ), 0 );
               BlockEncoder.WriteDouble( context, glyph.Anchor.X, StringResources.GetString( 922927708 ), 10 );
               BlockEncoder.WriteDouble( context, glyph.Anchor.Y, StringResources.GetString( 922927708 ), 20 );
               if ( glyph.Shortcut == 0 ) {
                  BlockEncoder.WriteDouble( context, glyph.Anchor.Z, StringResources.GetString( 922927708 ), 30 );
               }
            }
            // Each WriteCoordinateTriple call also receives the preceding point: Anchor for Pivot,
            // Pivot for Offset, and Offset for Scale.
            BlockEncoder.WriteCoordinateTriple( context, glyph.Pivot, glyph.Anchor, 11 );
            BlockEncoder.WriteCoordinateTriple( context, glyph.Offset, glyph.Pivot, 12 );
            BlockEncoder.WriteCoordinateTriple( context, glyph.Scale, glyph.Offset, 13 );
            // Flags (70) only follows when Glyph is 0.
            if ( glyph.Glyph == 0 ) {
               BlockEncoder.WriteShortField( context, glyph.Flags, StringResources.GetString( 922894110 ), 70 );
            }
        }
        BlockEncoder.ReportIfDiagnostic( context, start, active, obj, file, error );
        return 0;
    }

    /// <summary>
    /// Writes the Trims sprite table: header scalars, two bounding envelopes, and then Stride
    /// frames, each holding Mask lines that carry segment and fill parameter lists. Any count over
    /// its 5000 limit is reset to 0 and returns 64. That exit skips ReportIfDiagnostic and the
    /// final Clip record.
    /// </summary>
    public static int WriteRecordTable( string name,ObjectRecord obj,
      WriteContext context,FontFile file,ObjectType objectType ) {
        Sprite sprite;
        int frameIndex;
        int lineIndex;
        WriteContext  start;
        WriteContext  active;
        int error=0;
        start = new WriteContext();
        active = context;
        BlockEncoder.ProcessWithPreamble( context, start, active, obj, name );
        sprite = obj.Entries.Key.Slots.Trims;
        // In exchange format Clip is also written up front under 340, in addition to the Clip
        // record written at the end under 0.
        if ( FeatureFlags.IsExchangeFormat() ) {
            BlockEncoder.WriteRecordForward( context, sprite.Clip, StringResources.GetString( 922963915 ), 5, 340 );
        }
        BlockEncoder.WriteDoubleAlt( context, sprite.Scale, StringResources.GetString( 922894092 ), 40 );
        BlockEncoder.WriteChar( context, sprite.Layer, StringResources.GetString( 922894083 ), 70 );
        BlockEncoder.WriteEnvelope( context, sprite.Min, 10 );
        BlockEncoder.WriteEnvelope( context, sprite.Max, 210 );
        BlockEncoder.WriteUInt16Alt( context, sprite.Width, StringResources.GetString( 922894110 ), 71 );
        BlockEncoder.WriteChar( context, sprite.Mask, StringResources.GetString( 922894083 ), 73 );
        BlockEncoder.WriteUInt16Alt( context, sprite.Stride, StringResources.GetString( 922894110 ), 72 );
        // Stride is written before this check, so an oversized value is recorded as written but
        // then zeroed in the sprite before the method returns 64.
        if ( FeatureFlags.ExceedsLimit( sprite.Stride, 5000 ) != 0 ) {
           sprite.Stride = 0;
           return 64;
        }
        // Every frame uses the same line count, Mask, which is also copied into each frame's
        // LineCount. Example: Stride 2 and Mask 3 give six line entries, each with groups 74 and
        // 75 plus any parameter lists.
        for ( frameIndex=0; frameIndex<sprite.Stride; frameIndex++ ) {
            BlockEncoder.WriteEnvelope( context, sprite.Frames2[frameIndex].Vertex, 11 );
            BlockEncoder.WriteEnvelope( context, sprite.Frames2[frameIndex].VertexDirection, 12 );
            BlockEncoder.WriteEnvelope( context, sprite.Frames2[frameIndex].MiterDirection, 13 );
            sprite.Frames2[frameIndex].LineCount = sprite.Mask;
            for ( lineIndex=0; lineIndex<sprite.Mask ; lineIndex++ ) {
               BlockEncoder.WriteUInt16Alt( context, sprite.Frames2[frameIndex].Lines[lineIndex].SegmentParamCount, StringResources.GetString( 922894110 ), 74 );
               // SegmentParamCount is checked after its own write and before its list, so a count
               // over 5000 is zeroed and no further lines or frames are written.
               if ( FeatureFlags.ExceedsLimit( sprite.Frames2[frameIndex].Lines[lineIndex].SegmentParamCount, 5000 ) != 0 ) {
                   sprite.Frames2[frameIndex].Lines[lineIndex].SegmentParamCount = 0;
                   return 64;
               }
               if ( sprite.Frames2[frameIndex].Lines[lineIndex].SegmentParams != null ) {
                   // The parameter collection is converted to object[] through LINQ Cast and
                   // ToArray. SegmentParamCount, not the collection's length, sets how many
                   // entries WriteObjectArray handles under group 41.
                   BlockEncoder.WriteObjectArray( context, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<object>((System.Collections.IEnumerable)sprite.Frames2[frameIndex].Lines[lineIndex].SegmentParams)), StringResources.GetString( 922894092 ), sprite.Frames2[frameIndex].Lines[lineIndex].SegmentParamCount, 41 );
               }
               BlockEncoder.WriteUInt16Alt( context, sprite.Frames2[frameIndex].Lines[lineIndex].FillParamCount, StringResources.GetString( 922894110 ), 75 );
               if ( FeatureFlags.ExceedsLimit( sprite.Frames2[frameIndex].Lines[lineIndex].FillParamCount, 5000 ) != 0 ) {
                   sprite.Frames2[frameIndex].Lines[lineIndex].FillParamCount = 0;
                   return 64;
               }
               // Fill parameters follow the same pattern as the segment list: count (75), limit
               // check, then the list under 42 only when it is not null.
               if ( sprite.Frames2[frameIndex].Lines[lineIndex].FillParams != null ) {
                   BlockEncoder.WriteObjectArray( context, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<object>((System.Collections.IEnumerable)sprite.Frames2[frameIndex].Lines[lineIndex].FillParams)), StringResources.GetString( 922894092 ), sprite.Frames2[frameIndex].Lines[lineIndex].FillParamCount, 42 );
               }
            }
        }
        BlockEncoder.ReportIfDiagnostic( context, start, active, obj, file, error );
        // The Clip handle is the last record, after the diagnostic report, and it is written
        // whether or not exchange format already wrote it at the top.
        BlockEncoder.WriteRecordForward( context, sprite.Clip, StringResources.GetString( 922963915 ), 5, 0 );
        return 0;
    }
    #endregion
}
