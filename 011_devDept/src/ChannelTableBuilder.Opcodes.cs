/*
 * Serializes records and their typed values into bit-level write contexts, logging each value as
 * it is written. ResolveSymbol matches a record to a header entry by name and stores that entry's
 * index in the record's Length. ApplyResolution then uses the match to reconcile the record's kind
 * and hand it to the linker. InterpretOpcodes walks a chain of typed nodes, writing each value
 * while a byte budget allows, then reconciles the chunk's Capacity with the bytes actually
 * written. PrepareContext writes version-dependent prefix fields before an entry, and CompileUnit
 * and CommitPosition bracket it by allocating and releasing a secondary context.
 */
using System;

internal sealed partial class ChannelTableBuilder
{
    /// <summary>
    /// Finds the header whose Author equals the record's Description, first by direct comparison
    /// and then by the name from GetAlternateName. On a match it sets Length to 500 plus the header
    /// index, so a later call with a null Description can jump straight to that entry. For example,
    /// a match at index 3 stores 503.
    /// </summary>
    public static TableHeader2 ResolveSymbol(FontFile a, ObjectRecord b)
    {
        TableHeader2 c = null;
        // Without headers there is nothing to match, so the record is left untouched.
        if (a == null || a.TableHeaders == null)
        {
            return null;
        }
        // d counts headers with a null Author seen during the scan, and e is the header index.
        int d;
        int e;
        if (b.Description != null)
        {
            d = 0;
            e = 0;
            // The scan is bounded by a.Version, which serves here as the number of header entries.
            while (e < a.Version)
            {
                c = a.TableHeaders[e];
                if (c.Author != null)
                {
                    if (TextUtilities.IsEqual(b.Description, c.Author))
                    {
                        b.Length = 500 + e;
                        break;
                    }
                    string f = GetAlternateName(b.Description);
                    if (f != null && c.Author != null && TextUtilities.IsEqual(f, c.Author))
                    {
                        // When the owner's Height shares bits with the copy mask, Description
                        // receives a cloned string instead of the same reference as the alternate
                        // name.
                        if ((b.Owner.Height & OptionFlags.GetCopyMask()) != 0)
                        {
                            b.Description = TextUtilities.CloneString(f);
                        }
                        else
                        {
                            b.Description = f;
                        }
                        b.Length = 500 + e;
                        break;
                    }
                    c = null;
                    // Once more than two null-Author headers have been passed and no copy-mask
                    // bits are set, name matching stops and the index cached in Length is used
                    // instead. For example, Length 502 with Version 5 selects index 2, and
                    // Description takes that header's Author.
                    if (d > 2 && (b.Owner.Height & OptionFlags.GetCopyMask()) == 0)
                    {
                        e = b.Length - 500;
                        // A Length below 500, or one pointing at or beyond a.Version, yields null
                        // rather than indexing outside the table.
                        if (e < 0 || e >= a.Version)
                        {
                            return null;
                        }
                        c = a.TableHeaders[e];
                        if (c.Author == null)
                        {
                            return null;
                        }
                        b.Description = c.Author;
                        break;
                    }
                }
                else
                {
                    d++;
                }
                e++;
            }
        }
        else
        {
            // With no Description, only the cached index can identify the header, and the header's
            // Author becomes the record's Description.
            e = b.Length - 500;
            if (e < 0 || e >= a.Version)
            {
                return null;
            }
            c = a.TableHeaders[e];
            if (c.Author == null)
            {
                return null;
            }
            b.Description = c.Author;
        }
        return c;
    }

