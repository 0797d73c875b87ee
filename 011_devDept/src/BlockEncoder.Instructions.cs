/*
 * Writes object records and their data chunks into a WriteContext, mostly through PrimitiveReader
 * calls that advance the context's vwg position, and echoes written values to the Log2 writers.
 * PrepareRecord reconciles an entry's flag against a header from gav and ObjectFactory.nbg, can
 * rewrite a length field at the record's Timestamp, and then hands off to Linker.sdy.
 * DecodeInstructions walks a ChunkTable's node chain and writes each node by its CodeTables
 * category within a byte budget, then corrects table.Capacity to the bytes actually written.
 * ProcessWithPreamble and PrepareContextState copy version settings from source to target and
 * write version-dependent preamble fields before EntryCodec.PrintEntry runs. The other methods are
 * small helpers that pair one write with a log line, and SaveStateSnapshot keeps source.vwl in the
 * shared static ReadCount.
 */
using System;

internal sealed partial class BlockEncoder
{
    /// <summary>
    /// Returns 8 when gav yields no header, or when reconciliation is needed and the title is
    /// neither exempt nor reserved. Returns 4 when Linker.sdy reports a nonzero code, and 0
    /// otherwise.
    /// </summary>
    public static int PrepareRecord(
        FontFile font,
        WriteContext context,
        ObjectRecord entry)
    {
        TableHeader2 header = gav(font, entry);
        if (header == null)
        {
            return 8;
        }
        int result = ObjectFactory.nbg(ref header);
        // Reconciliation runs only when nbg's result is nonzero and the entry flag is 1, or when
        // the result is zero and the flag is 0. Any other pairing skips straight to the optional
        // length rewrite.
        if (result != 0 && entry.dje_zC66NCAB398UJQYUW2DPAD_ejd == (dje_zXTYDKS96ZH4RE9ANY96XQMTLDEAK29R64S6M7F7T_ejd)1 ||
            result == 0 && (int)entry.dje_zC66NCAB398UJQYUW2DPAD_ejd == 0)
        {
            // For an exempt title, a nonzero result is forced to 0 and the header gets Format 498.
            // A zero result instead flips the entry flag to 1.
            if (NativeTypeResolver.IsExemptName(entry.Title))
            {
                if (result != 0)
                {
                    Log2.LogWriter2.Write(StringResources.GetString(922950157), (object)header.Author, (object)StringResources.GetString(922950105), (object)entry.Title);
                    header.Format = 498;
                    // Author is replaced from entry.Description only when it is null or differs
                    // from it, so an equal value is left in place.
                    if (header.Author == null || TextUtilities.IsNotEqual(header.Author, entry.Description))
                    {
                        header.Author = TextUtilities.CloneString(entry.Description);
                    }
                    result = 0;
                }
                else
                {
                    Log2.LogWriter2.Write(StringResources.GetString(922950092), (object)entry.Title, (object)StringResources.GetString(922950105));
                    entry.dje_zC66NCAB398UJQYUW2DPAD_ejd = (dje_zXTYDKS96ZH4RE9ANY96XQMTLDEAK29R64S6M7F7T_ejd)1;
                }
            }
            else if (NativeTypeResolver.IsReservedName(entry.Title))
            {
                // Mirror of the exempt branch. For a reserved title, a zero result becomes 1 and
                // the header gets Format 499, while a nonzero result flips the entry flag to 0.
                if (result == 0)
                {
                    Log2.LogWriter2.Write(StringResources.GetString(922950157), (object)header.Author, (object)StringResources.GetString(922950058), (object)entry.Title);
                    header.Format = 499;
                    if (header.Author == null || TextUtilities.IsNotEqual(header.Author, entry.Description))
                    {
                        header.Author = TextUtilities.CloneString(entry.Description);
                    }
                    result = 1;
                }
                else
                {
                    Log2.LogWriter2.Write(StringResources.GetString(922950045), (object)entry.Title, (object)StringResources.GetString(922950058));
                    entry.dje_zC66NCAB398UJQYUW2DPAD_ejd = (dje_zXTYDKS96ZH4RE9ANY96XQMTLDEAK29R64S6M7F7T_ejd)0;
                }
            }
            else
            {
                return 8;
            }
        }
        // Runs only when the font's Height has the OptionFlags.irz bit. The position from rlj is
        // kept and the cursor moves to entry.Timestamp with vwi cleared. entry.Length is then
        // written as 16 bits and the kept position goes back through rmi.
        if ((font.Height & OptionFlags.irz) != 0)
        {
            long position = PrimitiveReader.rlj(context);
            context.vwg = entry.Timestamp;
            context.vwi = '\0';
            Log2.LogWriter3.WriteLine(StringResources.GetString(922950012), (object)entry.Length, (object)entry.Timestamp);
            PrimitiveReader.rnp(context, (ushort)entry.Length);
            PrimitiveReader.rmi(context, position);
        }
        // Linker.sdy receives the header, the class's Label, the entry, the name DwgReader
        // resolves from Description, and Description itself. Any nonzero code collapses to 4.
        if (Linker.sdy(header, Label, entry, DwgReader.ResolveName(entry.Description), context, font, entry.Description) != 0)
        {
            return 4;
        }
        return 0;
    }

