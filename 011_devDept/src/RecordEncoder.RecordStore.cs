/*
 * Each public method here writes one kind of record held in the RecordStore to a WriteContext, and
 * all of them follow the same three steps. First an opening call gets a fresh or copied buffer
 * context and a target that starts as the caller's context. Then the method takes its record from
 * document.Entries.Objects or document.Entries.Records and emits the record's fields, choosing
 * which fields to write and in what order from the format version checks and feature switches.
 * Last, a closing call gets the same buffer and target pair. Most methods return 0. Several return
 * 64 when a leading count or version field is out of range, and a few also change the record's
 * fields while writing it.
 */
using System;

#nullable disable

internal sealed partial class RecordEncoder
{

  /// <summary>
  /// Writes the CameraRig entry. Plain values go first (eye, scale, field of view, up, axis, plane
  /// count, size, near and far), then ReportIfDiagnostic, then the forward references (position,
  /// look and right, planes, pivot), so this order must be kept. The method returns 0 on every
  /// path.
  /// </summary>
  public static int ApplyStatusEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    int status = 0;
    // The new buffer and the aliased target form a pair that is handed both to ProcessWithPreamble
    // and to ReportIfDiagnostic, so both calls must get the same two objects.
    WriteContext buffer = new WriteContext();
    WriteContext target = context;
    BlockEncoder.ProcessWithPreamble(context, buffer, target, document, name);
    CameraRig record = document.Entries.Objects.Entries.CameraRig;
    BlockEncoder.WriteEnvelope(context, record.Eye, 10);
    // In the Release13 to Release14 range, Scale is written with no check on its value.
    if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, context))
      BlockEncoder.WriteTripleAlt(context, record.Scale, 41);
    if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, context))
    {
      // From Release2000 on, Scale is written here only when ScaleOverride is set and at least one
      // component differs from 1.0. For example, (1, 1, 2) is written and (1, 1, 1) is skipped.
      if (FeatureFlags.ScaleOverride && (record.Scale.X != 1.0 || record.Scale.Y != 1.0 || record.Scale.Z != 1.0))
        BlockEncoder.WriteTripleAlt(context, record.Scale, 41);
      BlockEncoder.LogCharacter(context, record.Mode, StringResources.GetString(922928128), 0);
      // Mode decides how Scale is handled. With 3, all three components are reset to 1.0 and
      // nothing is written. With 1, X is forced to 1.0 and Y and Z are compared against 1.0. With
      // 2, X is written and copied into Y and Z. Any other value writes X and compares Y and Z
      // against X.
      if (record.Mode == (short) 3)
      {
        record.Scale.X = 1.0;
        record.Scale.Y = 1.0;
        record.Scale.Z = 1.0;
      }
      else if (record.Mode == (short) 1)
      {
        record.Scale.X = 1.0;
        BlockEncoder.DumpDoubleResult(context, record.Scale.Y, 1.0, 42);
        BlockEncoder.DumpDoubleResult(context, record.Scale.Z, 1.0, 43);
      }
      else if (record.Mode == (short) 2)
      {
        BlockEncoder.WriteDouble(context, record.Scale.X, StringResources.GetString(922927708), 41);
        // With Mode 2 and Scale (2, 5, 7), the value 2 is written and the record's Scale becomes
        // (2, 2, 2).
        record.Scale.Y = record.Scale.X;
        record.Scale.Z = record.Scale.X;
      }
      else
      {
        BlockEncoder.WriteDouble(context, record.Scale.X, StringResources.GetString(922927708), 41);
        BlockEncoder.DumpDoubleResult(context, record.Scale.Y, record.Scale.X, 42);
        BlockEncoder.DumpDoubleResult(context, record.Scale.Z, record.Scale.X, 43);
      }
    }
    BlockEncoder.WriteRealValue(context, record.Fov, StringResources.GetString(922894092), 50);
    // Up is written only when the alternate order is off.
    if (!FeatureFlags.UsesAlternateOrder())
      BlockEncoder.WriteEnvelope(context, record.Up, 0);
    BlockEncoder.WriteCharAlt(context, record.Axis, StringResources.GetString(923160805), 0);
    // PlaneCount is written only from Release2004 on and only when Axis is nonzero. The Planes
    // array below uses the same two conditions and takes PlaneCount as its length, so the count
    // and the array appear together.
    if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, context) && record.Axis != (ushort) 0)
      BlockEncoder.WriteUInt32Alt(context, record.PlaneCount, StringResources.GetString(922894101), 0);
    BlockEncoder.WriteUInt16Alt(context, record.Width, StringResources.GetString(922894110), 70);
    BlockEncoder.WriteUInt16Alt(context, record.Height, StringResources.GetString(922894110), 71);
    BlockEncoder.WriteDoubleAlt(context, record.Near, StringResources.GetString(922894092), 44);
    BlockEncoder.WriteDoubleAlt(context, record.Far, StringResources.GetString(922894092), 45);
    BlockEncoder.ReportIfDiagnostic(context, buffer, target, document, fontFile, status);
    BlockEncoder.WriteRecordForward(context, record.Position, StringResources.GetString(922936310), 5, (ushort) 0);
    // Look and Right belong to the Release13 to Release2000 range. From Release2004 on, the Planes
    // array takes their place.
    if (FeatureFlags.IsInRange(FormatVersion.Release13, FormatVersion.Release2000, context) && record.Axis != (ushort) 0)
    {
      BlockEncoder.WriteRecordForward(context, record.Look, StringResources.GetString(922926780), (ushort) 4, (ushort) 0);
      BlockEncoder.WriteRecordForward(context, record.Right, StringResources.GetString(922926761), (ushort) 4, (ushort) 0);
    }
    if (FeatureFlags.IsAtLeast(FormatVersion.Release2004, context) && record.Axis != (ushort) 0)
      BlockEncoder.WriteRecordArrayForward(context, record.Planes, (int) record.PlaneCount, (ushort) 4, (ushort) 0);
    // In every version, Pivot is written only when Axis is nonzero.
    if (record.Axis != (ushort) 0)
      BlockEncoder.WriteRecordForward(context, record.Pivot, StringResources.GetString(922913064), (ushort) 3, (ushort) 0);
    return 0;
  }

  /// <summary>
  /// Writes the PointTriple entry. When the alternate order is off, EntityMode is set to 1 before
  /// any field is written. The method writes Y and Z, the reactor count from Release2004 on, and
  /// then the diagnostic report. After that come the previous and next links for Release13 to
  /// Release2000, the reactor array for Release2004 and later, and always the owner link.
  /// </summary>
  public static int ApplyShieldEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    int status = 0;
    WriteContext buffer = new WriteContext();
    WriteContext target = context;
    BlockEncoder.ProcessWithPreamble(context, buffer, target, document, name);
    PointTriple record = document.Entries.Objects.Entries.PointTriple;
    if (!FeatureFlags.UsesAlternateOrder())
      record.EntityMode = '\u0001';
    BlockEncoder.WriteUInt16Alt(context, record.Y, StringResources.GetString(922894110), 71);
    BlockEncoder.WriteUInt16Alt(context, record.Z, StringResources.GetString(922894110), 72);
    if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, context))
      BlockEncoder.WriteUInt32Alt(context, record.ReactorCount, StringResources.GetString(922894101), 0);
    BlockEncoder.ReportIfDiagnostic(context, buffer, target, document, fontFile, status);
    if (FeatureFlags.IsInRange(FormatVersion.Release13, FormatVersion.Release2000, context))
    {
      BlockEncoder.WriteRecordForward(context, record.PreviousLink, StringResources.GetString(922963892), (ushort) 4, (ushort) 0);
      BlockEncoder.WriteRecordForward(context, record.NextLink, StringResources.GetString(922963859), (ushort) 4, (ushort) 0);
    }
    if (FeatureFlags.IsAtLeast(FormatVersion.Release2004, context))
      BlockEncoder.WriteRecordArrayForward(context, record.Reactors, (int) record.ReactorCount, (ushort) 4, (ushort) 0);
    BlockEncoder.WriteRecordForward(context, record.OwnerLink, StringResources.GetString(922963827), (ushort) 3, (ushort) 0);
    return 0;
  }

  /// <summary>
  /// Writes the ColorMap entry as six 16-bit channels, then the reactor count from Release2004 on,
  /// then the diagnostic report. Links and reactors follow in the same shape as the PointTriple
  /// writer.
  /// </summary>
  public static int ApplyHealingEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    int status = 0;
    WriteContext buffer = new WriteContext();
    WriteContext target = context;
    BlockEncoder.ProcessWithPreamble(context, buffer, target, document, name);
    ColorMap record = document.Entries.Objects.Entries.ColorMap;
    FeatureFlags.UsesAlternateOrder();
    BlockEncoder.WriteUInt16Alt(context, record.Red, StringResources.GetString(922894110), 0);
    BlockEncoder.WriteUInt16Alt(context, record.Green, StringResources.GetString(922894110), 75);
    BlockEncoder.WriteUInt16Alt(context, record.Blue, StringResources.GetString(922894110), 71);
    BlockEncoder.WriteUInt16Alt(context, record.Alpha, StringResources.GetString(922894110), 72);
    BlockEncoder.WriteUInt16Alt(context, record.Hue, StringResources.GetString(922894110), 73);
    BlockEncoder.WriteUInt16Alt(context, record.Saturation, StringResources.GetString(922894110), 74);
    if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, context))
      BlockEncoder.WriteUInt32Alt(context, record.ReactorCount, StringResources.GetString(922894101), 0);
    BlockEncoder.ReportIfDiagnostic(context, buffer, target, document, fontFile, status);
    if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release2000, context))
    {
      BlockEncoder.WriteRecordForward(context, record.PreviousLink, StringResources.GetString(922963800), (ushort) 4, (ushort) 0);
      BlockEncoder.WriteRecordForward(context, record.NextLink, StringResources.GetString(922963768), (ushort) 4, (ushort) 0);
    }
    if (FeatureFlags.IsAtLeast(FormatVersion.Release2004, context))
    {
      // If ExceedsLimit reports nonzero for ReactorCount with a limit of 100000, the count is
      // reset to 0 and 64 is returned. In that case neither the reactor array nor the owner link
      // is written, while the count emitted before the report stays in the context.
      if (FeatureFlags.ExceedsLimit(record.ReactorCount, 100000) != 0)
      {
        record.ReactorCount = (ushort) 0;
        return 64;
      }
      BlockEncoder.WriteRecordArrayForward(context, record.Reactors, (int) record.ReactorCount, (ushort) 4, (ushort) 0);
    }
    BlockEncoder.WriteRecordForward(context, record.OwnerLink, StringResources.GetString(922963737), (ushort) 3, (ushort) 0);
    return 0;
  }

  /// <summary>
  /// Writes the ReferenceHolder entry as its Tag character followed by its Anchor triple. It passes
  /// 0 straight to the diagnostic report and always returns 0.
  /// </summary>
  public static int ResetCooldowns(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    WriteContext buffer = new WriteContext();
    WriteContext target = context;
    BlockEncoder.ProcessWithPreamble(context, buffer, target, document, name);
    ReferenceHolder record = document.Entries.Objects.Entries.ReferenceHolder;
    BlockEncoder.WriteChar(context, record.Tag, StringResources.GetString(922894083), (ushort) 0);
    BlockEncoder.WriteTriple(context, record.Anchor, (ushort) 10);
    FeatureFlags.UsesAlternateOrder();
    BlockEncoder.ReportIfDiagnostic(context, buffer, target, document, fontFile, 0);
    return 0;
  }

  /// <summary>
  /// Has the same shape as the ReferenceHolder writer, but writes the Link entry's Letter and
  /// Position.
  /// </summary>
  public static int ClearCooldowns(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    WriteContext buffer = new WriteContext();
    WriteContext target = context;
    BlockEncoder.ProcessWithPreamble(context, buffer, target, document, name);
    Link record = document.Entries.Objects.Entries.Link;
    BlockEncoder.WriteChar(context, record.Letter, StringResources.GetString(922894083), (ushort) 0);
    BlockEncoder.WriteTriple(context, record.Position, (ushort) 10);
    FeatureFlags.UsesAlternateOrder();
    BlockEncoder.ReportIfDiagnostic(context, buffer, target, document, fontFile, 0);
    return 0;
  }

  /// <summary>
  /// Writes the ColorPalette entry. Unlike the writers above, it returns the result of
  /// CompleteObject rather than a fixed 0.
  /// </summary>
  public static int ApplyMovementEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    int status = 0;
    WriteContext buffer = new WriteContext();
    WriteContext target = context;
    BlockEncoder.ProcessWithPreamble(context, buffer, target, document, name);
    ColorPalette record = document.Entries.Objects.Entries.ColorPalette;
    // Fields are written only when OptionOne is off. In that case Selected is set to 0x80, and
    // Channels must hold at least four entries. The first three entries are written as 16-bit
    // values and the fourth through WriteShortField.
    if (!FlagSwitches.OptionOne)
    {
      record.Selected = '\u0080';
      BlockEncoder.WriteUInt16Alt(context, record.Channels[0], StringResources.GetString(922894110), 71);
      BlockEncoder.WriteUInt16Alt(context, record.Channels[1], StringResources.GetString(922894110), 72);
      BlockEncoder.WriteUInt16Alt(context, record.Channels[2], StringResources.GetString(922894110), 73);
      BlockEncoder.WriteShortField(context, record.Channels[3], StringResources.GetString(922894110), 74);
    }
    BlockEncoder.ReportIfDiagnostic(context, buffer, target, document, fontFile, status);
    return status = ServiceResolver.CompleteObject(context, buffer, target, document, 0);
  }

  /// <summary>
  /// Writes the LabeledRecord entry from the Records table, opened with OpenSession and closed with
  /// EnsureDiagnostics.
  /// </summary>
  public static int ApplyAbilityEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    WriteContext buffer = new WriteContext();
    WriteContext target = context;
    BlockEncoder.OpenSession(context, buffer, target, document, name);
    LabeledRecord record = document.Entries.Records.Entries.LabeledRecord;
    BlockEncoder.WriteUInt32Alt(context, record.Id, StringResources.GetString(922894101), 90);
    // Id is written before this check. So an Id above 10, such as 11, leaves the Id in the
    // context, returns 64 and skips EnsureDiagnostics.
    if (record.Id > (ushort) 10)
      return 64;
    // Both branches write the same five fields. With the alternate order the sequence is Name,
    // Label, Target, Flag, Tag. Otherwise it is Label, Name, Flag, Tag, Target.
    if (FeatureFlags.UsesAlternateOrder())
    {
      BlockEncoder.WriteStringTo(context, record.Name, null, (ushort) 0);
      BlockEncoder.WritePair(context, record.Label, (ushort) 10);
      BlockEncoder.WritePair(context, record.Target, (ushort) 11);
      BlockEncoder.WriteCharAlt(context, record.Flag, StringResources.GetString(923160805), (ushort) 280);
      BlockEncoder.WriteChar(context, record.Tag, StringResources.GetString(922894083), (ushort) 281);
    }
    else
    {
      BlockEncoder.WritePair(context, record.Label, (ushort) 10);
      BlockEncoder.WriteStringTo(context, record.Name, null, (ushort) 0);
      BlockEncoder.WriteCharAlt(context, record.Flag, StringResources.GetString(923160805), (ushort) 280);
      BlockEncoder.WriteChar(context, record.Tag, StringResources.GetString(922894083), (ushort) 281);
      BlockEncoder.WritePair(context, record.Target, (ushort) 11);
    }
    BlockEncoder.EnsureDiagnostics(context, buffer, target, document, fontFile);
    return 0;
  }

  /// <summary>
  /// Writes the SensorReading entry. It first collects the linked handles through a ref parameter,
  /// then writes the three bounding triples and, from Release2000 on, the channel, value,
  /// orientation data and samples. EnsureDiagnostics runs only from Release13 on.
  /// </summary>
  public static int ApplyChainEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    WriteContext buffer = new WriteContext();
    WriteContext target = context;
    BlockEncoder.OpenSession(context, buffer, target, document, name);
    SensorReading record = document.Entries.Records.Entries.SensorReading;
    FeatureFlags.CollectHandles(document, context, buffer, fontFile, ref record.LinkedHandles);
    // Below Release2000, when ElevationFlag is set and Value is nonzero, Value is copied into
    // Minimum.Z before the triples are written. For example, Value 3.5 makes Minimum.Z equal 3.5.
    if (CodeTables.IsBelowLimit(FormatVersion.Release2000, context) && FeatureFlags.ElevationFlag && record.Value != 0.0)
      record.Minimum.Z = record.Value;
    // Below Release13 the three triples go through DumpTripleWithCount. From Release13 on they go
    // through WriteTriple, with the same codes 10, 11 and 12.
    if (CodeTables.IsBelowLimit(FormatVersion.Release13, context))
    {
      BlockEncoder.DumpTripleWithCount(context, record.Minimum, (ushort) 10);
      BlockEncoder.DumpTripleWithCount(context, record.Maximum, (ushort) 11);
      BlockEncoder.DumpTripleWithCount(context, record.Extent, (ushort) 12);
    }
    else
    {
      BlockEncoder.WriteTriple(context, record.Minimum, (ushort) 10);
      BlockEncoder.WriteTriple(context, record.Maximum, (ushort) 11);
      BlockEncoder.WriteTriple(context, record.Extent, (ushort) 12);
    }
    if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, context))
    {
      // With the alternate order, Channel comes before Value, and an extra entity reference to
      // Position goes into the buffer when Channel is nonzero. Otherwise Value is written first
      // through WriteElevation and Channel comes after it.
      if (FeatureFlags.UsesAlternateOrder())
      {
        BlockEncoder.WriteUInt16Alt(context, record.Channel, StringResources.GetString(922894110), 79);
        BlockEncoder.WriteDoubleAlt(context, record.Value, StringResources.GetString(922894092), 146);
        if (record.Channel != (byte) 0)
          BlockEncoder.WriteEntityRef(buffer, record.Position, StringResources.GetString(922936269), (ushort) 5, (ushort) 346);
      }
      else
      {
        FeatureFlags.WriteElevation(context, record.Value, (ushort) 146);
        BlockEncoder.WriteUInt16Alt(context, record.Channel, StringResources.GetString(922894110), 79);
      }
      // Position and Orientation are written into the buffer, not into the context that receives
      // the plain fields.
      BlockEncoder.WriteRecordForward(buffer, record.Position, StringResources.GetString(922936269), (ushort) 5, (ushort) 0);
      BlockEncoder.WriteRecordForward(buffer, record.Orientation, StringResources.GetString(922936254), (ushort) 5, (ushort) 0);
      BlockEncoder.WriteUInt16Alt(context, record.Quality, StringResources.GetString(922894110), 0);
      // Quality is written first and then used as the loop count, so Samples must hold at least
      // Quality entries. Each sample writes its Kind and Point and is then attached back to the
      // record.
      for (int index = 0; index < (int) record.Quality; ++index)
      {
        BlockEncoder.WriteUInt16Alt(context, record.Samples[index].Kind, StringResources.GetString(922894110), 71);
        BlockEncoder.WriteTriple(context, record.Samples[index].Point, (ushort) 13);
        FeatureFlags.AttachSample(record.Samples[index], record);
      }
    }
    if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
      BlockEncoder.EnsureDiagnostics(context, buffer, target, document, fontFile);
    return 0;
  }

  /// <summary>
  /// Writes the VersionBlock entry. Version is written first, and a value above 10 returns 64
  /// before the three 16-bit fields and EnsureDiagnostics.
  /// </summary>
  public static int ApplyBuffEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    WriteContext buffer = new WriteContext();
    WriteContext target = context;
    BlockEncoder.OpenSession(context, buffer, target, document, name);
    VersionBlock record = document.Entries.Records.Entries.VersionBlock;
    BlockEncoder.WriteUInt32Alt(context, record.Version, StringResources.GetString(922894101), 90);
    if (record.Version > (ushort) 10)
      return 64;
    BlockEncoder.WriteUInt16Alt(context, record.Primary, StringResources.GetString(922894110), 70);
    BlockEncoder.WriteUInt16Alt(context, record.Secondary, StringResources.GetString(922894110), 71);
    BlockEncoder.WriteUInt16Alt(context, record.Tertiary, StringResources.GetString(922894110), 72);
    BlockEncoder.EnsureDiagnostics(context, buffer, target, document, fontFile);
    return 0;
  }

  /// <summary>
  /// Writes the CounterNode entry as a single value. As in the other Records writers, a value above
  /// 10 returns 64 after the value has been written.
  /// </summary>
  public static int ApplyDebuffEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    WriteContext buffer = new WriteContext();
    WriteContext target = context;
    BlockEncoder.OpenSession(context, buffer, target, document, name);
    CounterNode record = document.Entries.Records.Entries.CounterNode;
    BlockEncoder.WriteUInt32Alt(context, record.Value, StringResources.GetString(922894101), 90);
    if (record.Value > (ushort) 10)
      return 64;
    BlockEncoder.EnsureDiagnostics(context, buffer, target, document, fontFile);
    FeatureFlags.UsesAlternateOrder();
    return 0;
  }

  /// <summary>
  /// Writes the LayoutNode entry through ProcessWithPreamble and rejects an Id above 10 with 64.
  /// The two references, Reference and Focus, go into the buffer, and all other fields go into the
  /// context.
  /// </summary>
  public static int ApplyStackingEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    int status = 0;
    WriteContext buffer = new WriteContext();
    WriteContext target = context;
    BlockEncoder.ProcessWithPreamble(context, buffer, target, document, name);
    LayoutNode record = document.Entries.Objects.Entries.LayoutNode;
    BlockEncoder.WriteUInt32Alt(context, record.Id, StringResources.GetString(922894101), 90);
    if (record.Id > (ushort) 10)
      return 64;
    BlockEncoder.WriteEnvelope(context, record.Origin, (ushort) 10);
    BlockEncoder.WriteEnvelope(context, record.Right, (ushort) 11);
    BlockEncoder.WriteEnvelope(context, record.Top, (ushort) 12);
    BlockEncoder.WritePair(context, record.Bounds, (ushort) 13);
    BlockEncoder.WriteRecordForward(buffer, record.Reference, StringResources.GetString(922963711), (ushort) 5, (ushort) 340);
    BlockEncoder.WriteUInt16Alt(context, record.Tag, StringResources.GetString(922894110), 70);
    BlockEncoder.WriteCharAlt(context, record.Mode, StringResources.GetString(923160805), (ushort) 280);
    BlockEncoder.WriteChar(context, record.Shape, StringResources.GetString(922894083), (ushort) 281);
    BlockEncoder.WriteChar(context, record.Style, StringResources.GetString(922894083), (ushort) 282);
    BlockEncoder.WriteChar(context, record.Marker, StringResources.GetString(922894083), (ushort) 283);
    BlockEncoder.WriteRecordForward(buffer, record.Focus, StringResources.GetString(922963689), (ushort) 3, (ushort) 360);
    // From Release2010 on, Symbol is written here with code 0. If the alternate order is also on,
    // it is written a second time further down with code 290.
    if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
      BlockEncoder.WriteCharAlt(context, record.Symbol, StringResources.GetString(923160805), (ushort) 0);
    BlockEncoder.WriteUInt16Alt(context, record.Weight, StringResources.GetString(922894110), 71);
    // When Weight is 1, Timestamp is set to 2 and not written. Otherwise Timestamp is written with
    // code 91. In both cases Timestamp then sets how many Segments handles WriteHandleArray emits,
    // so a Weight of 1 always gives two.
    if (record.Weight == (byte) 1)
      record.Timestamp = (ushort) 2;
    else
      BlockEncoder.WriteUInt32Alt(context, record.Timestamp, StringResources.GetString(922894101), 91);
    BlockEncoder.WriteHandleArray(context, document, record.Segments, record.Timestamp, (ushort) 14);
    if (FeatureFlags.UsesAlternateOrder() && CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
      BlockEncoder.WriteCharAlt(context, record.Symbol, StringResources.GetString(923160805), (ushort) 290);
    BlockEncoder.ReportIfDiagnostic(context, buffer, target, document, fontFile, status);
    return 0;
  }

  /// <summary>
  /// Handles the ReferenceSlot entry in the same way as the two writers that follow: it opens the
  /// record, passes Index with code 70, and closes. Here the buffer is built from the context
  /// rather than empty, and target is passed by ref to BeginTableRecord so the call can replace it
  /// before CompleteRecord gets it. The result of CompleteRecord is returned.
  /// </summary>
  public static int ApplyDelayedEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    WriteContext buffer = new WriteContext(context);
    WriteContext target = context;
    ServiceResolver.BeginTableRecord(context, document, name, objectType, buffer, ref target);
    ReferenceSlot record = document.Entries.Records.Entries.ReferenceSlot;
    ServiceResolver.ReadUShortField(context, ref record.Index, (ushort) 70);
    ServiceResolver.ReadCommonFields(context, document);
    return ServiceResolver.CompleteRecord(context, buffer, target, document, 0);
  }

  /// <summary>
  /// Sends the ReferenceSlot Index to Emitter as a comment line followed by a value with code 70,
  /// and returns whatever Emitter.End gives. The buffer and target are handed only to
  /// Emitter.Begin.
  /// </summary>
  public static int ApplyTimedEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    WriteContext buffer = new WriteContext(context);
    WriteContext target = context;
    Emitter.Begin(context, document, name, objectType, buffer, target);
    ReferenceSlot record = document.Entries.Records.Entries.ReferenceSlot;
    Emitter.WriteComment(StringResources.GetString(922963660), context);
    Emitter.WriteValue(StringResources.GetString(922963633), record.Index, context, (ushort) 70);
    return Emitter.End();
  }

  /// <summary>
  /// Writes the ReferenceSlot Index as a 16-bit value with code 70 between OpenSession and
  /// EnsureDiagnostics, and always returns 0.
  /// </summary>
  public static int ApplyAuraEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    WriteContext buffer = new WriteContext(context);
    WriteContext target = context;
    BlockEncoder.OpenSession(context, buffer, target, document, name);
    ReferenceSlot record = document.Entries.Records.Entries.ReferenceSlot;
    BlockEncoder.WriteUInt16Alt(context, record.Index, StringResources.GetString(922894110), 70);
    BlockEncoder.EnsureDiagnostics(context, buffer, target, document, fontFile);
    return 0;
  }

  /// <summary>
  /// Fills the NamedEntry from the context through ref parameters: Length, then Options and
  /// possibly Code from Release2000 on, then Id, and then Name, which is given Id as an extra
  /// argument. It finishes with ReadVersion13Data and returns 0.
  /// </summary>
  public static int ApplyConditionalEffects(
    string name,
    RecordStore document,
    WriteContext context,
    FontFile fontFile,
    ObjectType objectType)
  {
    WriteContext buffer = new WriteContext(context);
    WriteContext target = context;
    ServiceResolver.BeginObject(context, document, name, objectType, buffer, ref target);
    NamedEntry2 record = document.Entries.Objects.Entries.NamedEntry;
    FeatureFlags.BeginRead();
    ServiceResolver.ReadUShortField(context, ref record.Length, (ushort) 71);
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
    {
      ServiceResolver.ReadUShortField(context, ref record.Options, (ushort) 72);
      // With the alternate order at Release2000 or later, Code is passed here with code 73 and
      // again below with code 0.
      if (FeatureFlags.UsesAlternateOrder())
        ServiceResolver.ReadCharValue(context, ref record.Code, (ushort) 73);
    }
    ServiceResolver.ReadUIntValue(context, ref record.Id, (ushort) 90);
    ServiceResolver.ReadStringWithContext(context, document, ref record.Name, record.Id, (ushort) 310);
    // CopyTrailingBytes runs on the record only when EnableSecondFlags is set, after Name has been
    // read.
    if (FlagSwitches.EnableSecondFlags)
      CopyTrailingBytes(record);
    if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
      ServiceResolver.ReadCharValue(context, ref record.Code, (ushort) 0);
    ServiceResolver.ReadVersion13Data(context, document);
    return 0;
  }
}