    /// <summary>
    /// Returns 8 when no header resolves or a kind mismatch cannot be reconciled, 4 when the linker
    /// reports failure, and 0 otherwise.
    /// </summary>
    public static int ApplyResolution(FontFile a, WriteContext b, ObjectRecord c)
    {
        TableHeader2 d = ResolveSymbol(a, c);
        if (d == null)
        {
            return 8;
        }

        // CheckEntity takes the header by ref, so d may be replaced, and its nonzero result is
        // then compared against the record's kind.
        int e = ObjectFactory.CheckEntity(ref d);
        // Because && binds tighter than ||, this is true for a nonzero check on an Object record
        // or a zero check on an Entity record.
        if (e != 0 && c.Kind == RecordKind.Object || e == 0 && c.Kind == RecordKind.Entity)
        {
            // For exempt names, a nonzero check marks the header with Format 498 and clears e;
            // otherwise the record itself is switched to Object.
            if (NativeTypeResolver.IsExemptName(c.Title))
            {
                if (e != 0)
                {
                    Log2.LogWriter2.Write(StringResources.GetString(922950157), d.Author, StringResources.GetString(922950105), c.Title);
                    d.Format = 498;
                    // Author is replaced with a clone of the record's Description only when it is
                    // missing or different.
                    if (d.Author == null || TextUtilities.IsNotEqual(d.Author, c.Description))
                    {
                        d.Author = TextUtilities.CloneString(c.Description);
                    }
                    e = 0;
                }
                else
                {
                    Log2.LogWriter2.Write(StringResources.GetString(922950092), c.Title, StringResources.GetString(922950105));
                    c.Kind = RecordKind.Object;
                }
            }
            else if (NativeTypeResolver.IsReservedName(c.Title))
            {
                if (e == 0)
                {
                    Log2.LogWriter2.Write(StringResources.GetString(922950157), d.Author, StringResources.GetString(922950058), c.Title);
                    d.Format = 499;
                    if (d.Author == null || TextUtilities.IsNotEqual(d.Author, c.Description))
                    {
                        d.Author = TextUtilities.CloneString(c.Description);
                    }
                    e = 1;
                }
                else
                {
                    Log2.LogWriter2.Write(StringResources.GetString(922950045), c.Title, StringResources.GetString(922950058));
                    c.Kind = RecordKind.Entity;
                }
            }
            else
            {
                // A mismatched name that is in neither list cannot be reconciled.
                return 8;
            }
        }
        // With tracing on, the current bit position is saved, Length is written as a type code at
        // the byte given by the record's Timestamp, and the position is restored.
        if ((a.Height & OptionFlags.TraceMask) != 0)
        {
            long f = PrimitiveReader.TellBits(b);
            b.BytePosition = c.Timestamp;
            // Clearing the bit offset makes the type code start on a byte boundary.
            b.BitPosition = '\0';
            Log2.LogWriter3.WriteLine(StringResources.GetString(922950012), c.Length, c.Timestamp);
            PrimitiveReader.WriteTypeCode(b, (ushort)c.Length);
            PrimitiveReader.SeekBits(b, f);
        }
        if (Linker.LinkReader(d, CurrentName, c, DwgReader.ResolveName(c.Description), b, a, c.Description) != 0)
        {
            return 4;
        }
        return 0;
    }

    /// <summary>
    /// Hands the record and its channel data to the third emit pass, with null as the final
    /// argument.
    /// </summary>
    public static int DispatchOperation(WriteContext a, WriteContext b, ObjectRecord c)
    {
        ChannelData d = c.Entries.Channel;
        return InstructionEmitter.EmitThirdPass(a, b, d, c, null);
    }

    /// <summary>
    /// Writes the three coordinates as bit-encoded doubles, then logs them together with c.
    /// </summary>
    public static void DumpRegisterSet(WriteContext a, Vector33 b, int c)
    {
        PrimitiveReader.WriteBitDouble(a, b.X);
        PrimitiveReader.WriteBitDouble(a, b.Y);
        PrimitiveReader.WriteBitDouble(a, b.Z);
        Log2.LogWriter3.WriteLine(StringResources.GetString(922949979),
            new object[] { b.X, b.Y, b.Z, c });
    }

    /// <summary>
    /// The log shows each of the low four bits as its masked value, not as 0 or 1. For example, b
    /// equal to 10 logs "8", "0", "2" and "0".
    /// </summary>
    public static void DumpFlagBits(WriteContext a, char b, int c)
    {
        char d = b;
        PrimitiveReader.WriteFlagBits(a, d);
        Log2.LogWriter3.WriteLine(StringResources.GetString(922949942),
            new object[]
            {
                (d & 8).ToString(),
                (d & 4).ToString(),
                (d & 2).ToString(),
                (d & 1).ToString(), c
            });
    }

    /// <summary>
    /// Writes b under label c with a fixed tag of 0.
    /// </summary>
    public static void LogCharField(WriteContext a, char b, string c, int d)
    {
        WriteTagged(a, b, c, 0);
    }