    /// <summary>
    /// Takes the channel from entry.Entries.Key and passes null as the last argument, returning
    /// EmitThirdPass's code unchanged.
    /// </summary>
    public static int ExecuteEntry(WriteContext source, WriteContext target, ObjectRecord entry)
    {
        ChannelData channel = entry.Entries.Key;
        return InstructionEmitter.EmitThirdPass(source, target, channel, entry, null);
    }

    /// <summary>
    /// Writes X, Y and Z through rog in that order. count appears only in the log line.
    /// </summary>
    public static void DumpTripleWithCount(
        WriteContext context,
        Vector33 vector,
        int count)
    {
        PrimitiveReader.rog(context, vector.X);
        PrimitiveReader.rog(context, vector.Y);
        PrimitiveReader.rog(context, vector.Z);
        Log2.LogWriter3.WriteLine(StringResources.GetString(922949979), new object[] { vector.X, vector.Y, vector.Z, count });
    }

    /// <summary>
    /// Writes the flags char through roq, then logs its low four bits. Each bit logs as its masked
    /// value, not as 1 or 0: flags 0x0A logs "8", "0", "2", "0".
    /// </summary>
    public static void DumpFlagBits(WriteContext context, char flags, int count)
    {
        char value = flags;
        PrimitiveReader.roq(context, value);
        Log2.LogWriter3.WriteLine(StringResources.GetString(922949942), new object[] { (value & 8).ToString(), (value & 4).ToString(), (value & 2).ToString(), (value & 1).ToString(), count });
    }

    /// <summary>
    /// Forwards fileName with 0 as the final argument, so the caller's line value does not reach
    /// WriteByFormat.
    /// </summary>
    public static void LogCharacter(WriteContext context, char value, string fileName, int line)
    {
        WriteByFormat(context, value, fileName, 0);
    }

    /// <summary>
    /// Uses table.Capacity as the byte budget for DecodeInstructions. ORing with 0 returns its code
    /// as is.
    /// </summary>
    public static int DecodeBody(WriteContext context, ChunkTable table, uint count)
    {
        return 0 | DecodeInstructions(context, table, table.Capacity);
    }

    /// <summary>
    /// Writes both coordinates through rok, then logs them with count.
    /// </summary>
    public static void DumpPairWithCount(WriteContext context, Vector2d vector, int count)
    {
        PrimitiveReader.rok(context, vector.X);
        PrimitiveReader.rok(context, vector.Y);
        Log2.LogWriter3.WriteLine(StringResources.GetString(922949905), (object)vector.X, (object)vector.Y, (object)count);
    }

    /// <summary>
    /// Pure pass-through to DumpPairWithCount.
    /// </summary>
    public static void ForwardDumpPair(WriteContext context, Vector2d vector, int count)
    {
        DumpPairWithCount(context, vector, count);
    }

    /// <summary>
    /// Same shape as DumpPairWithCount but writes through rog and logs with Write rather than
    /// WriteLine.
    /// </summary>
    public static void PrintPairWithCount(WriteContext context, Vector2d vector, int count)
    {
        PrimitiveReader.rog(context, vector.X);
        PrimitiveReader.rog(context, vector.Y);
        Log2.LogWriter3.Write(StringResources.GetString(922968628), (object)vector.X, (object)vector.Y, (object)count);
    }

