internal sealed partial class RecordEncoder
{
   /// <summary>
   /// Writes one profile record as a fixed sequence of tagged fields taken from Section53. The
   /// sequence depends on two things: whether the target format is at least Version2018, and on
   /// FeatureFlags.ugf(). The value returned is whatever FinishBlock returns.
   /// </summary>
   public static int WriteProfileBlock(string name, ObjectRecord entry, WriteContext context, FontFile file, ObjectType objectType)
   {
    int result = 0;
    // A fresh context collects the reference fields (WriteRecordForward calls). Plain values and
    // strings go to the caller's context instead.
    WriteContext handles = new WriteContext();
    // strings is the same object as context, not a copy. String fields therefore land in the
    // caller's context, interleaved with the numeric fields in call order.
    WriteContext strings = context;
    // OpenSession must come before any field write, and FinishBlock must come last, so that every
    // field sits between them.
    BlockEncoder.OpenSession(context, handles, strings, entry, name);
    ProfileBlock block = entry.Entries.Value.Table.Section53;
    BlockEncoder.WriteUInt16Alt(context, block.Code, StringResources.GetString(922894110), 70);
    BlockEncoder.WriteStringTo(context, block.Title, strings, 3);
    BlockEncoder.WriteCharAlt(context, block.Kind, StringResources.GetString(923160805), 290);
    // Summary and Size are emitted only for Version2018 or later. Output for older versions lacks
    // these two fields, and every later field shifts up by two positions.
    if (CodeTables.IsAtOrAbove(FormatVersion.Version2018, context))
    {
     BlockEncoder.WriteStringTo(context, block.Summary, strings, 300);
     BlockEncoder.WriteUInt32Alt(context, block.Size, StringResources.GetString(922894101), 90);
    }
    BlockEncoder.WriteUInt16Alt(context, block.Level, StringResources.GetString(922894110), 70);
    BlockEncoder.WriteUInt32Alt(context, block.Weight, StringResources.GetString(922894101), 90);
    // Reference fields go to handles rather than context. The tag passed last differs between
    // calls here (340 for most, 0 for Primary).
    BlockEncoder.WriteRecordForward(handles, block.Origin, StringResources.GetString(922914631), 5, 340);
    // Bounds is written only while the flag is off. Margins, Padding, Border, Spacing and Inset
    // follow the same rule, so with the flag on six header fields are absent from the output.
    if (!FeatureFlags.ugf()) BlockEncoder.WriteHeader(context, strings, block.Bounds, 62);
    BlockEncoder.WriteDoubleAlt(context, block.Scale, StringResources.GetString(922894092), 40);
    FeatureFlags.ugf();
    BlockEncoder.WriteStringTo(context, block.Caption, strings, 300);
    BlockEncoder.WriteDoubleAlt(context, block.Ratio, StringResources.GetString(922894092), 40);
    BlockEncoder.WriteChar(context, block.dje_zVAGL4YXN43JRSEA_ejd, StringResources.GetString(922894083), 280);
    BlockEncoder.WriteRecordForward(handles, block.Primary, StringResources.GetString(922913721), 5, 0);
    if (!FeatureFlags.ugf()) BlockEncoder.WriteHeader(context, strings, block.Margins, 62);
    BlockEncoder.WriteDoubleAlt(context, block.Shift, StringResources.GetString(922894092), 0);
    BlockEncoder.WriteRecordForward(handles, block.Secondary, StringResources.GetString(922913702), 5, 340);
    BlockEncoder.WriteGenericValue(context, block.dje_zGERU4EEPWS4WJTN4HYG8Q_ejd, StringResources.GetString(922894101), 90);
    if (!FeatureFlags.ugf()) BlockEncoder.WriteHeader(context, strings, block.Padding, 62);
    BlockEncoder.WriteRecordForward(handles, block.Tertiary, StringResources.GetString(922914230), 5, 340);
    if (!FeatureFlags.ugf()) BlockEncoder.WriteHeader(context, strings, block.Border, 62);
    BlockEncoder.WriteDoubleAlt(context, block.Bias, StringResources.GetString(922894092), 40);
    BlockEncoder.WriteUInt32Alt(context, block.Extent, StringResources.GetString(922894101), 90);
    BlockEncoder.WriteDoubleAlt(context, block.Gain, StringResources.GetString(922894092), 40);
    BlockEncoder.WriteUInt32Alt(context, block.Capacity, StringResources.GetString(922894101), 90);
    BlockEncoder.WriteStringTo(context, block.Note, strings, 300);
    BlockEncoder.WriteRecordForward(handles, block.Source, StringResources.GetString(922913633), 5, 340);
    BlockEncoder.WriteUInt32Alt(context, block.dje_z3M6EX2CYMW8NET97H4JG4_ejd, StringResources.GetString(922894101), 90);
    if (!FeatureFlags.ugf()) BlockEncoder.WriteHeader(context, strings, block.Spacing, 62);
    BlockEncoder.WriteRecordForward(handles, block.dje_zYG7L72NC8RSBFD4K8TJR8XAME4BEUFHLJZ_ejd, StringResources.GetString(922913558), 5, 340);
    BlockEncoder.WriteUInt32Alt(context, block.Limit, StringResources.GetString(922894101), 90);
    if (!FeatureFlags.ugf()) BlockEncoder.WriteHeader(context, strings, block.Inset, 62);
    BlockEncoder.WriteChar(context, block.Mark, StringResources.GetString(922894083), 280);
    // Runs after the last field and before FinishBlock, with both contexts and the entry.
    BlockEncoder.EnsureDiagnostics(context, handles, strings, entry, file);
    // result is still 0 when handed to FinishBlock, so the method returns exactly what FinishBlock
    // produces.
    return result = BlockEncoder.FinishBlock(context, handles, strings, entry, file, result);
   }
   /// <summary>
   /// Writes a count followed by an array of records for the same entry, framed by OpenSession and
   /// FinishBlock like the other block writers.
   /// </summary>
   public static int WriteRecordArray(string name, ObjectRecord entry, WriteContext context, FontFile file, ObjectType objectType)
   {
    int result = 0;
    WriteContext handles = new WriteContext();
    WriteContext strings = context;
    BlockEncoder.OpenSession(context, handles, strings, entry, name);
    dje_zHJUBU9APM223VJATY97MC67GA9JASCP2DS_ejd block = entry.Entries.Value.Table.dje_zQL7GVCLT5R89QBQ_ejd;
    // The count goes out first, read from otj.juu.
    BlockEncoder.WriteUInt16Alt(context, block.otj.juu, StringResources.GetString(922894110), 70);
    BlockEncoder.ReportDiagnostics(context, handles, strings, entry, file);
    // The same otj.juu value is passed as the array length, so the written count and the number of
    // records emitted come from one field.
    BlockEncoder.WriteRecordArrayForward(context, block.otj.juv, block.otj.juu, 4, 0);
    return result = BlockEncoder.FinishBlock(context, handles, strings, entry, file, result);
   }
   /// <summary>
   /// Writes a node count and then, for each child, a nested native header, two values and a string
   /// link.
   /// </summary>
   public static int WriteNodeList(string name, ObjectRecord entry, WriteContext context, FontFile file, ObjectType objectType)
   {
    int index;
    SceneNode2 node;
    WriteContext strings, handles;
    int result = 0;
    handles = new WriteContext();
    strings = context;
    BlockEncoder.OpenSession(context, handles, strings, entry, name);
    node = entry.Entries.Value.Table.dje_zWJM8PZUT33H6X8HJM7MB62HLGLDQ_ejd;
    // The count is written before any child. Every element that follows is counted by this value.
    BlockEncoder.WriteUInt32Alt(context, node.dje_zHAGC4K2Z6H9KRGA_ejd, StringResources.GetString(922894101), 90);
    // Both sides are widened through ulong so the int index compares against the unsigned count
    // without a sign mismatch. Children must hold at least that many entries: with a count of 2,
    // Children[0] and Children[1] are written and a shorter array throws.
    for (index = 0; (long)(ulong)index < (long)(ulong)node.dje_zHAGC4K2Z6H9KRGA_ejd; index++)
    {
     // Each child opens with a complete native header, written through WriteNativeHeader with the
     // same three contexts, before its own fields.
     WriteNativeHeader(node.Children[index].dje_zEF9C9MBN34LECR6EMMDKZ_ejd, context, handles, strings, file, entry);
     BlockEncoder.WriteObjectAlt2(context, node.Children[index].dje_z7QNZXQEM_ejd, StringResources.GetString(922894101), 90);
     BlockEncoder.WriteObjectAlt2(context, node.Children[index].dje_z5A9JDXSD_ejd, StringResources.GetString(922894101), 91);
     BlockEncoder.WriteStringLink(context, node.Children[index].dje_zHGDBS65Q_ejd, strings, 300);
    }
    BlockEncoder.EnsureDiagnostics(context, handles, strings, entry, file);
    return result = BlockEncoder.FinishBlock(context, handles, strings, entry, file, result);
   }
   /// <summary>
   /// Fills an existing header by reading fields in exactly the order and under the same conditions
   /// that WriteNativeHeader emits them. A reordering on either side would shift every later field.
   /// </summary>
   public static void ReadNativeHeader(NativeHeader header, WriteContext data, WriteContext handles, WriteContext strings, FontFile file, ObjectRecord entry)
   {
    ServiceResolver.ReadUIntValue(data, ref header.Magic, 90);
    ServiceResolver.ReadUShortField(data, ref header.Revision, 170);
    // A Revision of 0 ends the header here. Only Magic and Revision are read, and every other
    // member keeps its previous value.
    if (header.Revision != 0)
    {
     ServiceResolver.ReadUIntValue(data, ref header.Size, 91);
     ServiceResolver.ReadUIntValue(data, ref header.Attributes, 92);
     ServiceResolver.WriteWithVersion(data, strings, header.Header, 62);
     ServiceResolver.ReadUIntValue(data, ref header.Reserved, 93);
     // The nested binary header is read in place, between Reserved and Checksum, mirroring
     // WriteBinaryHeader.
     ReadBinaryHeader(data, handles, strings, file, entry, header.dje_zQ6JMETTMB3F8YXA_ejd);
     ServiceResolver.ReadUShortField(data, ref header.Checksum, 171);
     // The six doubles exist only when Checksum is nonzero. With Checksum 0, none of the six
     // fields are read.
     if (header.Checksum != 0)
     {
      ServiceResolver.ReadRangedDouble(ref header.Latitude, 40, data);
      ServiceResolver.ReadRangedDouble(ref header.Longitude, 40, data);
      ServiceResolver.ReadRangedDouble(ref header.Altitude, 40, data);
      ServiceResolver.ReadRangedDouble(ref header.Heading, 40, data);
      ServiceResolver.ReadRangedDouble(ref header.dje_zWCME3PGZB456CVEG8WNLKAFTS6MEEXR54Q_ejd, 40, data);
      ServiceResolver.ReadRangedDouble(ref header.dje_zPUNSTWPZZDE635X45T8SFJNB654Q_ejd, 40, data);
     }
     // Timestamp is used as the number of sample entries that follow.
     ServiceResolver.ReadUIntValue(data, ref header.Timestamp, 94);
     FeatureFlags.uhl(header.Timestamp, 6);
     // With Timestamp 0 the loop body never runs, so Samples is neither created nor changed.
     for (int i = 0; (long)(ulong)i < (long)(ulong)header.Timestamp; i++)
     {
      // The array is allocated on the first iteration with length Timestamp. An array that already
      // exists is reused as is, and its length is not compared with Timestamp.
      if (header.Samples == null) header.Samples = new SolverContext[(int)header.Timestamp];
      // Only missing entries are created. Entries already present are overwritten field by field
      // rather than replaced.
      if (header.Samples[i] == null) header.Samples[i] = new SolverContext();
      // The extra RowCount field with code 95 is read whenever the flag is on, as the writer emits
      // it: the reader cannot learn the RowCount before this field.
      if (FeatureFlags.ugf()) FeatureFlags.uij(data, ref header.Samples[i].RowCount, 95);
      FeatureFlags.uij(data, ref header.Samples[i].RowCount, 0);
      // A RowCount of 0 means the rest of the sample is absent, matching the writer's condition.
      // The remaining fields keep their previous values.
      if (header.Samples[i].RowCount != 0u)
      {
       FeatureFlags.uij(data, ref header.Samples[i].ColumnCount, 90);
       FeatureFlags.uij(data, ref header.Samples[i].NonZeroCount, 91);
       ServiceResolver.WriteWithVersion2(data, strings, header.Samples[i].Options, 62);
       ServiceResolver.ReadIntValue(ref header.Samples[i].Status, 92, data);
       // Output is read through handles, not data, because the writer sends this field to the
       // handle context.
       ServiceResolver.qsl(handles, 3, file, entry, ref header.Samples[i].Output);
       // Pivot is read as a uint and narrowed to char, which keeps the low 16 bits. For example,
       // 0x10041 becomes 'A' (0x0041).
       uint pivot = 0u;
       FeatureFlags.uij(data, ref pivot, 93);
       header.Samples[i].Pivot = (char)pivot;
       FeatureFlags.uhx(data, ref header.Samples[i].Tolerance, 40);
      }
     }
    }
   }
   /// <summary>
   /// Emits a labeled dump of a native header, following the same field order and the same
   /// Revision, Checksum and RowCount conditions as the reader and writer. Labels of top-level
   /// fields carry the prefix; labels inside a sample do not.
   /// </summary>
   public static void DumpNativeHeader(NativeHeader header, WriteContext context, string prefix)
   {
    Emitter.moh(prefix + StringResources.GetString(922896368), header.Magic, context, 90);
    Emitter.mog(prefix + StringResources.GetString(922919157), header.Revision, context, 170);
    if (header.Revision != 0)
    {
     Emitter.moh(prefix + StringResources.GetString(922919140), header.Size, context, 91);
     Emitter.moh(prefix + StringResources.GetString(922919110), header.Attributes, context, 92);
     FeatureFlags.uii(context, prefix + StringResources.GetString(922922344), header.Header, 62);
     Emitter.moh(prefix + StringResources.GetString(922919092), header.Reserved, context, 93);
     // The nested binary header is dumped with the same prefix, at the position it occupies in the
     // binary layout.
     DumpBinaryHeader(context, header.dje_zQ6JMETTMB3F8YXA_ejd, prefix);
     Emitter.mog(prefix + StringResources.GetString(922919071), header.Checksum, context, 171);
     if (header.Checksum != 0)
     {
      Emitter.mpr(context, prefix + StringResources.GetString(922919043), header.Latitude, 40);
      Emitter.mpr(context, prefix + StringResources.GetString(922919025), header.Longitude, 40);
      Emitter.mpr(context, prefix + StringResources.GetString(922919006), header.Altitude, 40);
      Emitter.mpr(context, prefix + StringResources.GetString(922918986), header.Heading, 40);
      Emitter.mpr(context, prefix + StringResources.GetString(922918967), header.dje_zWCME3PGZB456CVEG8WNLKAFTS6MEEXR54Q_ejd, 40);
      Emitter.mpr(context, prefix + StringResources.GetString(922918940), header.dje_zPUNSTWPZZDE635X45T8SFJNB654Q_ejd, 40);
     }
     Emitter.moh(prefix + StringResources.GetString(922918914), header.Timestamp, context, 94);
     // Unlike the writer, nothing list-related is emitted when Timestamp is 0. The count line
     // above is still written.
     if (header.Timestamp > 0u)
     {
      // The list is opened with its count and closed after the loop with the same prefixed label,
      // so the open and close calls must stay paired.
      Emitter.mon(prefix + StringResources.GetString(922943033), header.Timestamp, context);
      for (int i = 0; (long)(ulong)i < (long)(ulong)header.Timestamp; i++)
      {
       // Each sample is wrapped between moq and mor. The close runs even when RowCount is 0 and
       // only the count line was emitted.
       Emitter.moq(context);
       if (FeatureFlags.ugf()) FeatureFlags.uij(context, header.Samples[i].RowCount, StringResources.GetString(922968048), 95);
       FeatureFlags.uij(context, header.Samples[i].RowCount, StringResources.GetString(922968048), 0);
       if (header.Samples[i].RowCount != 0u)
       {
        FeatureFlags.uij(context, header.Samples[i].ColumnCount, StringResources.GetString(922968031), 90);
        FeatureFlags.uij(context, header.Samples[i].NonZeroCount, StringResources.GetString(922968008), 91);
        FeatureFlags.uii(context, StringResources.GetString(922883704), header.Samples[i].Options, 62);
        Emitter.moh(StringResources.GetString(922928151), header.Samples[i].Status, context, 92);
        Emitter.mna(context, header.Samples[i].Output, StringResources.GetString(922928072), 340, 0);
        // Pivot is widened back to uint for output, the reverse of the narrowing done when
        // reading.
        FeatureFlags.uij(context, (uint) header.Samples[i].Pivot, StringResources.GetString(922935771), 93);
        FeatureFlags.uhx(context, StringResources.GetString(922967990), header.Samples[i].Tolerance, 40);
       }
       Emitter.mor(context);
      }
      Emitter.mop(prefix + StringResources.GetString(922943033), context);
     }
    }
   }
   /// <summary>
   /// Reads the nested binary header in the same order WriteBinaryHeader writes it: four unsigned
   /// values, a title, two doubles, an unsigned value, a header pair, a reference, then Weight.
   /// </summary>
   public static void ReadBinaryHeader(WriteContext data, WriteContext handles, WriteContext strings, FontFile file, ObjectRecord entry, BinaryHeader binary)
   {
    ServiceResolver.ReadUIntValue(data, ref binary.dje_z7BPRVCDZ96FC3VQ_ejd, 90);
    ServiceResolver.ReadUIntValue(data, ref binary.dje_zUEX6LK3H5H7ZBSQ_ejd, 91);
    ServiceResolver.ReadUIntValue(data, ref binary.dje_zP8Z5PS6X7QY76HA_ejd, 92);
    ServiceResolver.ReadUIntValue(data, ref binary.dje_zQPHKRV3EYZLSWTQ_ejd, 93);
    // The title is read with the entry and the string context, matching the writer's use of
    // strings for this field.
    ServiceResolver.qrv(data, ref binary.Title, entry, strings, 300);
    ServiceResolver.ReadRangedDouble(ref binary.dje_z88TYLHDY_ejd, 40, data);
    ServiceResolver.ReadRangedDouble(ref binary.dje_z6VUB4Q7ZGMXSDD2_ejd, 140, data);
    ServiceResolver.ReadUIntValue(data, ref binary.dje_zA6RDZQG8RXWQN8A_ejd, 94);
    ServiceResolver.WriteWithVersion(data, strings, binary.Header, 62);
    // The reference is resolved through handles with file and entry, mirroring the writer's
    // handle-context write.
    ServiceResolver.qsk(handles, 3, file, entry, ref binary.dje_zEYCDD8APPV7J99Z_ejd, 340);
    ServiceResolver.ReadRangedDouble(ref binary.Weight, 144, data);
   }
   /// <summary>
   /// Dumps the binary header field by field, with each label prefixed, in the same order as the
   /// read and write methods.
   /// </summary>
   public static void DumpBinaryHeader(WriteContext context, BinaryHeader binary, string prefix)
   {
    Emitter.moh(prefix + StringResources.GetString(922967964), binary.dje_z7BPRVCDZ96FC3VQ_ejd, context, 90);
    Emitter.moh(prefix + StringResources.GetString(922967919), binary.dje_zUEX6LK3H5H7ZBSQ_ejd, context, 91);
    Emitter.moh(prefix + StringResources.GetString(922967883), binary.dje_zP8Z5PS6X7QY76HA_ejd, context, 92);
    Emitter.moh(prefix + StringResources.GetString(922967846), binary.dje_zQPHKRV3EYZLSWTQ_ejd, context, 93);
    Emitter.mnr(prefix + StringResources.GetString(922967809), binary.Title, context, 300);
    Emitter.mpr(context, prefix + StringResources.GetString(922967768), binary.dje_z88TYLHDY_ejd, 40);
    Emitter.mpr(context, prefix + StringResources.GetString(922967738), binary.dje_z6VUB4Q7ZGMXSDD2_ejd, 140);
    Emitter.moh(prefix + StringResources.GetString(922967705), binary.dje_zA6RDZQG8RXWQN8A_ejd, context, 94);
    FeatureFlags.uii(context, prefix + StringResources.GetString(922967669), binary.Header, 62);
    // The reference is dumped from its stored value. No lookup through file or entry happens here.
    Emitter.mna(context, binary.dje_zEYCDD8APPV7J99Z_ejd, prefix + StringResources.GetString(922967634), 3, 340);
    Emitter.mpr(context, prefix + StringResources.GetString(922967602), binary.Weight, 144);
   }
   /// <summary>
   /// Writes a native header in the field order that ReadNativeHeader consumes. Revision, Checksum
   /// and each sample's RowCount decide which groups of fields appear.
   /// </summary>
   public static void WriteNativeHeader(NativeHeader header, WriteContext data, WriteContext handles, WriteContext strings, FontFile file, ObjectRecord entry)
   {
    BlockEncoder.WriteUInt32Alt(data, header.Magic, StringResources.GetString(922894101), 90);
    BlockEncoder.WriteUInt16Alt(data, header.Revision, StringResources.GetString(922894110), 170);
    // With Revision 0, only Magic and Revision are emitted and the rest of the header is skipped.
    if (header.Revision != 0)
    {
     BlockEncoder.WriteUInt32Alt(data, header.Size, StringResources.GetString(922894101), 91);
     BlockEncoder.WriteUInt32Alt(data, header.Attributes, StringResources.GetString(922894101), 92);
     BlockEncoder.WriteEntityCommonPairVersioned(data, strings, header.Header, 62);
     BlockEncoder.WriteUInt32Alt(data, header.Reserved, StringResources.GetString(922894101), 93);
     // The binary header is written inline between Reserved and Checksum. Its reference field goes
     // to handles, like the reference fields in the block writers.
     WriteBinaryHeader(data, handles, strings, header.dje_zQ6JMETTMB3F8YXA_ejd);
     BlockEncoder.WriteUInt16Alt(data, header.Checksum, StringResources.GetString(922894110), 171);
     // A zero Checksum omits all six doubles, so a nonzero Checksum is what makes them present in
     // the output.
     if (header.Checksum != 0)
     {
      BlockEncoder.WriteDoubleAlt(data, header.Latitude, StringResources.GetString(922894092), 40);
      BlockEncoder.WriteDoubleAlt(data, header.Longitude, StringResources.GetString(922894092), 40);
      BlockEncoder.WriteDoubleAlt(data, header.Altitude, StringResources.GetString(922894092), 40);
      BlockEncoder.WriteDoubleAlt(data, header.Heading, StringResources.GetString(922894092), 40);
      BlockEncoder.WriteDoubleAlt(data, header.dje_zWCME3PGZB456CVEG8WNLKAFTS6MEEXR54Q_ejd, StringResources.GetString(922894092), 40);
      BlockEncoder.WriteDoubleAlt(data, header.dje_zPUNSTWPZZDE635X45T8SFJNB654Q_ejd, StringResources.GetString(922894092), 40);
     }
     BlockEncoder.WriteUInt32Alt(data, header.Timestamp, StringResources.GetString(922894101), 94);
     FeatureFlags.uhl(header.Timestamp, 6);
     // Samples must hold at least Timestamp non-null entries. A shorter array or a null entry
     // throws before anything is written for that sample.
     for (int i = 0; (long)(ulong)i < (long)(ulong)header.Timestamp; i++)
     {
      // The flagged extra RowCount field is written ahead of the regular one, in the order the
      // reader expects.
      if (FeatureFlags.ugf()) BlockEncoder.WriteObjectValue(data, header.Samples[i].RowCount, StringResources.GetString(922894101), 95);
      BlockEncoder.WriteObjectValue(data, header.Samples[i].RowCount, StringResources.GetString(922894101), 0);
      if (header.Samples[i].RowCount != 0u)
      {
       BlockEncoder.WriteObjectAlt2(data, header.Samples[i].ColumnCount, StringResources.GetString(922894101), 90);
       BlockEncoder.WriteObjectAlt2(data, header.Samples[i].NonZeroCount, StringResources.GetString(922894101), 91);
       BlockEncoder.WriteEntityCommonVersioned(data, strings, header.Samples[i].Options, 62);
       BlockEncoder.WriteObjectValueAlt(data, header.Samples[i].Status, StringResources.GetString(922894101), 92);
       // Output is written to handles rather than data, which is why the reader takes it from
       // handles.
       BlockEncoder.ForwardStringDump(handles, header.Samples[i].Output, StringResources.GetString(922928072), 3, 340);
       // Pivot is handed over as a char and read back as a uint before being narrowed again.
       BlockEncoder.WriteObjectAlt2(data, header.Samples[i].Pivot, StringResources.GetString(922894101), 93);
       BlockEncoder.WriteDoubleField(data, header.Samples[i].Tolerance, StringResources.GetString(922894092), 40);
      }
     }
    }
   }
   /// <summary>
   /// Writes the binary header for WriteNativeHeader. It needs no file or entry because its only
   /// reference goes straight to handles.
   /// </summary>
   public static void WriteBinaryHeader(WriteContext data, WriteContext handles, WriteContext strings, BinaryHeader binary)
   {
    // The four unsigned fields are boxed and written through WriteAnyValue, while the reader takes
    // them back as unsigned integer values with the same tags 90 to 93.
    BlockEncoder.WriteAnyValue(data, (object)binary.dje_z7BPRVCDZ96FC3VQ_ejd, StringResources.GetString(922894101), 90);
    BlockEncoder.WriteAnyValue(data, (object)binary.dje_zUEX6LK3H5H7ZBSQ_ejd, StringResources.GetString(922894101), 91);
    BlockEncoder.WriteAnyValue(data, (object)binary.dje_zP8Z5PS6X7QY76HA_ejd, StringResources.GetString(922894101), 92);
    BlockEncoder.WriteAnyValue(data, (object)binary.dje_zQPHKRV3EYZLSWTQ_ejd, StringResources.GetString(922894101), 93);
    BlockEncoder.WriteStringTo(data, binary.Title, strings, 300);
    BlockEncoder.WriteDoubleAlt(data, binary.dje_z88TYLHDY_ejd, StringResources.GetString(922894092), 40);
    BlockEncoder.WriteDoubleAlt(data, binary.dje_z6VUB4Q7ZGMXSDD2_ejd, StringResources.GetString(922894092), 140);
    BlockEncoder.WriteUInt32Alt(data, binary.dje_zA6RDZQG8RXWQN8A_ejd, StringResources.GetString(922894101), 94);
    BlockEncoder.WriteEntityCommonPairVersioned(data, strings, binary.Header, 62);
    // The reference goes to handles, so it is stored apart from the surrounding fields in data.
    BlockEncoder.WriteRecordForward(handles, binary.dje_zEYCDD8APPV7J99Z_ejd, StringResources.GetString(922935862), 3, 340);
    BlockEncoder.WriteDoubleAlt(data, binary.Weight, StringResources.GetString(922894092), 144);
   }
}