    /// <summary>
    /// d starts at 0, so the result is exactly InterpretOpcodes' result, using the chunk's own
    /// Capacity as the byte budget.
    /// </summary>
    public static int RunBlock(WriteContext a, ChunkTable b, uint c)
    {
        int d = 0;
        return d | InterpretOpcodes(a, b, b.Capacity);
    }

    /// <summary>
    /// Writes both components as raw doubles, unlike WritePairState, which uses the bit-double
    /// encoding.
    /// </summary>
    public static void DumpPairState(WriteContext a, Vector2d b, int c)
    {
        PrimitiveReader.WriteRawDouble(a, b.X);
        PrimitiveReader.WriteRawDouble(a, b.Y);
        Log2.LogWriter3.WriteLine(StringResources.GetString(922949905), b.X, b.Y, c);
    }

    /// <summary>
    /// Produces the same output as DumpPairState.
    /// </summary>
    public static void ShowPairState(WriteContext a, Vector2d b, int c)
    {
        DumpPairState(a, b, c);
    }

    /// <summary>
    /// Bit-double variant of the pair writer; it logs with Write rather than WriteLine.
    /// </summary>
    public static void WritePairState(WriteContext a, Vector2d b, int c)
    {
        PrimitiveReader.WriteBitDouble(a, b.X);
        PrimitiveReader.WriteBitDouble(a, b.Y);
        Log2.LogWriter3.Write(StringResources.GetString(922968628), b.X, b.Y, c);
    }

    /// <summary>
    /// Forwards the frame, label and both tags to WriteRecord unchanged.
    /// </summary>
    public static void LogFormattedValue(WriteContext a, Frame2 b, string c, int d, int e)
    {
        WriteRecord(a, b, c, d, e);
    }