    /// <summary>
    /// Pure pass-through to WriteRecord with the same arguments.
    /// </summary>
    public static void ForwardStringDump(WriteContext context, Frame2 frame, string text, int index, int line)
    {
        WriteRecord(context, frame, text, index, line);
    }

    /// <summary>
    /// Writes the nodes of table.Stats, following Parent links, until table.Used nodes are done or
    /// the cursor reaches the budget end. Returns 0 when the bytes written equal table.Capacity.
    /// Otherwise Capacity is updated and 1, 32 or the loop's code is returned.
    /// </summary>
    public static int DecodeInstructions(WriteContext context, ChunkTable table, uint count)
    {
        TreeNode4 node = table.Stats;
        int result = 0;
        uint index = 0u;
        long start = context.vwg;
        // The budget is count bytes from the current cursor. With vwj holding ErrorCode or
        // MaxSmallSize it doubles: start 100 and count 40 give end 140, or 180 with either bit.
        long end = start + count;
        // This record is found through the table handle's Identifier. Its Timestamp is used only
        // to log offsets relative to the record's start.
        ObjectRecord record = table.GetHandle().Header.Records[(int)table.GetHandle().Identifier];
        if (Convert.ToBoolean(context.vwj & (ErrorCode | MaxSmallSize)))
        {
            end += count;
        }
        while (node != null)
        {
            // Each node's Level is written as 16 bits before its value, even when its category
            // later skips the value for lack of room.
            PrimitiveReader.rlt(context, (ushort)node.Level);
            Log2.LogWriter5.Write(StringResources.GetString(922949871), new object[] { index, node.Level, context.vwg - record.Timestamp, (int)context.vwi });
            switch (CodeTables.ClassifyCode(node.Level))
            {
                case (CodeTables.CodeCategory)1:
                    // Before Release2007 the text needs 3 bytes plus one byte per char. Length 5
                    // at vwg 130 needs up to 138, which fits an end of 140.
                    if (CodeTables.IsBelowLimit(FormatVersion.Release2007, context))
                    {
                        if (context.vwg + 3L + node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd <= end)
                        {
                            // With a nonzero length and a nonzero dje_zYLX5XQB7B844ST2_ejd, the
                            // text is rebuilt through rnr and its measured length is written.
                            // Otherwise the stored length and buffer are written.
                            if (node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd != 0 && node.Details.dje_z3ATBC6UD_ejd.dje_zYLX5XQB7B844ST2_ejd != 0u)
                            {
                                string text = PrimitiveReader.rnr(new string(node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_z8HGMNNZC5KM92V2_ejd), node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd);
                                int textLength = TextUtilities.GetLength(text);
                                PrimitiveReader.rlt(context, (ushort)textLength);
                                // A single byte from dje_z9TNPURPVUR7EZT8JDZFWZ_ejd sits between
                                // the length and the chars.
                                PrimitiveReader.rmv(context, Convert.ToChar(node.Details.dje_z3ATBC6UD_ejd.dje_z9TNPURPVUR7EZT8JDZFWZ_ejd));
                                if (node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd != null)
                                {
                                    // The chars come from text only when dje_zXJ9ANHQK_ejd is
                                    // non-null. A null buffer writes zero chars after the length
                                    // already written.
                                    PrimitiveReader.rno(context, text.ToCharArray(), (uint)textLength);
                                }
                                else
                                {
                                    PrimitiveReader.rno(context, string.Empty.ToCharArray(), 0u);
                                }
                                Log2.LogWriter3.Write(StringResources.GetString(922949829), new object[] { index, node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd?.ToString(), textLength, node.Level });
                            }
                            else
                            {
                                // Stored-length path. The length, the code byte and then the raw
                                // dje_zXJ9ANHQK_ejd buffer are written, or nothing when the buffer
                                // is null.
                                PrimitiveReader.rlt(context, (ushort)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd);
                                PrimitiveReader.rmv(context, Convert.ToChar(node.Details.dje_z3ATBC6UD_ejd.dje_z9TNPURPVUR7EZT8JDZFWZ_ejd));
                                if (node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd != null)
                                {
                                    PrimitiveReader.rno(context, node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd, (uint)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd);
                                }
                                else
                                {
                                    PrimitiveReader.rno(context, string.Empty.ToCharArray(), 0u);
                                }
                                Log2.LogWriter3.Write(StringResources.GetString(922949829), new object[] { index, node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd?.ToString(), node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd, node.Level });
                            }
                        }
                    }
                    else if (context.vwg + 2L + 2 * node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd <= end)
                    {
                        // When the length is nonzero and the flag is zero, the chars come from rne
                        // over dje_zXJ9ANHQK_ejd. Otherwise dje_z8HGMNNZC5KM92V2_ejd is indexed
                        // directly. Either way each char is written as a 16-bit value.
                        if (node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd != 0 && node.Details.dje_z3ATBC6UD_ejd.dje_zYLX5XQB7B844ST2_ejd == 0u)
                        {
                            char[] chars = PrimitiveReader.rne(node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd);
                            PrimitiveReader.rlt(context, (ushort)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd);
                            for (int i = 0; i < node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd; i++)
                            {
                                PrimitiveReader.rlt(context, chars[i]);
                            }
                        }
                        else
                        {
                            PrimitiveReader.rlt(context, (ushort)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd);
                            for (int i = 0; i < node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd; i++)
                            {
                                PrimitiveReader.rlt(context, node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_z8HGMNNZC5KM92V2_ejd[i]);
                            }
                        }
                    }
                    break;
                case (CodeTables.CodeCategory)3:
                    // Category 3 writes one double through rog and needs 8 bytes.
                    if (context.vwg + 8L <= end)
                    {
                        PrimitiveReader.rog(context, node.Details.dje_zNQMGLY3J_ejd);
                        Log2.LogWriter3.Write(StringResources.GetString(922949792), (object)index, (object)node.Details.dje_zNQMGLY3J_ejd, (object)node.Level);
                    }
                    break;
                case (CodeTables.CodeCategory)6:
                case (CodeTables.CodeCategory)10:
                    // Categories 6 and 10 write one char through rmv without any room check.
                    PrimitiveReader.rmv(context, node.Details.dje_z5XGDPGG8_ejd);
                    Log2.LogWriter3.Write(StringResources.GetString(922949761), (object)index, (object)(int)node.Details.dje_z5XGDPGG8_ejd, (object)node.Level);
                    break;
                case (CodeTables.CodeCategory)4:
                    // Category 4 writes a 16-bit value and needs 2 bytes.
                    if (context.vwg + 2L <= end)
                    {
                        PrimitiveReader.rlt(context, (ushort)node.Details.dje_zP2MEXMEG_ejd);
                        Log2.LogWriter3.Write(StringResources.GetString(922949730), (object)index, (object)(int)node.Details.dje_zP2MEXMEG_ejd, (object)node.Level);
                    }
                    break;
                case (CodeTables.CodeCategory)5:
                    // Category 5 writes a 32-bit value through rlq and needs 4 bytes.
                    if (context.vwg + 4L <= end)
                    {
                        PrimitiveReader.rlq(context, (uint)node.Details.dje_zCBM6CR79_ejd);
                        Log2.LogWriter3.Write(StringResources.GetString(922949699), (object)index, (object)(long)node.Details.dje_zCBM6CR79_ejd, (object)node.Level);
                    }
                    break;
                case (CodeTables.CodeCategory)11:
                    // Category 11 writes an 8-byte value through roj.
                    if (context.vwg + 8L <= end)
                    {
                        PrimitiveReader.roj(context, node.Details.dje_zQ5596HPY_ejd);
                        Log2.LogWriter3.Write(StringResources.GetString(922949668), (object)index, (object)node.Details.dje_zQ5596HPY_ejd, (object)node.Level);
                    }
                    break;
                case (CodeTables.CodeCategory)2:
                    // Category 2 writes three doubles and needs 24 bytes.
                    if (context.vwg + 24L <= end)
                    {
                        PrimitiveReader.rog(context, node.Details.dje_zFZ4J2CSJ_ejd[0]);
                        PrimitiveReader.rog(context, node.Details.dje_zFZ4J2CSJ_ejd[1]);
                        PrimitiveReader.rog(context, node.Details.dje_zFZ4J2CSJ_ejd[2]);
                        Log2.LogWriter3.Write(StringResources.GetString(922949636), new object[] { index, node.Details.dje_zFZ4J2CSJ_ejd[0], node.Details.dje_zFZ4J2CSJ_ejd[1], node.Details.dje_zFZ4J2CSJ_ejd[2], node.Level });
                    }
                    break;
                case (CodeTables.CodeCategory)7:
                    // Binary chunks use a 1-byte length. With no data, a zero length byte is
                    // written and the data write is skipped.
                    if (context.vwg + node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd <= end)
                    {
                        if (node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd == null)
                        {
                            PrimitiveReader.rmv(context, '\0');
                        }
                        else
                        {
                            PrimitiveReader.rmv(context, Convert.ToChar(node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd));
                        }
                        if (node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd != 0 && node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd != null)
                        {
                            PrimitiveReader.rno(context, node.Details.dje_z3ATBC6UD_ejd.dje_zXMCUPPUX_ejd.dje_zXJ9ANHQK_ejd, (uint)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd);
                        }
                        Log2.LogWriter3.Write(StringResources.GetString(922949594), (object)index, (object)node.Details.dje_z3ATBC6UD_ejd.dje_zSCLB59M9_ejd, (object)node.Level);
                    }
                    break;
                case (CodeTables.CodeCategory)8:
                case (CodeTables.CodeCategory)9:
                    // Categories 8 and 9 write an 8-byte value through rof. The log format is
                    // built by concatenation around nbk, and its arguments come from nbl.
                    if (context.vwg + 8L <= end)
                    {
                        PrimitiveReader.rof(context, node.Details.dje_z7SFLFQSBBKC379Z_ejd);
                        string format = StringResources.GetString(922949562) + index.ToString() + StringResources.GetString(922968993) + ObjectFactory.nbk() + StringResources.GetString(922969049) + node.Level.ToString() + StringResources.GetString(923228430);
                        object[] arguments = ObjectFactory.nbl(node.Details.dje_zTFJLEW3M_ejd);
                        Log2.LogWriter3.Write(format, arguments);
                    }
                    break;
                default:
                    // An unknown category records 32 but does not stop the walk, so later nodes
                    // are still written.
                    result = 32;
                    break;
            }
            node = node.Parent;
            index++;
            // The walk also ends once the cursor reaches end, so a node that would only partly fit
            // is never started.
            if (index >= table.Used || context.vwg >= end)
            {
                break;
            }
        }
        // When the bytes written match Capacity, 0 is returned even if an unknown category set 32.
        if ((long)(ulong)table.Capacity != context.vwg - start)
        {
            // Under ErrorCode or MaxSmallSize, a size mismatch is accepted: Capacity takes the
            // written size and the loop's code is returned. Capacity 40 with 36 written becomes
            // 36.
            if (Convert.ToBoolean(context.vwj & (ErrorCode | MaxSmallSize)))
            {
                table.Capacity = Convert.ToUInt32(context.vwg - start);
                Log2.LogWriter3.Write(StringResources.GetString(922949549), (object)table.Capacity);
                return result;
            }
            table.Capacity = Convert.ToUInt32(context.vwg - start);
            // Without those bits a mismatch still updates Capacity but never returns 0. A clean
            // loop reports 1.
            if (result == 0)
            {
                return 1;
            }
            return result;
        }
        return 0;
    }

