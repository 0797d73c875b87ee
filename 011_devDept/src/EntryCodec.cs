/// <summary>
/// Reads, writes and prints one ChannelData entry field by field. Each of the three static methods
/// follows nearly the same field order and is gated by the same ServiceResolver version checks.
/// ReadEntry fills the entry from a bit reader. WriteEntry sends each field with a label through
/// Emitter. PrintEntry sends the fields through BlockEncoder instead. Global switches in
/// FlagSwitches and FeatureFlags pick between alternative encodings at several points, and the
/// methods can change entry fields and SectionInfo.Revision as they go. Each method returns a
/// status bitmask in which bit 64 marks a description offset out of range or a revision clamped to
/// its section bound.
/// </summary>
internal sealed class EntryCodec {
    public EntryCodec() {
    }
    /// <summary>
    /// Walks the entry in stream order, so each read assumes every earlier, version-gated field has
    /// already been consumed. handleStream is used only by the whole-settings reads. stringStream
    /// is used only for the section string stream. Alongside the read, the method can raise
    /// ExtendedFlag, clamp section.Revision and append a frame to the font's glyphs.
    /// </summary>
    public static int ReadEntry(WriteContext reader,WriteContext stringStream,WriteContext handleStream,ChannelData entry,SectionInfo section,FontFile font){
        // Status bits are ORed in from each failing step and from DwgReader.ReadStringStream, so
        // one call can report several conditions at once.
        int status=0;
        ushort flagBits;
        if(ServiceResolver.IsAtLeast(FormatVersion.Release13,reader)){
            entry.DescriptionFlag=PrimitiveReader.ReadBit(reader);
            if(entry.DescriptionFlag!=0){
                // The flag is forced to 1 when the section metadata has entries, but with
                // EnableFirstFlags the bit read just below overwrites it.
                if(FlagSwitches.EnableSecondFlags&&(section.Metadata is not null)&&section.Metadata.EntryCount!=0)entry.ExtendedFlag='\u0001';
                if(FlagSwitches.EnableFirstFlags){
                    entry.ExtendedFlag=PrimitiveReader.ReadBit(reader);
                    entry.Timestamp=PrimitiveReader.ReadBitLongLong(reader);
                }else{
                    // Between Release13 and Release2007 the timestamp comes through a named-value
                    // read. From Release2010 on it is a bit long long. With neither case matching,
                    // it keeps its prior value.
                    if(ServiceResolver.IsBetween(FormatVersion.Release13,FormatVersion.Release2007,reader))ServiceResolver.ReadNamedValue(reader,StringResources.GetString(922893828), ref entry.Timestamp,0);
                    if(ServiceResolver.IsAtLeast(FormatVersion.Release2010,reader))entry.Timestamp=PrimitiveReader.ReadBitLongLong(reader);
                }
                bool withinSection=false, withinStream=false;
                // Timestamp serves as an offset into the data. With Sequence 100, an offset of 40
                // lies within the section. An offset of 150 with a reader length of 200 is still
                // accepted through the stream test. An offset of 250 fails both tests, so bit 64
                // is set unless OptionFive is on.
                if((long)entry.Timestamp<(long)(ulong)section.Sequence)withinSection=true;
                if(!withinSection&&(long)entry.Timestamp<reader.Length)withinStream=true;
                // A timestamp above long.MaxValue becomes negative when cast, so the sign check
                // rejects it even though the unsigned value would pass the range tests.
                if(((long)entry.Timestamp>=0L)&&(withinSection|withinStream))FeatureFlags.TransferText(ref entry.Description,(int)entry.Timestamp,reader,0);
                else if(!FlagSwitches.OptionFive)status|=64;
            }
        }
        // Only for versions between Release13 and Release14 is a section revision taken from the
        // stream and then checked against the section size.
        if(ServiceResolver.IsBetween(FormatVersion.Release13,FormatVersion.Release14,reader)){
            if(FlagSwitches.EnableSecondFlags)section.Revision=PrimitiveReader.ReadRawLong(reader);
            // OptionFour moves the reader to the bit position held in Revision before anything
            // else is read.
            if(FlagSwitches.OptionFour)PrimitiveReader.SeekBits(reader,section.Revision);
            if(FlagSwitches.EnableSecondFlags){
                // The bound is Sequence times eight. With Sequence 100 the limit is 800, so a
                // Revision of 900 is cut to 800 and bit 64 is set instead of reading the string
                // stream.
                if(section.Revision>section.Sequence*8u){
                    section.Revision=section.Sequence*8u;
                    status|=64;
                }else status|=DwgReader.ReadStringStream(reader,section,stringStream);
            }
        }
        // Mode and reactor count are read for every version, so they always follow the optional
        // description and revision data.
        entry.Mode=PrimitiveReader.ReadRawChar(reader);
        entry.ReactorCount=PrimitiveReader.ReadBitLong(reader);
        if(ServiceResolver.IsBetween(FormatVersion.Release13,FormatVersion.Release14,reader)){
            entry.NoLinksFlag=PrimitiveReader.ReadBit(reader);
            // With EnableSecondFlags and the bit set, PlotStyleFlag becomes 0. From Release2000
            // on, the raw plot-style read further down replaces it.
            if(FlagSwitches.EnableSecondFlags&&entry.NoLinksFlag!=0)entry.PlotStyleFlag=(char)(entry.NoLinksFlag!=0?0:3);
        }
        // Release2004 splits these two reads, so exactly one of the two bits is consumed for any
        // version.
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2004,reader))entry.XDictionaryMissing=PrimitiveReader.ReadBit(reader);
        if(ServiceResolver.IsBefore(FormatVersion.Release2004,reader))entry.LegacyFlag=PrimitiveReader.ReadBit(reader);
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2013,reader)){
            entry.BinaryDataFlag=PrimitiveReader.ReadBit(reader);
            // A frame is built and appended to the font's glyph list only when the flag is set and
            // ObjectFactory reports that a frame can be made for this section.
            if(FlagSwitches.EnableSecondFlags&&entry.BinaryDataFlag!=0&&ObjectFactory.CanCreateFrame(section)){
                Frame2 frame=ObjectFactory.CreateFrame(5,section.Details.Handle);
                TextUtilities.AppendItem(section.Owner,ref font.Descent,font.Glyphs,frame);
            }
        }
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2004,reader)){
            // With EnableFirstFlags the settings come in one call from the handle stream, and the
            // field-by-field decoding below is skipped.
            if(FlagSwitches.EnableFirstFlags)ServiceResolver.ReadSettings(reader,handleStream,entry.Settings,0);
            if(!FlagSwitches.EnableFirstFlags){
                // In passive mode only Checksum is read, and only when it is not already 256.
                // Otherwise the packed RawValue is read for splitting below.
                if(FeatureFlags.IsPassive()){
                    if(entry.Settings.Checksum!=256)entry.Settings.Checksum=(short)PrimitiveReader.ReadBitShort(reader);
                }else entry.Settings.RawValue=PrimitiveReader.ReadBitShort(reader);
                if(FlagSwitches.EnableSecondFlags){
                    // RawValue 8453 (0x2105) gives FlagBits 33 and Checksum 261. Bit 8 lands in
                    // both, because the 511 mask keeps nine bits.
                    entry.Settings.FlagBits=(ushort)(entry.Settings.RawValue>>8);
                    entry.Settings.Checksum=(short)(entry.Settings.RawValue&511);
                    entry.Settings.Extra=0;
                }
                // This copy of FlagBits decides which optional settings fields follow, so it must
                // be taken after any split above.
                flagBits=entry.Settings.FlagBits;
                if((flagBits&32)!=0){
                    // Casting to char keeps only the low 16 bits of the value read.
                    if(!FlagSwitches.OptionOne)entry.Settings.Code=(char)PrimitiveReader.ReadBitLong(reader);
                    if(FlagSwitches.EnableSecondFlags){
                        // CodeType is taken from Code shifted right by 24, and Code is then cut to
                        // its low eight bits.
                        entry.Settings.CodeType=(char)(entry.Settings.Code>>24);
                        entry.Settings.Code=(char)(entry.Settings.Code&255);
                    }
                    // With UseColorFlags, CodeType is read explicitly and replaces any value
                    // derived above.
                    if(FeatureFlags.UseColorFlags)entry.Settings.CodeType=PrimitiveReader.ReadRawChar(reader);
                }
                // Bits 64 and 128 are exclusive here: when 64 is set only the reference is read,
                // and Extra is read only for 128 without 64, outside passive mode.
                if((flagBits&64)!=0)ServiceResolver.ReadReference(reader,0,font,section,ref entry.Settings.Details,0);
                else if((flagBits&128)!=0&&!FeatureFlags.IsPassive())entry.Settings.Extra=PrimitiveReader.ReadBitLong(reader);
                // Both tests need bit 64 plus a low bit. FlagBits 67 matches both masks, so a
                // title and then a book name are read. FlagBits 65 reads only the title.
                if((flagBits&65)==65)entry.Settings.Title=PrimitiveReader.ReadText(reader);
                if((flagBits&66)==66)entry.Settings.BookName=PrimitiveReader.ReadText(reader);
                // In passive mode a CodeType of 3 triggers one more read that replaces Code.
                if(FeatureFlags.IsPassive()&&(flagBits&32)!=0&&entry.Settings.CodeType==3)entry.Settings.Code=(char)PrimitiveReader.ReadBitLong(reader);
            }
        }else ServiceResolver.ReadSettings(reader,handleStream,entry.Settings,0);
        // Weight is read through the ranged-double helper with 48 unless in passive mode, where it
        // keeps its current value.
        if(!FeatureFlags.IsPassive())ServiceResolver.ReadRangedDouble(ref entry.Weight,48,reader);
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,reader)){
            entry.PlotStyleFlag=PrimitiveReader.ReadRawChar(reader);
            entry.PlotStyleMode=PrimitiveReader.ReadRawChar(reader);
        }
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2007,reader)){
            entry.MaterialFlag=PrimitiveReader.ReadRawChar(reader);
            // The material reference is read only in passive mode and only when the material flag
            // is nonzero. Shadow flags follow in either case.
            if(FeatureFlags.IsPassive()&&entry.MaterialFlag!=0)ServiceResolver.ReadReference(reader,0,font,section,ref entry.MaterialReference,0);
            entry.ShadowFlags=PrimitiveReader.ReadRawByte(reader);
        }
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2010,reader)){
            entry.FullVisualStyle=PrimitiveReader.ReadBit(reader);
            entry.FaceVisualStyle=PrimitiveReader.ReadBit(reader);
            entry.EdgeVisualStyle=PrimitiveReader.ReadBit(reader);
        }
        // In passive mode Visibility is read only when it is already nonzero, so a zero value
        // leaves the stream untouched.
        if(FeatureFlags.IsPassive()){
            if(entry.Visibility!=0)entry.Visibility=PrimitiveReader.ReadBitShort(reader);
        }else entry.Visibility=PrimitiveReader.ReadBitShort(reader);
        // LineWeight is the last field. It is read from Release2000 on unless OptionOne is set.
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,reader)&&!FlagSwitches.OptionOne)entry.LineWeight=PrimitiveReader.ReadRawByte(reader);
        return status;
    }
    /// <summary>
    /// Emits the entry in the same order and under the same version gates as ReadEntry, giving each
    /// value a resource-string label. It does not take a handle stream, so whole-settings emission
    /// goes through Emitter.EmitSettings on the writer. Unlike ReadEntry, it never appends a frame
    /// to the font.
    /// </summary>
    public static int WriteEntry(WriteContext writer,WriteContext stringStream,ChannelData entry,SectionInfo section,FontFile font){
        int status=0;
        if(ServiceResolver.IsAtLeast(FormatVersion.Release13,writer)){
            Emitter.EmitBit(StringResources.GetString(922928659),entry.DescriptionFlag,writer);
            if(entry.DescriptionFlag!=0){
                int descriptionFlags=160;
                // The flag is forced before the bit is emitted, so the written bit reflects the
                // section metadata check.
                if(FlagSwitches.EnableSecondFlags&&(section.Metadata is not null)&&section.Metadata.EntryCount!=0){
                    entry.ExtendedFlag='\u0001';
                }
                if(FlagSwitches.EnableFirstFlags){
                    Emitter.EmitBit(StringResources.GetString(922928638),entry.ExtendedFlag,writer);
                    Emitter.EmitBitLongLong(StringResources.GetString(922928615),entry.Timestamp,writer,descriptionFlags);
                }else{
                    // The timestamp is written as a named value between Release13 and Release2007,
                    // and as a bit long long from Release2010 on, matching the read side.
                    if(ServiceResolver.IsBetween(FormatVersion.Release13,FormatVersion.Release2007,writer))Emitter.EmitValue(StringResources.GetString(922928615),entry.Timestamp,writer,StringResources.GetString(922893828));
                    if(ServiceResolver.IsAtLeast(FormatVersion.Release2010,writer))Emitter.EmitBitLongLong(StringResources.GetString(922928615),entry.Timestamp,writer,descriptionFlags);
                }
                bool inRange=false;
                // The range test prefers the section's sequence count when a section is given and
                // falls back to the writer's length when the offset is not inside the section.
                if(section is not null){
                    if((long)entry.Timestamp<(long)(ulong)section.Sequence)inRange=true;
                }
                // A null writer skips the fallback, so with no section match the offset counts as
                // out of range.
                if (!inRange && (writer is not null) && ((long)entry.Timestamp<writer.Length)) inRange=true;
                // The non-short-circuit & evaluates both operands, but the text is emitted only
                // when the offset is non-negative and in range. Otherwise bit 64 is set unless
                // OptionFive is on.
                if(((long)entry.Timestamp>=0L)&inRange)Emitter.EmitText(writer,entry.Description,(int)entry.Timestamp,StringResources.GetString(922928596),310);
                else if(!FlagSwitches.OptionFive)status|=64;
            }
        }
        // Runs the same revision clamp as ReadEntry on the writer context, so section.Revision
        // ends up limited to Sequence times eight here as well.
        if(ServiceResolver.IsBetween(FormatVersion.Release13,FormatVersion.Release14,writer)){
            if(FlagSwitches.EnableSecondFlags)section.Revision=PrimitiveReader.ReadRawLong(writer);
            if(FlagSwitches.OptionFour)PrimitiveReader.SeekBits(writer,section.Revision);
            if(FlagSwitches.EnableSecondFlags){
                if(section.Revision>section.Sequence*8u){
                    section.Revision=section.Sequence*8u;
                    status|=64;
                }else status|=DwgReader.ReadStringStream(writer,section,stringStream);
            }
        }
        // Mode and reactor count are emitted for every version, right after the optional
        // description block.
        Emitter.EmitRawChar(StringResources.GetString(922928582),entry.Mode,writer);
        Emitter.EmitBitLong(StringResources.GetString(922928568),entry.ReactorCount,writer);
        if(ServiceResolver.IsBetween(FormatVersion.Release13,FormatVersion.Release14,writer)){
            Emitter.EmitBit(StringResources.GetString(922928549),entry.NoLinksFlag,writer);
            if(FlagSwitches.EnableSecondFlags&&entry.NoLinksFlag!=0)entry.PlotStyleFlag=(char)(entry.NoLinksFlag!=0?0:3);
        }
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2004,writer))Emitter.EmitBit(StringResources.GetString(922928531),entry.XDictionaryMissing,writer);
        if(ServiceResolver.IsBefore(FormatVersion.Release2004,writer))Emitter.EmitBit(StringResources.GetString(922928509),entry.LegacyFlag,writer);
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2013,writer)){
            // Only the bit is emitted from Release2013 on. No frame is created on this path.
            Emitter.EmitBit(StringResources.GetString(922928495),entry.BinaryDataFlag,writer);
        }
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2004,writer)){
            // With EnableFirstFlags the settings are emitted as one block, and the field-by-field
            // branch below is skipped.
            if(FlagSwitches.EnableFirstFlags)Emitter.EmitSettings(writer,StringResources.GetString(922883704),entry.Settings,0);
            else{
                if(FeatureFlags.IsPassive()){
                    if(entry.Settings.Checksum!=256)entry.Settings.Checksum=(short)PrimitiveReader.ReadBitShort(writer);
                    }else FeatureFlags.WriteColorIndex(StringResources.GetString(922928477),entry.Settings.RawValue,writer,0);
                if(FlagSwitches.EnableSecondFlags){
                    entry.Settings.FlagBits=(ushort)(entry.Settings.RawValue>>8);
                    entry.Settings.Checksum=(short)(entry.Settings.RawValue&511);
                    entry.Settings.Extra=0;
                }
                ushort flagBits=entry.Settings.FlagBits;
                if((flagBits&32)!=0){
                    // Code is emitted before the split below, so the written value is the unsplit
                    // code. OptionOne suppresses it.
                    if(!FlagSwitches.OptionOne)FeatureFlags.WriteUInt32(StringResources.GetString(922928461),entry.Settings.Code,writer,0);
                    if(FlagSwitches.EnableSecondFlags){
                        entry.Settings.CodeType=(char)(entry.Settings.Code>>24);
                        entry.Settings.Code=(char)(entry.Settings.Code&255);
                    }
                    if(FeatureFlags.UseColorFlags)Emitter.EmitRawChar(StringResources.GetString(922928443),entry.Settings.CodeType,writer);
                }
                // Same exclusivity as the read: a reference for bit 64, otherwise Extra for bit
                // 128 outside passive mode.
                if((flagBits&64)!=0)Emitter.EmitReference(writer,entry.Settings.Details,StringResources.GetString(922928420),0,430);
                else if((flagBits&128)!=0&&!FeatureFlags.IsPassive())FeatureFlags.WriteUInt32(StringResources.GetString(922928401),entry.Settings.Extra,writer,420);
                // The title and book name are emitted under the same paired-bit masks as the read,
                // so 67 writes both.
                if((flagBits&65)==65)Emitter.EmitString(StringResources.GetString(922928385),entry.Settings.Title,writer,430);
                if((flagBits&66)==66)Emitter.EmitString(StringResources.GetString(922928368),entry.Settings.BookName,writer,430);
                if(FeatureFlags.IsPassive()&&(flagBits&32)!=0&&entry.Settings.CodeType==3)entry.Settings.Code=(char)PrimitiveReader.ReadBitLong(writer);
            }
        }else Emitter.EmitSettings(writer,StringResources.GetString(922883704),entry.Settings,62);
        // Weight is emitted unless in passive mode, which keeps the field set the same as on the
        // read side.
        if(!FeatureFlags.IsPassive())Emitter.EmitDouble(writer,StringResources.GetString(922928346),entry.Weight,48);
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,writer)){
            Emitter.EmitRawChar(StringResources.GetString(922928328),entry.PlotStyleFlag,writer);
            Emitter.EmitRawChar(StringResources.GetString(922928310),entry.PlotStyleMode,writer);
        }
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2007,writer)){
            Emitter.EmitRawChar(StringResources.GetString(922928288),entry.MaterialFlag,writer);
            if(FeatureFlags.IsPassive()&&entry.MaterialFlag!=0)ServiceResolver.ReadReference(writer,0,font,section,ref entry.MaterialReference,0);
            // Shadow flags are emitted from Release2007 on, whatever the material flag is.
            Emitter.EmitRawByte(StringResources.GetString(922928267),entry.ShadowFlags,writer,284);
        }
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2010,writer)){
            Emitter.EmitBit(StringResources.GetString(922928248),entry.FullVisualStyle,writer);
            Emitter.EmitBit(StringResources.GetString(922928221),entry.FaceVisualStyle,writer);
            Emitter.EmitBit(StringResources.GetString(922928194),entry.EdgeVisualStyle,writer);
        }
        if(FeatureFlags.IsPassive()){
            // In passive mode nothing is emitted for Visibility.
            if(entry.Visibility!=0)entry.Visibility=PrimitiveReader.ReadBitShort(writer);
        }else Emitter.EmitBitShort(StringResources.GetString(922928167),entry.Visibility,writer,60);
        // LineWeight closes the entry from Release2000 on unless OptionOne is set.
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,writer)&&!FlagSwitches.OptionOne)Emitter.EmitRawByte(StringResources.GetString(922928151),entry.LineWeight,writer,370);
        return status;
    }
    /// <summary>
    /// A third pass over the same fields through BlockEncoder, with several differences from the
    /// other two. Its description offset bound is a fixed 210210 instead of the section or stream
    /// size, and an out-of-range offset returns at once. The revision clamp runs without the
    /// EnableSecondFlags gate. Whole settings before Release2004 go through WriteHeader with the
    /// handle stream.
    /// </summary>
    public static int PrintEntry(WriteContext context,WriteContext stringStream,WriteContext handleStream,ChannelData entry,SectionInfo section,FontFile font){
        int status=0;
        if(ServiceResolver.IsAtLeast(FormatVersion.Release13,context)){
            BlockEncoder.WriteCharAlt(context,entry.DescriptionFlag,StringResources.GetString(923160805));
            if(entry.DescriptionFlag!=0){
                int descriptionFlags=160;
                // Metadata with entries switches the timestamp flags from 160 to 92 whatever the
                // switches are. Only the forcing of ExtendedFlag depends on EnableSecondFlags.
                if(section.Metadata is not null&&section.Metadata.EntryCount!=0){
                    descriptionFlags=92;
                    if(FlagSwitches.EnableSecondFlags)entry.ExtendedFlag='\u0001';
                }
                // The timestamp is written only when neither EnableFirstFlags nor EnableThirdFlags
                // is set.
                if(!FlagSwitches.EnableFirstFlags&&!FlagSwitches.EnableThirdFlags){
                    if(ServiceResolver.IsBetween(FormatVersion.Release13,FormatVersion.Release2007,context))BlockEncoder.WriteObjectCore(context,entry.Timestamp,StringResources.GetString(922893828),descriptionFlags);
                    if(ServiceResolver.IsAtLeast(FormatVersion.Release2010,context))BlockEncoder.WriteUInt64(context,entry.Timestamp,StringResources.GetString(922928138),descriptionFlags);
                }
                // The unsigned bound check guards the int cast. A timestamp of 0x100000005 casts
                // to 5 but still fails against 210210, while 5000 passes and its text is
                // transferred.
                if(((int)entry.Timestamp>=0)&&entry.Timestamp<210210ul)FeatureFlags.TransferText(context,entry.Description.ToCharArray(),(int)entry.Timestamp,310);
                else if(!FlagSwitches.OptionFive)return status|=64;
            }
        }
        if(ServiceResolver.IsBetween(FormatVersion.Release13,FormatVersion.Release14,context)){
            if(FlagSwitches.EnableSecondFlags)section.Revision=PrimitiveReader.ReadRawLong(context);
            if(FlagSwitches.OptionFour)PrimitiveReader.SeekBits(context,section.Revision);
            // Unlike the other methods, this check runs whatever EnableSecondFlags is, using
            // whatever Revision the section already holds.
            if(section.Revision>section.Sequence*8u){
                section.Revision=section.Sequence*8u;
                status|=64;
            }else status|=DwgReader.ReadStringStream(context,section,stringStream);
        }
        BlockEncoder.LogCharacter(context,entry.Mode,StringResources.GetString(922928128));
        BlockEncoder.WriteUInt32Alt(context,entry.ReactorCount,StringResources.GetString(922894101));
        if(ServiceResolver.IsBetween(FormatVersion.Release13,FormatVersion.Release14,context)){
            BlockEncoder.WriteCharAlt(context,entry.NoLinksFlag,StringResources.GetString(923160805));
            if(FlagSwitches.EnableSecondFlags&&entry.NoLinksFlag!=0)entry.PlotStyleFlag=(char)(entry.NoLinksFlag!=0?0:3);
        }
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2004,context))BlockEncoder.WriteCharAlt(context,entry.XDictionaryMissing,StringResources.GetString(923160805));
        if(ServiceResolver.IsBefore(FormatVersion.Release2004,context))BlockEncoder.WriteCharAlt(context,entry.LegacyFlag,StringResources.GetString(923160805));
        // From Release2013 on, BinaryDataFlag is printed with the same helper as the other
        // single-bit flags.
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2013,context))BlockEncoder.WriteCharAlt(context,entry.BinaryDataFlag,StringResources.GetString(923160805));
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2004,context)){
            if(!FlagSwitches.EnableFirstFlags){
                if(FeatureFlags.IsPassive()){
                    if(entry.Settings.Checksum!=256)entry.Settings.Checksum=(short)PrimitiveReader.ReadBitShort(context);
                    }else FeatureFlags.WriteColorIndex(context,entry.Settings.RawValue,StringResources.GetString(922894110),0);
                if(FlagSwitches.EnableSecondFlags){
                    entry.Settings.FlagBits=(ushort)(entry.Settings.RawValue>>8);
                    entry.Settings.Checksum=(short)(entry.Settings.RawValue&511);
                    entry.Settings.Extra=0;
                }
                ushort flagBits=entry.Settings.FlagBits;
                if((flagBits&32)!=0){
                    // Here Code is refreshed only under EnableSecondFlags, and is then split into
                    // CodeType and low byte as in the other methods.
                    if(FlagSwitches.EnableSecondFlags)entry.Settings.Code=(char)PrimitiveReader.ReadBitLong(context);
                    if(FlagSwitches.EnableSecondFlags){
                        entry.Settings.CodeType=(char)(entry.Settings.Code>>24);
                        entry.Settings.Code=(char)(entry.Settings.Code&255);
                    }
                    if(FeatureFlags.UseColorFlags)Emitter.EmitRawChar(StringResources.GetString(922928443),entry.Settings.CodeType,context);
                }
                // Bit 64 prints the Details record, and bit 128 without 64 prints Extra outside
                // passive mode.
                if((flagBits&64)!=0)BlockEncoder.WriteRecordForward(context,entry.Settings.Details,StringResources.GetString(922928420),0,430);
                else if((flagBits&128)!=0&&!FeatureFlags.IsPassive())FeatureFlags.WriteUInt32(context,entry.Settings.Extra,StringResources.GetString(922894101),420);
                if((flagBits&65)==65)BlockEncoder.WriteStringValue(context,entry.Settings.Title,430);
                if((flagBits&66)==66)BlockEncoder.WriteStringValue(context,entry.Settings.BookName,430);
                if(FeatureFlags.IsPassive()&&(flagBits&32)!=0&&entry.Settings.CodeType==3)entry.Settings.Code=(char)PrimitiveReader.ReadBitLong(context);
            }
        }else BlockEncoder.WriteHeader(context,handleStream,entry.Settings,62);
        // In passive mode Weight is re-read only when it differs from 1. Otherwise it is printed
        // as a double.
        if(FeatureFlags.IsPassive()){
            if(entry.Weight!=1)ServiceResolver.ReadRangedDouble(ref entry.Weight,48,context);
        }else BlockEncoder.WriteDoubleAlt(context,entry.Weight,StringResources.GetString(922894092));
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,context)){
            BlockEncoder.LogCharacter(context,entry.PlotStyleFlag,StringResources.GetString(922928128));
            BlockEncoder.LogCharacter(context,entry.PlotStyleMode,StringResources.GetString(922928128));
        }
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2007,context)){
            BlockEncoder.LogCharacter(context,entry.MaterialFlag,StringResources.GetString(922928128));
            if(FeatureFlags.IsPassive()&&entry.MaterialFlag!=0)ServiceResolver.ReadReference(context,0,font,section,ref entry.MaterialReference,0);
            // Shadow flags are printed with 284, like the emitted form in WriteEntry.
            BlockEncoder.WriteChar(context,entry.ShadowFlags,StringResources.GetString(922894083),284);
        }
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2010,context)){
            BlockEncoder.WriteCharAlt(context,entry.FullVisualStyle,StringResources.GetString(923160805));
            BlockEncoder.WriteCharAlt(context,entry.FaceVisualStyle,StringResources.GetString(923160805));
            BlockEncoder.WriteCharAlt(context,entry.EdgeVisualStyle,StringResources.GetString(923160805));
        }
        if(FeatureFlags.IsPassive()){
            // In passive mode a nonzero Visibility is re-read instead of printed.
            if(entry.Visibility!=0)entry.Visibility=PrimitiveReader.ReadBitShort(context);
        }else BlockEncoder.WriteUInt16Alt(context,entry.Visibility,StringResources.GetString(922894110),60);
        // LineWeight is printed last, from Release2000 on unless OptionOne is set, and status
        // carries any clamp flag set above.
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,context)&&!FlagSwitches.OptionOne)BlockEncoder.WriteChar(context,entry.LineWeight,StringResources.GetString(922894083),370);
        return status;
    }
}