    /// <summary>
    /// Follows the node chain from b.Stats through Parent, writing each node's Level as a bit short
    /// and then a payload chosen by ClassifyCode. The walk stops after b.Used nodes or once the
    /// byte budget m is reached. It returns 0 when the bytes written equal Capacity; otherwise
    /// Capacity is updated to the actual count and 1 or g is returned.
    /// </summary>
    public static int InterpretOpcodes(WriteContext a, ChunkTable b, uint c)
    {
        int e = 0;
        TreeNode4 f = b.Stats;
        int g = 0;
        uint h = 0;
        long l = a.BytePosition;
        long m = l + c;
        // The record addressed by the chunk's handle provides the Timestamp used as the base for
        // logged offsets.
        ObjectRecord n = b.GetHandle().Header.Records[(int)b.GetHandle().Identifier];
        // The budget is the start position plus c, doubled under either option flag. For example,
        // a start of 100 with c equal to 40 gives 140, or 180 with a flag set.
        if (System.Convert.ToBoolean(a.Options & (ExtendedModeFlag | KindMediumLimit)))
        {
            m += c;
        }

        while (f != null)
        {
            // The type code is written before the payload's own budget check, so a skipped payload
            // still leaves its code in the stream.
            PrimitiveReader.WriteBitShort(a, (ushort)f.Level);
            Log2.LogWriter5.Write(StringResources.GetString(922949871), h, f.Level, a.BytePosition - n.Timestamp, (int)(a.BitPosition));
            switch (CodeTables.ClassifyCode(f.Level))
            {
            case CodeTables.CodeCategory.String:
                // Before Release2007, text is written as a length short, a codepage byte and then
                // the bytes, which needs 2 + 1 + Size bytes of budget.
                if (CodeTables.IsBelowLimit(FormatVersion.Release2007, a))
                {
                    if (a.BytePosition + (long)2 + 1 + f.Details.Text.Size <= m)
                    {
                        // Wide text is converted to a narrow string first, and the converted
                        // length is written in place of Size.
                        if (f.Details.Text.Size != 0 && f.Details.Text.IsWide != 0)
                        {
                            string o = PrimitiveReader.ConvertWide(new string(
                                    f.Details.Text.Value.WideData),
                                f.Details.Text.Size);
                            int p = TextUtilities.GetLength(o);
                            PrimitiveReader.WriteBitShort(a, (ushort)p);
                            PrimitiveReader.WriteRawChar(a,
                                System.Convert.ToChar(f.Details.Text
                                    .Codepage));
                            if (o != null)
                            {
                                PrimitiveReader.WriteRawBytes(a, o.ToCharArray(), (uint)p);
                            }
                            else
                            {
                                PrimitiveReader.WriteRawBytes(a, string.Empty.ToCharArray(), 0u);
                            }

                            Log2.LogWriter3.Write(StringResources.GetString(922949829), h,
                                f.Details.Text.Value.Data?.ToString(),
                                p, f.Level);
                        }
                        else
                        {
                            PrimitiveReader.WriteBitShort(a, (ushort)f.Details.Text.Size);
                            PrimitiveReader.WriteRawChar(a,
                                System.Convert.ToChar(f.Details.Text
                                    .Codepage));
                            if (f.Details.Text.Value.Data != null)
                            {
                                PrimitiveReader.WriteRawBytes(a,
                                    f.Details.Text.Value.Data,
                                    (uint)f.Details.Text.Size);
                            }
                            else
                            {
                                PrimitiveReader.WriteRawBytes(a, string.Empty.ToCharArray(), 0u);
                            }

                            Log2.LogWriter3.Write(StringResources.GetString(922949829), h,
                                f.Details.Text.Value.Data?.ToString(),
                                f.Details.Text.Size, f.Level);
                        }
                    }
                }
                else if (a.BytePosition + (long)2 + 2 * f.Details.Text.Size <= m)
                {
                    // Narrow text is widened with ToWide before its characters are written.
                    if (f.Details.Text.Size != 0 &&
                        f.Details.Text.IsWide == 0)
                    {
                        char[] o2 = PrimitiveReader.ToWide(f.Details.Text.Value.Data);
                        PrimitiveReader.WriteBitShort(a, (ushort)f.Details.Text.Size);
                        e = 0;
                        while (e < f.Details.Text.Size)
                        {
                            PrimitiveReader.WriteBitShort(a, o2[e]);
                            e++;
                        }
                    }
                    else
                    {
                        PrimitiveReader.WriteBitShort(a, (ushort)f.Details.Text.Size);
                        e = 0;
                        while (e < f.Details.Text.Size)
                        {
                            PrimitiveReader.WriteBitShort(a,
                                f.Details.Text.Value.WideData[
                                    e]);
                            e++;
                        }
                    }
                }

                break;
            case CodeTables.CodeCategory.Double:
                // Fixed-size payloads are written only when their full width fits before m;
                // otherwise the node contributes only its type code.
                if (a.BytePosition + 8 <= m)
                {
                    PrimitiveReader.WriteBitDouble(a, f.Details.DoubleValue);
                    Log2.LogWriter3.Write(StringResources.GetString(922949792), h,
                        f.Details.DoubleValue, f.Level);
                }

                break;
            case CodeTables.CodeCategory.Byte:
            // Byte and bool values are written without any budget check.
            case CodeTables.CodeCategory.Bool:
                PrimitiveReader.WriteRawChar(a, f.Details.ByteValue);
                Log2.LogWriter3.Write(StringResources.GetString(922949761), h,
                    (int)f.Details.ByteValue, f.Level);
                break;
            case CodeTables.CodeCategory.Int16:
                if (a.BytePosition + 2 <= m)
                {
                    PrimitiveReader.WriteBitShort(a, (ushort)f.Details.ShortValue);
                    Log2.LogWriter3.Write(StringResources.GetString(922949730), h,
                        (int)f.Details.ShortValue, f.Level);
                }

                break;
            case CodeTables.CodeCategory.Int32:
                if (a.BytePosition + 4 <= m)
                {
                    PrimitiveReader.WriteBitLong(a, System.Convert.ToUInt32(f.Details.IntValue));
                    Log2.LogWriter3.Write(StringResources.GetString(922949699), h,
                        (long)f.Details.IntValue, f.Level);
                }

                break;
            case CodeTables.CodeCategory.Int64:
                if (a.BytePosition + 8 <= m)
                {
                    PrimitiveReader.WriteBitLongLong(a, f.Details.LongValue);
                    Log2.LogWriter3.Write(StringResources.GetString(922949668), h,
                        f.Details.LongValue, f.Level);
                }

                break;
            case CodeTables.CodeCategory.Point3D:
                if (a.BytePosition + 3 * 8 <= m)
                {
                    PrimitiveReader.WriteBitDouble(a, f.Details.Point[0]);
                    PrimitiveReader.WriteBitDouble(a, f.Details.Point[1]);
                    PrimitiveReader.WriteBitDouble(a, f.Details.Point[2]);
                    Log2.LogWriter3.Write(StringResources.GetString(922949636), h,
                        f.Details.Point[0], f.Details.Point[1],
                        f.Details.Point[2], f.Level);
                }

                break;
            case CodeTables.CodeCategory.Chunk:
                // A chunk is written as a length byte followed by Size raw bytes. The length byte
                // is 0 when there is no data and Size exceeds 128.
                if (a.BytePosition + f.Details.Text.Size <= m)
                {
                    if (f.Details.Text.Value.Data == null &&
                        f.Details.Text.Size > 128)
                    {
                        PrimitiveReader.WriteRawChar(a, '\0');
                    }
                    else
                    {
                        PrimitiveReader.WriteRawChar(a, System.Convert.ToChar(f.Details.Text.Size));
                    }

                    if (f.Details.Text.Size != 0)
                    {
                        PrimitiveReader.WriteRawBytes(a, f.Details.Text.Value.Data,
                            (uint)f.Details.Text.Size);
                    }

                    Log2.LogWriter3.Write(StringResources.GetString(922949594), h,
                        f.Details.Text.Size, f.Level);
                }

                break;
            case CodeTables.CodeCategory.Handle:
            case CodeTables.CodeCategory.ObjectId:
                // Handles and object ids reserve 8 bytes and write all eight raw bytes.
                if (a.BytePosition + 2 * 4 <= m)
                {
                    e = 0;
                    while (e < 8)
                    {
                        PrimitiveReader.WriteRawChar(a, f.Details.RawBytes[e]);
                        e++;
                    }

                    Log2.LogWriter3.Write(StringResources.GetString(922949562) + h.ToString() +
                        StringResources.GetString(922968993) + ObjectFactory.GetHandleFormat() +
                        StringResources.GetString(922969049) + f.Level.ToString() +
                        StringResources.GetString(923228430),
                        ObjectFactory.ToFormatArgs(f.Details.HandleValue));
                }

                break;
            default:
                // An unknown category records 32 as the result but does not stop the walk.
                g = 32;
                break;
            }

            // h counts the nodes visited and is compared against b.Used to end the walk.
            f = f.Parent;
            h++;
            if (h >= b.Used || a.BytePosition >= m)
            {
                break;
            }
        }

        // A difference between the recorded Capacity and the bytes actually written causes
        // Capacity to be overwritten.
        if (b.Capacity != (a.BytePosition - l))
        {
            // Under the extended or medium-limit options, the new Capacity is logged and only g is
            // returned, so a size difference alone is not reported.
            if (System.Convert.ToBoolean(a.Options & (ExtendedModeFlag | KindMediumLimit)))
            {
                b.Capacity = System.Convert.ToUInt32(a.BytePosition - l);
                Log2.LogWriter3.Write(StringResources.GetString(922949549), b.Capacity);
                return g;
            }

            b.Capacity = System.Convert.ToUInt32(a.BytePosition - l);
            // Without those options, a size difference with no unknown category yields 1.
            if (g == 0)
            {
                return 1;
            }

            return g;
        }

        return 0;
    }