    /// <summary>
    /// Logs name, calls rnm on target with 128, then prepares state. On failure, rod is applied to
    /// target only when it is a different object from source, before the code is returned.
    /// </summary>
    public static int ProcessWithPreamble(
        WriteContext source,
        WriteContext target,
        WriteContext stream,
        ObjectRecord entry,
        string name)
    {
        Log2.LogWriter2.Write(StringResources.GetString(922949512) + name + StringResources.GetString(923156690));
        PrimitiveReader.rnm(target, 128);
        int result = PrepareContextState(entry, source, target, stream);
        if (result != 0)
        {
            // The object casts force a reference comparison, so an overloaded == on WriteContext
            // cannot change the outcome.
            if ((object)target != (object)source)
            {
                PrimitiveReader.rod(target);
            }
            return result;
        }
        return ReturnSuccess(source, target, stream, entry, name);
    }

    /// <summary>
    /// Always returns 0. Its arguments are not read.
    /// </summary>
    public static int ReturnSuccess(WriteContext source, WriteContext target, WriteContext stream, ObjectRecord entry, string name)
    {
        return 0;
    }

    /// <summary>
    /// Moves primary's cursor and vwi forward to secondary's when secondary is further along, and
    /// never moves them back. Primary at 200 and secondary at 250 leaves both at 250. Then rod is
    /// applied to secondary if it is a distinct object.
    /// </summary>
    public static int MergeCursorAndReturn(WriteContext primary, WriteContext secondary, WriteContext stream, ObjectRecord entry, FontFile font, int result)
    {
        if (secondary.vwg > primary.vwg)
        {
            primary.vwg = secondary.vwg;
            primary.vwi = secondary.vwi;
        }
        if ((object)secondary != (object)primary)
        {
            PrimitiveReader.rod(secondary);
        }
        return result;
    }

