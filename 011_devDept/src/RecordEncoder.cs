internal sealed partial class RecordEncoder{
public RecordEncoder(){
}
/// <summary>
/// EncodeBlockA and the other Encode methods in this class follow one order: BeginRecord, then
/// fields read from context, then CopyObjectHeader, then reference reads through dataContext, then
/// EndRecord, whose result is returned. Here the reference array is followed by two single
/// references, Lower and then Upper. Their order has to match the stream, because each read
/// continues where the previous one stopped.
/// </summary>
public static int EncodeBlockA(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    // dataContext is a separate context built from the incoming one, and every reference read
    // below goes through it. Counts and other primitives are read from context itself.
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    // BeginRecord takes textContext by ref, so after this call it may no longer be the same object
    // as context.
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    RangeBounds record=stream.Entries.Records.Entries.Range;
    if(!FeatureFlags.CanWriteLayers()){
        // The count is read only when CanWriteLayers is false. Otherwise record.Base.Count keeps
        // its existing value, and the array read below is sized with that value.
        record.Base.Count=(ushort)PrimitiveReader.ReadCount(context);
    }
    FeatureFlags.CopyObjectHeader(stream,context,dataContext,file,ref stream.Entries.Records.ObjectHeader);
    // The count read earlier sets how many entries this reads. The argument 2 is passed through to
    // the resolver.
    ServiceResolver.ReadReferenceArray(dataContext,ref record.Base.Items,record.Base.Count,2,file,stream);
    ServiceResolver.ReadReference(dataContext,3,file,stream,ref record.Lower,0);
    ServiceResolver.ReadReference(dataContext,3,file,stream,ref record.Upper,0);
    // Unlike the other record methods here, this passes textContext to EndRecord, which may be the
    // context that BeginRecord replaced.
    return ServiceResolver.EndRecord(context,dataContext,textContext,stream,0);
}
/// <summary>
/// EncodeBlockB matches EncodeBlockA but reads only the conditional count and the reference array,
/// and it closes with context rather than textContext.
/// </summary>
public static int EncodeBlockB(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    EmptyState2 record=stream.Entries.Records.Entries.EmptyState;
    if(!FeatureFlags.CanWriteLayers()){
        record.Base.Count=(ushort)PrimitiveReader.ReadCount(context);
    }
    FeatureFlags.CopyObjectHeader(stream,context,dataContext,file,ref stream.Entries.Records.ObjectHeader);
    ServiceResolver.ReadReferenceArray(dataContext,ref record.Base.Items,record.Base.Count,2,file,stream);
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
/// <summary>
/// EncodeBlockC has the same layout as EncodeBlockB and applies it to the Sealed entry.
/// </summary>
public static int EncodeBlockC(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    SealedMarker record=stream.Entries.Records.Entries.Sealed;
    if(!FeatureFlags.CanWriteLayers()){
        record.Base.Count=(ushort)PrimitiveReader.ReadCount(context);
    }
    FeatureFlags.CopyObjectHeader(stream,context,dataContext,file,ref stream.Entries.Records.ObjectHeader);
    ServiceResolver.ReadReferenceArray(dataContext,ref record.Base.Items,record.Base.Count,2,file,stream);
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
/// <summary>
/// EncodeBlockD reads its count without any feature check, then the reference array, then the To
/// and From references in that order.
/// </summary>
public static int EncodeBlockD(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    SpanRecord record=stream.Entries.Records.Entries.Span;
    // ReadShort is used here with no cast and no CanWriteLayers guard, so every call of this
    // method consumes a count from the stream.
    record.Base.Count=PrimitiveReader.ReadShort(context);
    FeatureFlags.CopyObjectHeader(stream,context,dataContext,file,ref stream.Entries.Records.ObjectHeader);
    ServiceResolver.ReadReferenceArray(dataContext,ref record.Base.Items,record.Base.Count,2,file,stream);
    ServiceResolver.ReadReference(dataContext,3,file,stream,ref record.To,0);
    ServiceResolver.ReadReference(dataContext,3,file,stream,ref record.From,0);
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
/// <summary>
/// EncodeBlockE has the same layout as EncodeBlockB and applies it to the Element entry.
/// </summary>
public static int EncodeBlockE(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    EmptyElement record=stream.Entries.Records.Entries.Element;
    if(!FeatureFlags.CanWriteLayers()){
        record.Base.Count=(ushort)PrimitiveReader.ReadCount(context);
    }
    FeatureFlags.CopyObjectHeader(stream,context,dataContext,file,ref stream.Entries.Records.ObjectHeader);
    ServiceResolver.ReadReferenceArray(dataContext,ref record.Base.Items,record.Base.Count,2,file,stream);
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
/// <summary>
/// EncodeBlockF reads an unconditional short count followed by a reference array, with no trailing
/// references.
/// </summary>
public static int EncodeBlockF(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    MarkerRecord record=stream.Entries.Records.Entries.Marker;
    record.Base.Count=PrimitiveReader.ReadShort(context);
    FeatureFlags.CopyObjectHeader(stream,context,dataContext,file,ref stream.Entries.Records.ObjectHeader);
    ServiceResolver.ReadReferenceArray(dataContext,ref record.Base.Items,record.Base.Count,2,file,stream);
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
public static int EncodeBlockG(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    Sentinel record=stream.Entries.Records.Entries.Sentinel;
    // As in EncodeBlockA the count is conditional, but here it is read with ReadShort rather than
    // ReadCount.
    if(!FeatureFlags.CanWriteLayers()){
        record.Base.Count=PrimitiveReader.ReadShort(context);
    }
    FeatureFlags.CopyObjectHeader(stream,context,dataContext,file,ref stream.Entries.Records.ObjectHeader);
    ServiceResolver.ReadReferenceArray(dataContext,ref record.Base.Items,record.Base.Count,2,file,stream);
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
public static int EncodeBlockH(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    BlockRecord record=stream.Entries.Records.Entries.Block;
    record.Base.Count=PrimitiveReader.ReadShort(context);
    FeatureFlags.CopyObjectHeader(stream,context,dataContext,file,ref stream.Entries.Records.ObjectHeader);
    // This reference array passes 4 where every other array in this class passes 2.
    ServiceResolver.ReadReferenceArray(dataContext,ref record.Base.Items,record.Base.Count,4,file,stream);
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
public static int EncodeBlockI(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    EmptyRecord record=stream.Entries.Records.Entries.Record;
    record.Base.Count=PrimitiveReader.ReadShort(context);
    FeatureFlags.CopyObjectHeader(stream,context,dataContext,file,ref stream.Entries.Records.ObjectHeader);
    ServiceResolver.ReadReferenceArray(dataContext,ref record.Base.Items,record.Base.Count,2,file,stream);
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
/// <summary>
/// EncodeBlockJ reads two reference arrays. Items is sized by Count and Parts by Delimiter.
/// </summary>
public static int EncodeBlockJ(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    DelimitedElement record=stream.Entries.Records.Entries.Delimited;
    record.Base.Count=PrimitiveReader.ReadShort(context);
    // Delimiter is read only for Release2000 and later. For older formats it keeps whatever value
    // the record already held, and that value still sizes the Parts array read below.
    if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,context)){
        record.Delimiter=PrimitiveReader.ReadInt(context);
    }
    FeatureFlags.CopyObjectHeader(stream,context,dataContext,file,ref stream.Entries.Records.ObjectHeader);
    ServiceResolver.ReadReferenceArray(dataContext,ref record.Base.Items,record.Base.Count,2,file,stream);
    ServiceResolver.ReadReferenceArray(dataContext,ref record.Parts,record.Delimiter,2,file,stream);
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
/// <summary>
/// EncodeImageStringsA has three modes chosen by FlagSwitches. With OptionOne it reads no count and
/// fills names and references one pair at a time. With EnableFirstFlags it reads neither names nor
/// references. Otherwise it reads a count, a string array, and then a reference list after
/// FinishData.
/// </summary>
public static int EncodeImageStringsA(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    LayerGroup record;
    WriteContext dataContext=new WriteContext(context);
    int index;
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    record=stream.Entries.Records.Entries.Layers;
    // In the OptionOne mode, Count is not read, so the existing value bounds the loop below.
    // Options is read only when its current value is nonzero.
    if(FlagSwitches.OptionOne){
    if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,context)){
        if(record.Options!=0){
            record.Options=PrimitiveReader.ReadInt(context);
        }
        record.Priority=PrimitiveReader.ReadShort(context);
    }
    }else{
        record.Count=PrimitiveReader.ReadCount(context);
        if(ServiceResolver.IsAtLeast(FormatVersion.R_13c3,context)){
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,context)){
            if(FeatureFlags.CanSkipEntity()){
                record.Priority=System.Convert.ToUInt16(record.Options&65535);
            }
            record.Priority=PrimitiveReader.ReadShort(context);
        }
        // Options is skipped only for a file whose LeftTree is exactly R_13c3 with a maintenance
        // version of 4 or lower. For example, R_13c3 with maintenance version 5 reads it, and any
        // later version reads it as well.
        if(context.LeftTree!=FormatVersion.R_13c3||file.CharMap.MaintenanceVersion>4){
            record.Options=PrimitiveReader.ReadInt(context);
        }
        }
        // A nonzero result from ClampValue sets Count to 0 and returns 64 straight away, so
        // FinishData and EndRecord are not called for this record.
        if(FeatureFlags.ClampValue(record.Count,10000)!=0){
            record.Count=0;
            return 64;
        }
    }
    if(FlagSwitches.OptionOne){
        // Names and references are read interleaved, one name and then one reference per entry.
        // Both arrays must already exist and hold at least Count elements, and if either is null
        // nothing is read.
        if(record.Entries!=null&&record.Names!=null){
            for(index=0;index<(int)record.Count;index++){
                ServiceResolver.ReadText(context,ref record.Names[index],stream,textContext,0);
                ServiceResolver.ReadReference(dataContext,2,file,stream,ref record.Entries[index],0);
            }
        }
    }else if(FlagSwitches.EnableFirstFlags){
    }else{
        // The names array is replaced with a new one of exactly Count elements before the bulk
        // string read fills it.
        record.Names=new string[(int)record.Count];
        ServiceResolver.ReadStringArray(context,stream,ref record.Names,StringResources.GetString(923160620),record.Count,3);
    }
    // FinishData comes after all string reads and before the reference list. In the default mode
    // the references therefore come after the data section.
    ServiceResolver.FinishData(context,stream);
    if(!FlagSwitches.OptionOne&&!FlagSwitches.EnableFirstFlags){
    // In the default mode the references are read as one list sized by Count. This happens only
    // when neither OptionOne nor EnableFirstFlags is set.
    ServiceResolver.ReadReferenceList(2,stream,dataContext,file,ref record.Entries,(int)record.Count);
    }
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
/// <summary>
/// EncodeImageStringsB has the same three modes as EncodeImageStringsA. Its header fields depend on
/// the version: Sequence is read up to Release14, and Code and Options from Release2000 on. Its
/// count check runs in every mode, and it always ends with an Origin reference.
/// </summary>
public static int EncodeImageStringsB(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    ArrayContainer record;
    WriteContext dataContext=new WriteContext(context);
    int index;
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    record=stream.Entries.Records.Entries.Arrays;
    if(FlagSwitches.OptionOne){
    if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,context)){
        if(record.Options!=0){
            record.Options=PrimitiveReader.ReadInt(context);
        }
        record.Code=PrimitiveReader.ReadShort(context);
    }
    }else{
        record.Count=PrimitiveReader.ReadCount(context);
        if(ServiceResolver.IsAtMost(FormatVersion.Release14,context)){
            record.Sequence=PrimitiveReader.ReadUnsigned(context);
        }
        if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,context)){
            if(FeatureFlags.CanSkipEntity()){
                record.Code=System.Convert.ToUInt16(record.Sequence&65535);
            }
            record.Code=PrimitiveReader.ReadShort(context);
            record.Options=PrimitiveReader.ReadInt(context);
        }
    }
    // Unlike EncodeImageStringsA, this check also runs in the OptionOne and EnableFirstFlags
    // modes. A nonzero result clears Count and returns 64 without calling EndRecord.
    if(FeatureFlags.ClampValue(record.Count,10000)!=0){
        record.Count=0;
        return 64;
    }
    if(FlagSwitches.OptionOne){
        if(record.Coordinates!=null&&record.Names!=null){
            for(index=0;index<(int)record.Count;index++){
                ServiceResolver.ReadText(context,ref record.Names[index],stream,textContext,0);
                ServiceResolver.ReadReference(dataContext,2,file,stream,ref record.Coordinates[index],0);
            }
        }
    }else if(FlagSwitches.EnableFirstFlags){
    }else{
        record.Names=new string[(int)record.Count];
        ServiceResolver.ReadStringArray(context,stream,ref record.Names,StringResources.GetString(923160620),record.Count,3);
    }
    ServiceResolver.FinishData(context,stream);
    if(!FlagSwitches.OptionOne&&!FlagSwitches.EnableFirstFlags){
        // Even in the default mode, the Coordinates list is read only when HasEntityFlag reports
        // true for Release2000 on this context.
        if(FeatureFlags.HasEntityFlag(FormatVersion.Release2000,context)){
            ServiceResolver.ReadReferenceList(2,stream,dataContext,file,ref record.Coordinates,(int)record.Count);
        }
    }
    // Origin is read in all three modes, after any coordinate references, and is passed 5 as its
    // argument.
    ServiceResolver.ReadReference(dataContext,5,file,stream,ref record.Origin,0);
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
/// <summary>
/// SkipBlock opens and closes a record with FinishData in between and reads no fields, so it
/// consumes only what those three resolver calls consume.
/// </summary>
public static int SkipBlock(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    ServiceResolver.FinishData(context,stream);
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
/// <summary>
/// EncodeTextHeaderA reads a layout that depends on the version. Before Release13 it reads Offset,
/// Length and an optional Flags value. From Release13 to Release14 it reads four separate chars.
/// From Release2000 on it reads a Flags short and decodes bits from it. After that come the
/// settings, FinishData and up to four references.
/// </summary>
public static int EncodeTextHeaderA(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    ConfigBlock2 record=stream.Entries.Records.Entries.Config;
    FeatureFlags.ReadEntityData(stream,context,dataContext,textContext,file,ref record.Header);
    if(ServiceResolver.IsBefore(FormatVersion.Release13,context)){
        record.Offset=(short)PrimitiveReader.ReadSigned(context);
        record.Length=PrimitiveReader.ReadSigned(context);
        // Flags is read here only when the stream's Sequence equals 38. For any other sequence it
        // keeps its prior value.
        if(stream.Sequence==38){
            ServiceResolver.ReadNamedShort(context,StringResources.GetString(922894083),ref record.Flags,0);
        }
        if(FeatureFlags.TraceEnabled){
            record.Tag=System.Convert.ToChar(record.Settings.Checksum<0?1:0);
            // These are masked and not shifted, so Marker is 0 or 1, Suffix is 0 or 2 and Kind is
            // 0 or 4, each as a char code.
            record.Marker=(char)(record.Header.Flags&1);
            record.Suffix=(char)(record.Header.Flags&2);
            record.Kind=(char)(record.Header.Flags&4);
        }
    }
    if(ServiceResolver.IsBetween(FormatVersion.Release13,FormatVersion.Release14,context)){
        // The four chars are read in the order Marker, Tag, Suffix, Kind. The assignment order
        // below them differs, so the read order must not be changed to match it.
        record.Marker=PrimitiveReader.ReadChar(context);
        record.Tag=PrimitiveReader.ReadChar(context);
        record.Suffix=PrimitiveReader.ReadChar(context);
        record.Kind=PrimitiveReader.ReadChar(context);
    }
    if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,context)){
        int
            checksum=record.Flags;
        ServiceResolver.Accumulate(ref checksum,record.Flags);
        record.Flags=PrimitiveReader.ReadShort(context);
        ServiceResolver.Accumulate(ref checksum,record.Flags);
        // For example, Flags 0x8025 gives Marker 1 and Tag 0, because bit 2 is clear and Tag is
        // reduced to 0 or 1. Suffix is 4 and Kind is 0. Mode is 1 from bit 15, and Code is (0x8025
        // & 992) >> 5 = 1.
        record.Marker=(char)(record.Flags&1);
        record.Tag=(char)System.Convert.ToInt16(System.Convert.ToBoolean(record.Flags&2));
        record.Suffix=(char)(record.Flags&4);
        record.Kind=(char)(record.Flags&8);
        record.Mode=(char)((record.Flags&32768)!=0?1:0);
        record.Code=(char)((record.Flags&992)>>5);
        // In StrictMode the Code decoded from bits 5 to 9 is replaced by a separate int read from
        // the stream.
        if(FeatureFlags.StrictMode){
            record.Code=PrimitiveReader.ReadInt(context);
        }
    }
    // Settings are read for every version, after the flag fields and before the Release13 to
    // Release14 rebuild, which needs Settings.Checksum.
    ServiceResolver.ReadSettings(context,textContext,record.Settings,0);
    if(ServiceResolver.IsBetween(FormatVersion.Release13,FormatVersion.Release14,context)){
        // This packs the chars back into bits: Marker at bit 0, Suffix shifted left by 1, Kind
        // shifted left by 2, and 32 when Settings.Checksum is negative. For example, Marker 1,
        // Suffix 1, Kind 0 and Checksum -1 give 1|2|0|32 = 35, which is OR-ed into both Flags and
        // the header flags.
        record.Flags|=(ushort)(record.Marker|record.Suffix<<1|record.Kind<<2|(record.Settings.Checksum<0?32:0));
        record.Header.Flags|=(ushort)(record.Marker|record.Suffix<<1|record.Kind<<2|(record.Settings.Checksum<0?32:0));
    }
    ServiceResolver.FinishData(context,stream);
    // The references follow in a fixed order: Origin from Release2000, Minimum from Release2007,
    // Maximum for all versions, and Scale from Release2013. An older file simply stops earlier in
    // this sequence.
    if(ServiceResolver.IsAtLeast(FormatVersion.Release2000,context)){
        ServiceResolver.ReadReference(dataContext,5,file,stream,ref record.Origin,0);
    }
    if(ServiceResolver.IsAtLeast(FormatVersion.Release2007,context)){
        ServiceResolver.ReadReference(dataContext,5,file,stream,ref record.Minimum,0);
    }
    ServiceResolver.ReadReference(dataContext,5,file,stream,ref record.Maximum,0);
    if(ServiceResolver.IsAtLeast(FormatVersion.Release2013,context)){
        ServiceResolver.ReadReference(dataContext,5,file,stream,ref record.Scale,0);
    }
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
/// <summary>
/// EncodeTextHeaderB reads Unit and Axis codes for Release13 and later. It then reads four doubles,
/// a char and two strings. Before Release13 these go through the stream-aware bounded readers; from
/// Release13 on they go through ranged and text readers. The numbers 40, 41, 50, 71, 42, 3 and 4
/// are passed through unchanged to those readers.
/// </summary>
public static int EncodeTextHeaderB(string name,RecordStream stream,WriteContext context,FontFile file,ObjectType objectType)
{
    WriteContext dataContext=new WriteContext(context);
    WriteContext textContext=context;
    ServiceResolver.BeginRecord(context,stream,name,objectType,dataContext,ref textContext);
    MeasurementSet record=stream.Entries.Records.Entries.Measurements;
    FeatureFlags.ReadEntityData(stream,context,dataContext,textContext,file,ref record.Header);
    if(ServiceResolver.IsAtLeast(FormatVersion.Release13,context)){
        ServiceResolver.ReadCharCode(context,ref record.Unit,0);
        ServiceResolver.ReadCharCode(context,ref record.Axis,0);
        if(FeatureFlags.IsPreview){
            // In preview mode the header flags get 4 when Axis is nonzero and 1 when Unit is
            // nonzero. For example, Axis 1 and Unit 0 OR in 4.
            record.Header.Flags|=System.Convert.ToUInt16((record.Axis!=0?4:0)+(record.Unit!=0?1:0));
        }
    }
    if(ServiceResolver.IsBefore(FormatVersion.Release13,context)){
        ServiceResolver.ReadBoundedDouble(stream,context,ref record.Minimum,40);
        ServiceResolver.ReadBoundedDouble(stream,context,ref record.Maximum,41);
        ServiceResolver.ReadBoundedDouble(stream,context,ref record.Average,50);
        ServiceResolver.ReadCharValue(context,ref record.Symbol,71);
        ServiceResolver.ReadBoundedDouble(stream,context,ref record.Weight,42);
        ServiceResolver.ReadStringField(context,stream,64,ref record.Label,3);
        ServiceResolver.ReadStringField(context,stream,64,ref record.Description,4);
        // Before Release13, Unit comes from header flag bit 4 and Axis from bit 1, without
        // shifting. Unit is therefore char code 0 or 4, and Axis is 0 or 1.
        record.Unit=System.Convert.ToChar(record.Header.Flags&4);
        record.Axis=System.Convert.ToChar(record.Header.Flags&1);
    }else{
        ServiceResolver.ReadRangedDouble(ref record.Minimum,40,context);
        ServiceResolver.ReadRangedDouble(ref record.Maximum,41,context);
        ServiceResolver.ReadRangedDouble(ref record.Average,50,context);
        ServiceResolver.ReadCharValue(context,ref record.Symbol,71);
        ServiceResolver.ReadRangedDouble(ref record.Weight,42,context);
        ServiceResolver.ReadText(context,ref record.Label,stream,textContext,3);
        ServiceResolver.ReadText(context,ref record.Description,stream,textContext,4);
        if(FeatureFlags.CanWriteLayers()){
            char[]
                buffer=new char[256];
            // The label is copied into a 256-char buffer, at most 255 characters. For Release2007
            // and later it is decoded first.
            if(record.Label!=string.Empty){
                if(ServiceResolver.IsAtLeast(FormatVersion.Release2007,context)){
                    DwgReader.CopyToChars(PrimitiveReader.DecodeText(record.Label).ToCharArray(),buffer,255);
                }else{
                    DwgReader.CopyToChars(record.Label.ToCharArray(),buffer,255);
                }
                // Setting the last slot guarantees a terminating '\0' even when the label fills
                // all 255 copied positions.
                buffer[255]='\0';
                if(System.Convert.ToString(TextUtilities.FindIndex(new string(buffer),StringResources.GetString(922939087)))==null){
                    System.Convert.ToString(TextUtilities.FindIndex(new string(buffer),StringResources.GetString(922939076)));
                }
            }
        }
        // FinishData is called only on the Release13 and later path. A pre-Release13 record goes
        // from the string fields straight to EndRecord.
        ServiceResolver.FinishData(context,stream);
    }
    return ServiceResolver.EndRecord(context,dataContext,context,stream,0);
}
}