    /// <summary>
    /// Allocates 128 units into b before preparing it. On failure, b is released unless it is the
    /// same context as a, and the error is returned.
    /// </summary>
    public static int CompileUnit(WriteContext a, WriteContext b, WriteContext c, ObjectRecord d, string e)
    {
        Log2.LogWriter2.Write(StringResources.GetString(922949512) + e + StringResources.GetString(923156690));
        PrimitiveReader.Allocate(b, 128);
        int f = PrepareContext(d, a, b, c);
        if (f != 0)
        {
            if (b != a)
            {
                PrimitiveReader.Release(b);
            }

            return f;
        }

        return ValidateUnit(a, b, c, d, e);
    }

    /// <summary>
    /// Returns 0 for any arguments.
    /// </summary>
    public static int ValidateUnit(WriteContext a, WriteContext b, WriteContext c, ObjectRecord d, string e)
    {
        return 0;
    }

    /// <summary>
    /// Moves a forward to b's byte and bit position only when b has advanced past it, releases b
    /// unless it aliases a, and passes f through.
    /// </summary>
    public static int CommitPosition(WriteContext a, WriteContext b, WriteContext c, ObjectRecord d, FontFile e,
        int f)
    {
        if (b.BytePosition > a.BytePosition)
        {
            a.BytePosition = b.BytePosition;
            a.BitPosition = b.BitPosition;
        }

        if (b != a)
        {
            PrimitiveReader.Release(b);
        }

        return f;
    }