    /// <summary>
    /// Returns 2048 when entry, source or the channel from entry.Entries is null. Otherwise vwm,
    /// vwl and vwj are copied to target before any writes.
    /// </summary>
    public static int PrepareContextState(ObjectRecord entry, WriteContext source, WriteContext target, WriteContext stream)
    {
        int result = 0;
        ChannelData channel = entry?.Entries.dje_z9253YRCD_ejd;
        FontFile font = channel?.Header;
        if (entry == null || source == null || channel == null)
        {
            return 2048;
        }
        target.vwm = source.vwm;
        target.vwl = source.vwl;
        target.vwj = source.vwj;
        // Under the Release13 limit, bits of dje_zX2BEUYHU986DG6Z_ejd choose optional writes. Bit
        // 4 writes a double with code 30, but only when dje_zZP3FLCJML324JSA_ejd is above 2 and
        // not 22. Bit 8 writes a double with code 39.
        if (TextUtilities.CheckLimit(FormatVersion.Release13, source))
        {
            if (Convert.ToBoolean(channel.dje_zX2BEUYHU986DG6Z_ejd & 4) && channel.dje_zZP3FLCJML324JSA_ejd > 2 && channel.dje_zZP3FLCJML324JSA_ejd != 22)
            {
                WriteDouble(source, channel.dje_zUHGR6TGRH3DPHBETB47PT4BSYYLA_ejd, StringResources.GetString(922927708), 30);
            }
            if (Convert.ToBoolean(channel.dje_zX2BEUYHU986DG6Z_ejd & 8))
            {
                WriteDouble(source, channel.dje_zW9MDLWRALMC7WRVSJ8U6R8TBCSAQ_ejd, StringResources.GetString(922927708), 39);
            }
            // Bit 0x20 reads a frame through omc and, if one comes back, replaces entry.Details
            // with its Buffer. That happens before Details is written below.
            if (Convert.ToBoolean(channel.dje_zX2BEUYHU986DG6Z_ejd & 0x20))
            {
                Frame2 frame = DwgReader.omc(source, entry, font, 0);
                if (frame != null)
                {
                    entry.Details = frame.Buffer;
                }
            }
            if (Convert.ToBoolean(channel.dje_zXQM6QUSVLPQAYFZ_ejd & 4))
            {
                ServiceResolver.ReadShortValue(source, ref channel.dje_zXY7ZXT5977GWJGFBJ5WDD_ejd, 0);
            }
        }
        // From Release2007 on, stream refers to source for the rest of this method. The caller's
        // variable is unaffected because the parameter is passed by value.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, source))
        {
            stream = source;
        }
        // Between Release2000 and Release2007, StartTicks takes rlj's value and Revision is
        // written. The log splits StartTicks by 8: 1234 logs as 154 and 2.
        if (CodeTables.IsWithinRange(FormatVersion.Release2000, FormatVersion.Release2007, source))
        {
            entry.StartTicks = PrimitiveReader.rlj(source);
            PrimitiveReader.rlq(source, entry.Revision);
            Log2.LogWriter3.Write(StringResources.GetString(922949491), (object)entry.Revision, (object)(entry.StartTicks / 8L), (object)(entry.StartTicks % 8L));
        }
        entry.Separator = Convert.ToChar(0);
        if (entry.Revision != 0u)
        {
            // A zero Revision leaves EndTicks untouched. Otherwise Timestamp 100 with Revision 37
            // gives 837.
            entry.EndTicks = entry.Timestamp * 8L + entry.Revision;
        }
        // Both version checks must pass. There a nonzero Revision adds 8 more, so 837 becomes 845,
        // and Dispatcher3.yes's code is ORed in.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, source) && CodeTables.IsAtOrAbove(FormatVersion.Release2010, source))
        {
            if (entry.Revision != 0u)
            {
                entry.EndTicks += 8L;
                Log2.LogWriter4.Write(StringResources.GetString(922949455), (object)entry.Revision);
                Log2.LogWriter4.Write(StringResources.GetString(922949433), (object)entry.EndTicks);
            }
            result |= Dispatcher3.yes(source, entry, stream);
        }
        // entry.Details is written here, after any replacement from the frame above.
        PrimitiveReader.roh(source, entry.Details, false);
        string format = StringResources.GetString(922951025) + ObjectFactory.nbk() + StringResources.GetString(922949414);
        object[] arguments = ObjectFactory.nbl(entry.Details);
        Log2.LogWriter3.Write(format, arguments);
        Log2.LogWriter5.Write(StringResources.GetString(922949401), (object)(source.vwg - entry.Timestamp), (object)(int)source.vwi);
        Log2.LogWriter3.Write(StringResources.GetString(923156690));
        // Same test as the optional writes above. When it holds, 2 is returned here, skipping gaq
        // and PrintEntry and dropping the code gathered so far.
        if (TextUtilities.CheckLimit(FormatVersion.Release13, source))
        {
            return 2;
        }
        // ORing keeps every bit set by yes, gaq and PrintEntry in the final code.
        result |= gaq(source, entry);
        result |= EntryCodec.PrintEntry(source, target, stream, channel, entry, font);
        return result;
    }

    /// <summary>
    /// Pure pass-through to WriteByFormat with the caller's line.
    /// </summary>
    public static void LogObject(WriteContext context, object value, string fileName, int line)
    {
        WriteByFormat(context, value, fileName, line);
    }

    /// <summary>
    /// Does nothing when count is zero or negative or values is null. Otherwise count must not
    /// exceed values.Length, since the loop indexes values up to count - 1.
    /// </summary>
    public static void DumpDoubleArray(WriteContext context, double[] values, string fileName, int count, int line)
    {
        if (count > 0 && values != null)
        {
            ValidateDoubleArray(values, count);

            // Each element is written and then logged with its index, fileName and line.
            for (int i = 0; i < count; i++)
            {
                WriteByFormat(context, values[i], fileName, line);
                Log2.LogWriter3.Write(StringResources.GetString(922968937), new object[] { (long)i, values[i], fileName, line });
            }
        }
    }

    /// <summary>
    /// Returns 64 for a count above 65280 or for a null array whatever its count. Count 65281 gives
    /// 64, and so do values null with count 0. Anything else gives 0.
    /// </summary>
    public static int ValidateDoubleArray(double[] values, int count)
    {
        if (count > 65280L || (values == null && count != 0) || (values == null && count == 0))
        {
            return 64;
        }
        return 0;
    }