    /// <summary>
    /// Writes version-dependent fields ahead of an entry and returns a flag value. It returns 2048
    /// for missing inputs and 2 on the Release13-limited path.
    /// </summary>
    public static int PrepareContext(ObjectRecord a, WriteContext b, WriteContext c, WriteContext d)
    {
        int e = 0;
        ChannelData f = a.Entries.Channel;
        FontFile g = f.Header;
        if (a == null || b == null || f == null)
        {
            return 2048;
        }

        // The secondary context inherits version and options so that later writes use the same
        // format rules as b.
        c.FromVersion = b.FromVersion;
        c.Version = b.Version;
        c.Options = b.Options;
        // On the Release13-limited path, elevation and thickness are written under codes 30 and 39
        // when their PrimaryFlags bits are set. A handle frame and an extra short are also read
        // when their flags are set.
        if (TextUtilities.CheckLimit(FormatVersion.Release13, b))
        {
            if (System.Convert.ToBoolean(f.PrimaryFlags & 4) && f.TypeCode > 2 &&
                f.TypeCode != 22)
            {
                BlockEncoder.WriteDouble(b, f.Elevation, StringResources.GetString(922927708), 30);
            }

            if (System.Convert.ToBoolean(f.PrimaryFlags & 8))
            {
                BlockEncoder.WriteDouble(b, f.Thickness, StringResources.GetString(922927708), 39);
            }

            if (System.Convert.ToBoolean(f.PrimaryFlags & 32))
            {
                Frame2 handleFrame =
                    DwgReader.ReadHandleFrame(b, a, g, 0);
                if (handleFrame != null)
                {
                    a.Details = handleFrame.Buffer;
                }
            }

            if (System.Convert.ToBoolean(f.ExtraFlags & 4))
            {
                ServiceResolver.ReadShortValue(b, ref f.ExtraValue, 0);
            }
        }

        // From Release2007 on, d is replaced by b, so the string stream and entry printing that
        // follow use the main context.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, b))
        {
            d = b;
        }

        // From Release2000 up to Release2007, the bit position of the Revision field is saved in
        // SizePosition before it is written. The log splits it into byte and bit, so 83 logs as 10
        // and 3.
        if (CodeTables.IsWithinRange(FormatVersion.Release2000, FormatVersion.Release2007, b))
        {
            a.SizePosition = PrimitiveReader.TellBits(b);
            PrimitiveReader.WriteBitLong(b, a.Revision);
            Log2.LogWriter3.Write(StringResources.GetString(922949491),
                a.Revision,
                a.SizePosition / 8,
                a.SizePosition % 8);
        }

        a.Separator = System.Convert.ToChar(0);
        // EndTicks is expressed in bits: a Timestamp of 100 and a Revision of 40 give 840, and the
        // Release2010 branch adds 8 to make 848.
        if (a.Revision != 0)
        {
            a.EndTicks = a.Timestamp * 8 + a.Revision;
        }

        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, b) &&
            CodeTables.IsAtOrAbove(FormatVersion.Release2010, b))
        {
            if (a.Revision != 0)
            {
                a.EndTicks += 8;
                Log2.LogWriter4.Write(StringResources.GetString(922949455), a.Revision);
                Log2.LogWriter4.Write(StringResources.GetString(922949433), a.EndTicks);
            }

            e |= Dispatcher3.WriteStringStream(b, a, d);
        }

        // The record's handle is written on every path, before the Release13 check below.
        PrimitiveReader.WriteHandle(b, a.Details, false);
        Log2.LogWriter3.Write(StringResources.GetString(922951025) + ObjectFactory.GetHandleFormat() + StringResources.GetString(922949414),
            ObjectFactory.ToFormatArgs(a.Details));
        Log2.LogWriter5.Write(StringResources.GetString(922949401), b.BytePosition - a.Timestamp, (int)b.BitPosition);
        Log2.LogWriter3.Write(StringResources.GetString(923156690));
        // The Release13-limited path returns here, skipping the entry tail and entry printing.
        if (TextUtilities.CheckLimit(FormatVersion.Release13, b))
        {
            return 2;
        }

        e |= WriteEntryTail(b, a);
        // The value returned is the one from PrintEntry.
        e = EntryCodec.PrintEntry(b, c, d, f, a, g);
        return e;
    }

    public static void LogObjectField(WriteContext a, object b, string c, int d)
    {
        WriteTagged(a, b, c, d);
    }

    /// <summary>
    /// For a positive count and a non-null array, each of the first d elements is written with tag
    /// e and then logged with its index.
    /// </summary>
    public static void LogDoubleArray(WriteContext a, double[] b, string c, int d, int e)
    {
        if (d > 0 && b != null)
        {
            CheckArrayLength(b, d);
            for (int f = 0; f < d; f++)
            {
                WriteTagged(a, b[f], c, e);
                Log2.LogWriter3.Write(StringResources.GetString(922968937), (long)f, b[f], c, e);
            }
        }
    }

    /// <summary>
    /// Returns 64 when the count exceeds 65280 or the array is null, and 0 otherwise. For example,
    /// 65281 gives 64.
    /// </summary>
    public static int CheckArrayLength(double[] a, int b)
    {
        if (b > 65280 || (a == null && b != 0 || (a == null && b == 0)))
        {
            return 64;
        }

        return 0;
    }

    /// <summary>
    /// Writes each alternate with its index under tag 330 from Release13 on. It returns 64 if the
    /// count exceeds 4096 at Version 21 or above, or if a nonzero count has no array.
    /// </summary>
    public static int EmitArrayEntries(WriteContext a, ChannelData b, int c, WriteContext d,
        ObjectRecord e, FontFile f)
    {
        if ((int)a.Version >= 21 && b.AlternateCount > 4096)
        {
            return 64;
        }

        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, a))
        {
            if (b.AlternateCount != 0 && b.Alternates == null)
            {
                return 64;
            }

            for (int g = 0; g < b.AlternateCount; g++)
            {
                WriteIndexedRecord(d, b.Alternates[g], g, c, 330);
            }
        }

        return 0;
    }

    /// <summary>
    /// From Release2004 on, the key frame is written under tag 360 only when KeyMode is 0. Between
    /// Release13 and Release2004 it is written unconditionally, and StatusCode is captured before
    /// and after.
    /// </summary>
    public static void CheckSwitchTarget(WriteContext a, ChannelData b, int c, WriteContext d,
        ObjectRecord e, FontFile f)
    {
        CaptureStatus(a);
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, a))
        {
            if (e.Entries.Channel.KeyMode == 0)
            {
                WriteRecord(a, e.Entries.Channel.KeyFrame, StringResources.GetString(922972097),
                    c, 360);
            }
        }
        else if (CodeTables.IsAtOrAbove(FormatVersion.Release13, a))
        {
            WriteRecord(a, e.Entries.Channel.KeyFrame, StringResources.GetString(922972097), c, 360);
        }

        CaptureStatus(a);
    }

    /// <summary>
    /// StatusCode receives the context's Version as a number, so it reflects the most recent
    /// context passed in.
    /// </summary>
    public static void CaptureStatus(WriteContext a)
    {
        StatusCode = (uint)(int)a.Version;
    }

    public static void LogCharValue(WriteContext a, char b, string c, int d)
    {
        WriteValueChecked(a, b, c, d);
    }

    /// <summary>
    /// A comparison result of 3 logs only the value; any other result is logged together with its
    /// code.
    /// </summary>
    public static void LogDoubleCompare(WriteContext a, double b, double c, int d)
    {
        char e = CompareDoubles(a, b, c, d);

        if (e == (char)3)
        {
            Log2.LogWriter3.Write(StringResources.GetString(922949385), b, d);
        }
        else
        {
            Log2.LogWriter3.Write(StringResources.GetString(922949361), b, e.ToString(), d);
        }
    }

    /// <summary>
    /// Passes the value and its default to WriteDefaultDouble and returns that call's character
    /// code.
    /// </summary>
    public static char CompareDoubles(WriteContext a, double b, double c, int d)
    {
        return PrimitiveReader.WriteDefaultDouble(a, b, c);
    }

    /// <summary>
    /// Forwards the value, label and tag to WriteTagged unchanged.
    /// </summary>
    public static void LogObjectValue(WriteContext a, object b, string c, int d)
    {
        WriteTagged(a, b, c, d);
    }
}