    public static int ProcessTableEntries(WriteContext source, ChannelData channel, int index, WriteContext target, ObjectRecord entry, FontFile font)
    {
        // With vwl at 21 or more, more than 4096 alternates is rejected with 64 before anything is
        // written.
        if ((int)source.vwl >= 21 && channel.dje_z9VHXJLSPF4HL47B329VRZ_ejd > 4096u)
        {
            return 64;
        }
        if (CodeTables.IsAtOrAbove(FormatVersion.Release13, source))
        {
            // From Release13, a nonzero count with no Alternates array gives 64. Otherwise each
            // alternate is written with its position, the caller's index and code 330. Before
            // Release13 nothing is written and 0 is returned.
            if (channel.dje_z9VHXJLSPF4HL47B329VRZ_ejd != 0u && channel.Alternates == null)
            {
                return 64;
            }
            for (int i = 0; i < (long)(ulong)channel.dje_z9VHXJLSPF4HL47B329VRZ_ejd; i++)
            {
                WriteIndexedRecord(target, channel.Alternates[i], i, index, 330);
            }
        }
        return 0;
    }

    public static void EmitPointRange(WriteContext source, ChannelData channel, int index, WriteContext target, ObjectRecord entry, FontFile font)
    {
        // The snapshot is taken both before and after the write, so ReadCount reflects source.vwl
        // at exit.
        SaveStateSnapshot(source);
        // From Release2004 the record is written to source only when
        // dje_zEHTWN5D7KVBHJYBCL5C5S_ejd is 0. From Release13 up to that point it is always
        // written, with code 360.
        if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, source))
        {
            if (entry.Entries.Key.dje_zEHTWN5D7KVBHJYBCL5C5S_ejd == 0)
            {
                WriteRecord(source, entry.Entries.Key.dje_z77PYGLV9FHR3HH6VKJWN6CUPRR4Q_ejd, StringResources.GetString(922972097), index, 360);
            }
        }
        else if (CodeTables.IsAtOrAbove(FormatVersion.Release13, source))
        {
            WriteRecord(source, entry.Entries.Key.dje_z77PYGLV9FHR3HH6VKJWN6CUPRR4Q_ejd, StringResources.GetString(922972097), index, 360);
        }
        SaveStateSnapshot(source);
    }

    /// <summary>
    /// ReadCount is a static field shared by all callers. Each call overwrites it with source.vwl,
    /// cast through int to uint.
    /// </summary>
    public static void SaveStateSnapshot(WriteContext context)
    {
        ReadCount = (uint)(int)context.vwl;
    }

    /// <summary>
    /// Pure pass-through to WriteTypedValue.
    /// </summary>
    public static void LogCharWithLevel(WriteContext context, char value, string fileName, int line)
    {
        WriteTypedValue(context, value, fileName, line);
    }

    public static void DumpDoubleResult(WriteContext context, double value, double reference, int line)
    {
        char code = ComputeCharResult(context, value, reference, line);
        if (code == '\u0003')
        {
            Log2.LogWriter3.Write(StringResources.GetString(922949385), (object)value, (object)line);
            return;
        }
        Log2.LogWriter3.Write(StringResources.GetString(922949361), (object)value, (object)code.ToString(), (object)line);
    }

    /// <summary>
    /// Returns ror's char unchanged. line is not passed on.
    /// </summary>
    public static char ComputeCharResult(WriteContext context, double value, double reference, int line)
    {
        return PrimitiveReader.ror(context, value, reference);
    }

    public static void LogObjectWithLevel(WriteContext context, object value, string fileName, int line)
    {
        WriteByFormat(context, value, fileName, line);
    }

    /// <summary>
    /// Passes all three coordinates to rou in a single call.
    /// </summary>
    public static void WriteTripleRecord(WriteContext context, Vector33 vector, int line)
    {
        PrimitiveReader.rou(context, vector.X, vector.Y, vector.Z);
    }

    public static void ComparePairs(WriteContext context, Vector2d point, double referenceX, double referenceY, int line)
    {
        char codeX = ComputeCharResult(context, point.X, referenceX, line);
        char codeY = ComputeCharResult(context, point.Y, referenceY, line + 10);
        if (codeX == '\u0003' && codeY == '\u0003')
        {
            Log2.LogWriter3.Write(StringResources.GetString(922949333), (object)point.X, (object)point.Y, (object)line);
            return;
        }
        Log2.LogWriter3.Write(StringResources.GetString(922949301), new object[] { point.X, point.Y, codeX.ToString(), codeY.ToString(), line });
    }

    /// <summary>
    /// Overload for Point2D3 with the same comparison and logging as the Vector2d version.
    /// </summary>
    public static void ComparePairs(WriteContext context, Point2D3 point, double referenceX, double referenceY, int line)
    {
        char codeX = ComputeCharResult(context, point.X, referenceX, line);
        char codeY = ComputeCharResult(context, point.Y, referenceY, line + 10);
        if (codeX == '\u0003' && codeY == '\u0003')
        {
            Log2.LogWriter3.Write(StringResources.GetString(922949333), (object)point.X, (object)point.Y, (object)line);
            return;
        }
        Log2.LogWriter3.Write(StringResources.GetString(922949301), new object[] { point.X, point.Y, codeX.ToString(), codeY.ToString(), line });
    }
}
