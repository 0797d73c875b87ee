using System;

internal sealed partial class ChannelTableBuilder
{
    public static UInt32 Marker;

    public ChannelTableBuilder()
    {
    }
    public static string CurrentName = StringResources.GetString(922930516);
    public static int UnsetKind = -1;
    private static CacheSlot[] Slots = new CacheSlot[7];
    public static UInt32 StatusCode = 0;
    public static UInt32 ErrorCount = 0;
    public static UInt32 SkipCount = 0;
    public static int KindSingle = 1;
    public static int ExtendedModeFlag = 64;
    public static int KindMediumLimit = 128;
    public static int KindLargeLimit = 1048576;
    /// <summary>
    /// Puts a floating point number in the output file
    /// </summary>
    public static void WriteDouble(WriteContext context, double value, string kind, int offset)
    {
        WriteTagged(context, value, StringResources.GetString(922927708), 0);
    }

    /// <summary>
    /// Puts a character in the output file
    /// </summary>
    public static void WriteChar(WriteContext context, char value, string kind, int offset)
    {
        WriteTagged(context, value, StringResources.GetString(922894083), 0);
    }

    /// <summary>
    /// Puts 16-bit unsigned integer in the output file
    /// </summary>
    public static void WriteUInt16(WriteContext context, ushort value, string kind, int offset)
    {
        WriteTagged(context, value, StringResources.GetString(922893993), 0);
    }

    /// <summary>
    /// Puts 32-bit unsigned integer in the output file
    /// </summary>
    public static void WriteUInt32(WriteContext context, uint value, string kind, int offset)
    {
        WriteTagged(context, value, StringResources.GetString(922893828), 0);
    }

    /// <summary>
    /// Puts 64-bit unsigned integer in the output file
    /// </summary>
    public static void WriteUInt64(WriteContext context, ulong value, string kind, int offset)
    {
        WriteTagged(context, value, StringResources.GetString(922928138), 0);
    }

    /// <summary>
    /// Puts a 32-bit unsigned integer in the output file
    /// </summary>
    public static void WriteUnsigned(WriteContext context, uint value, string kind, int offset)
    {
        WriteTagged(context, value, StringResources.GetString(922893643), 0);
    }

    /// <summary>
    /// Puts 64-bit signed integer in the output file
    /// </summary>
    public static void WriteUnsigned(WriteContext context, ulong value, string kind, int offset)
    {
        PrimitiveReader.rof(context, (long)value);
    }

    /// <summary>
    /// Puts a double in the output file
    /// </summary>
    public static void WriteDoubleAlt(WriteContext context, double value, string kind, int offset)
    {
        WriteTagged(context, value, StringResources.GetString(922894092), 0);
    }

    /// <summary>
    /// Puts a 32-bit unsigned integer in the output file
    /// </summary>
    public static void WriteUInt32Alt(WriteContext context, UInt32 value, string kind, int offset)
    {
        WriteTagged(context, value, StringResources.GetString(922894101), 0);
    }

    /// <summary>
    /// Puts a 16-bit unsigned integer in the output file
    /// </summary>
    public static void WriteUInt16Alt(WriteContext context, ushort value, string kind, int offset)
    {
        WriteTagged(context, value, StringResources.GetString(922894110), 0);
    }

    /// <summary>
    /// Puts a character in the output file
    /// </summary>
    public static void WriteCharAlt(WriteContext context, char value, string kind, int offset)
    {
        WriteTagged(context, value, StringResources.GetString(923160805), 0);
    }

    /// <summary>
    /// Puts the given data into the output file depending on kind
    /// </summary>
    public static void WriteTagged(WriteContext context, object value, string kind, int offset)
    {
        // A null kind writes nothing and does not throw; a kind whose length or characters match
        // no case below is also dropped silently, so a new tag needs a case here as well as its
        // resource string.
        if (kind != null)
        {
            // Tags are routed first by length and then by one character, and only then compared in
            // full, so two tags sharing length and that character still reach the right writer
            // through the inner string comparison.
            switch (kind.Length)
            {
                case 2:
                    switch (kind[1])
                    {
                        case 'B':
                            {
                                if (kind == StringResources.GetString(922928128))
                                {
                                    PrimitiveReader.rnq(context, Convert.ToChar(value));
                                }
                                break;
                            }
                        case 'C':
                            {
                                if (kind == StringResources.GetString(922894083))
                                {
                                    PrimitiveReader.rmv(context, Convert.ToChar(value));
                                }
                                break;
                            }
                        case 'D':
                            {
                                if (kind == StringResources.GetString(922894092))
                                {
                                    PrimitiveReader.rok(context, Convert.ToDouble(value));
                                }
                                else if (kind == StringResources.GetString(922927708))
                                {
                                    PrimitiveReader.rog(context, Convert.ToDouble(value));
                                }
                                break;
                            }
                        case 'L':
                            {
                                if (kind == StringResources.GetString(922893828))
                                {
                                    PrimitiveReader.rlq(context, Convert.ToUInt32(value));
                                }
                                else if (kind == StringResources.GetString(922894101))
                                {
                                    PrimitiveReader.rnx(context, Convert.ToUInt32(value));
                                }
                                break;
                            }
                        case 'S':
                            {
                                if (kind == StringResources.GetString(922894110))
                                {
                                    // A negative Int16 boxed as object would make Convert.ToUInt16
                                    // throw, so a value whose text holds a minus sign is unboxed
                                    // as Int16 and reinterpreted; for example -1 goes out as
                                    // 65535. The cast only succeeds when the boxed value really is
                                    // an Int16.
                                    if (Convert.ToString(value).Contains('-'))
                                    {
                                        PrimitiveReader.rnp(context, (ushort)(Int16)value);
                                    }
                                    else
                                    {
                                        PrimitiveReader.rnp(context, Convert.ToUInt16(value));
                                    }
                                }
                                else if (kind == StringResources.GetString(922893993))
                                {
                                    PrimitiveReader.rlt(context, Convert.ToUInt16(value));
                                }
                                break;
                            }
                        case 'T':
                            {
                                if (kind == StringResources.GetString(922927592))
                                {
                                    PrimitiveReader.ros(context, Convert.ToDouble(value));
                                }
                                break;
                            }
                    }
                    break;
                case 1:
                    switch (kind[0])
                    {
                        case 'B':
                            {
                                PrimitiveReader.rnk(context, Convert.ToChar(value));
                                break;
                            }
                        case 'T':
                            {
                                PrimitiveReader.rnw(context, Convert.ToString(value));
                                break;
                            }
                    }
                    break;
                case 3:
                    switch (kind[0])
                    {
                        case 'B':
                            {
                                if (kind == StringResources.GetString(922928138))
                                {
                                    // Unboxing needs the boxed value to be exactly a ulong; a
                                    // boxed long or int here throws InvalidCastException, unlike
                                    // the Convert calls in the other cases.
                                    PrimitiveReader.roj(context, (ulong)value);
                                }
                                break;
                            }
                        case 'R':
                            {
                                if (kind == StringResources.GetString(922893643))
                                {
                                    // The value must be boxed as a uint; it is widened through
                                    // uint to long, so 4294967295 is written as a positive long,
                                    // never as -1.
                                    PrimitiveReader.rof(context, (long)(uint)value);
                                }
                                break;
                            }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Puts the given data into the output file
    /// </summary>
    public static void WriteValue(WriteContext context, object value, string kind, int offset)
    {
        WriteValueChecked(context, value, kind, offset);
    }

    /// <summary>
    /// Puts the variable value in the output file based on the type given
    /// </summary>
    public static void WriteValueChecked(WriteContext context, object value, string kind, int offset)
    {
        // Unlike WriteTagged, this path unboxes with direct casts, so the boxed type must match
        // the tag exactly or an InvalidCastException is thrown before anything is logged.
        if (kind != null)
        {
            switch (kind.Length)
            {
                case 2:
                    switch (kind[1])
                    {
                        case 'B':
                            {
                                if (kind == StringResources.GetString(922928128))
                                {
                                    PrimitiveReader.rnq(context, (char)value);
                                }
                                break;
                            }
                        case 'C':
                            {
                                if (kind == StringResources.GetString(922894083))
                                {
                                    PrimitiveReader.rmv(context, (char)value);
                                }
                                break;
                            }
                        case 'D':
                            {
                                if (kind == StringResources.GetString(922894092))
                                {
                                    PrimitiveReader.rok(context, (double)value);
                                }
                                break;
                            }
                        case 'L':
                            {
                                if (kind == StringResources.GetString(922893828))
                                {
                                    PrimitiveReader.rlq(context, (uint)value);
                                }
                                else if (kind == StringResources.GetString(922894101))
                                {
                                    PrimitiveReader.rnx(context, (uint)value);
                                }
                                break;
                            }
                        case 'S':
                            {
                                if (kind == StringResources.GetString(922894110))
                                {
                                    PrimitiveReader.rnp(context, (ushort)value);
                                }
                                else if (kind == StringResources.GetString(922893993))
                                {
                                    PrimitiveReader.rlt(context, (ushort)value);
                                }
                                break;
                            }
                    }
                    break;
                case 1:
                    if (kind == StringResources.GetString(923160805))
                    {
                        PrimitiveReader.rnk(context, (char)value);
                    }
                    break;
                case 3:
                    if (kind == StringResources.GetString(922928138))
                    {
                        PrimitiveReader.roj(context, (ulong)value);
                    }
                    break;
            }
        }

        // Logging runs even when no case matched, and value.ToString() throws on a null value
        // after the write step has already run.
        Log2.LogWriter3.Write(StringResources.GetString(922969148) + kind + StringResources.GetString(922969134), value.ToString(), offset);
    }

    /// <summary>
    /// Puts the given string into the output file
    /// </summary>
    public static void WriteString(WriteContext context, string text, int offset)
    {
        // Both branches leave text non-null, so the writer and the log never see null; a null
        // string is stored the same way as an empty one.
        if (FeatureFlags.ugl())
        {
            if (text == null)
            {
                text = TextUtilities.CloneString(string.Empty);
            }
        }
        if (text == null)
        {
            text = string.Empty;
        }
        PrimitiveReader.rnu(context, text.ToCharArray());
        Log2.LogWriter3.Write(StringResources.GetString(922969122), text, offset);
    }

    /// <summary>
    /// Puts sequences of objects in the output file
    /// </summary>
    public static void WriteObjectArray(WriteContext context, object[] items, string kind, int count, int offset)
    {
        WriteObjectItems(context, items, kind, count, offset);
    }

    /// <summary>
    /// Puts the record's tagged value in the output file
    /// </summary>
    public static void WriteRecordRef(WriteContext context, Frame2 record, string kind, int marker, int depth)
    {
        WriteRecord(context, record, kind, marker, depth);
    }

    /// <summary>
    /// Puts the record's tagged value in the output file
    /// </summary>
    public static void WriteRecord(WriteContext context, Frame2 record, string kind, int marker, int depth)
    {
        // When this check fails nothing is written or logged, whether or not a record was given.
        if (FeatureFlags.ugs(context))
        {
            TextUtilities.StoreLimit(context);
            if (record != null)
            {
                PrimitiveReader.roh(context, record.Buffer, true);
                Log2.LogWriter3.Write(StringResources.GetString(922969061) + ObjectFactory.nbm() + StringResources.GetString(922969049) + depth + StringResources.GetString(923228430), ObjectFactory.nbn(record));
            }
            else
            {
                // A missing record is still written, as a tagged value carrying only the marker
                // truncated to a char, so a reader finds a placeholder and the slot count stays
                // the same.
                TaggedValue tagged = new TaggedValue();
                tagged.Marker = (char)marker;
                PrimitiveReader.roh(context, tagged, true);
                Log2.LogWriter3.Write(StringResources.GetString(922969096), marker, depth);
            }
        }
    }

    /// <summary>
    /// Puts the record's tagged value with its slot in the output file
    /// </summary>
    public static void WriteIndexedRecord(WriteContext context, Frame2 record, int slot, int marker, int depth)
    {
        if (FeatureFlags.ugs(context))
        {
            TextUtilities.StoreLimit(context);
            if (record != null)
            {
                PrimitiveReader.roh(context, record.Buffer, true);
                Log2.LogWriter3.Write(StringResources.GetString(922969004) + slot + StringResources.GetString(922968993) + ObjectFactory.nbm() + StringResources.GetString(922968983) + depth + StringResources.GetString(923228430), ObjectFactory.nbn(record));
            }
            else
            {
                // Unlike WriteRecord, a missing record here is written as a null value rather than
                // as a marker placeholder; WriteRecordArray skips null entries, so this branch is
                // reached only by direct callers.
                PrimitiveReader.roh(context, null, true);
                Log2.LogWriter3.Write(StringResources.GetString(922969038), slot, marker, depth);
            }
        }
    }

    /// <summary>
    /// Puts sequences of records in the output file
    /// </summary>
    public static void WriteRecordArray(WriteContext context, Frame2[] records, int count, int marker, int depth)
    {
        // A zero or negative count, or a null array, writes nothing.
        if (count > 0 && records != null)
        {
            object[] array = records;
            // The result of the bounds check is discarded, so counts above 65280 are still written
            // in full; count must not exceed the array length or indexing throws.
            CheckArrayBounds(array, count);
            for (int i = 0; i < count; i++)
            {
                // Null entries are skipped without a placeholder, but each written record keeps
                // its original index as its slot, so gaps in the slot numbers show where entries
                // were missing.
                if (records[i] != null)
                {
                    WriteIndexedRecord(context, records[i], i, marker, depth);
                }
            }
        }
    }

    /// <summary>
    /// Puts sequences of records in the output file
    /// </summary>
    public static void WriteRecordList(WriteContext context, Frame2[] records, int count, int marker, int depth)
    {
        WriteRecordArray(context, records, count, marker, depth);
    }

    /// <summary>
    /// Puts a scaled sample in the output file
    /// </summary>
    public static void WritePairLow(WriteContext context, ScaledSample sample, int offset)
    {
        PrimitiveReader.rol(context, sample);
        Log2.LogWriter3.Write(StringResources.GetString(922968971), sample.Minimum, sample.Maximum, offset);
    }

    /// <summary>
    /// Puts a scaled sample in the output file
    /// </summary>
    public static void WritePairHigh(WriteContext context, ScaledSample sample, int offset)
    {
        PrimitiveReader.rom(context, sample);
        Log2.LogWriter3.Write(StringResources.GetString(922968971), sample.Minimum, sample.Maximum, offset);
    }

    /// <summary>
    /// Puts sequences of objects in the output file
    /// </summary>
    public static void WriteObjectItems(WriteContext context, object[] items, string kind, int count, int offset)
    {
        if (count > 0 && items != null)
        {
            CheckArrayBounds(items, count);
            for (int i = 0; i < count; i++)
            {
                WriteTagged(context, items[i], kind, offset);
                // Each element is logged after it is written; a null element is logged as an
                // empty string.
                Log2.LogWriter3.Write(StringResources.GetString(922968937), new object[]
                {
                    (long)i,
                    Convert.ToString(items[i]),
                    kind,
                    offset
                });
            }
        }
    }

    /// <summary>
    /// Check for an oversized or missing sequence of objects
    /// </summary>
    public static int CheckArrayBounds(object[] items, int count)
    {
        // Returns 64 when the count exceeds 65280 or the array is missing, otherwise 0; callers in
        // this class ignore the value.
        if (count > 65280L || items == null)
        {
            return 64;
        }
        return 0;
    }

    /// <summary>
    /// Puts sequences of strings in the output file
    /// </summary>
    public static void WriteStringItems(WriteContext context, string[] values, string kind, int count, int offset)
    {
        if (count > 0 && values != null)
        {
            object[] array = values;
            CheckArrayBounds(array, count);
            for (int i = 0; i < count; i++)
            {
                // Strings go out as raw character arrays only when vwl equals vwm and vwl is below
                // 26; every other case uses the tagged path with the given kind.
                if (context.vwl != context.vwm)
                {
                    WriteTagged(context, values[i], kind, offset);
                }
                else
                {
                    if ((int)context.vwl < 26)
                    {
                        // A null element throws here, since ToCharArray is called without a null
                        // check.
                        PrimitiveReader.rnu(context, values[i].ToCharArray());
                        Log2.LogWriter3.Write(StringResources.GetString(922968906), i, values[i], offset);
                    }
                    else
                    {
                        WriteTagged(context, values[i], kind, offset);
                    }
                }
            }
            // Runs once after the whole sequence, not after each element.
            TextUtilities.StoreLimit(context);
        }
    }

    /// <summary>
    /// Puts the variable value in the output file based on the type given
    /// </summary>
    public static void WriteObjectI(WriteContext context, object value, string kind, int offset)
    {
        WriteObjectPlain(context, value, kind, 0);
    }
	
    /// <summary>
    /// Puts the variable value in the output file based on the type given
    /// </summary>
    public static void WriteObjectJ(WriteContext context, object value, string kind, int offset)
    {
        WriteObjectPlain(context, value, kind, 0);
    }

	/// <summary>
    /// Puts the variable value in the output file based on the type given
    /// </summary>
    public static void WriteObjectPlain(WriteContext context, object value, string kind, int offset)
    {
        WriteTagged(context, value, kind, 0);
    }

	/// <summary>
    /// Puts the variable value in the output file based on the type given
    /// </summary>
    public static void WriteObjectL(WriteContext context, object value, string kind, int offset)
    {
        WriteObjectPlain(context, value, kind, 0);
    }

    /// <summary>
    /// Puts the variable value in the output file based on the type given
    /// </summary>
    public static void WriteObjectM(WriteContext context, object value, string kind, int offset)
    {
        WriteObjectPlain(context, value, kind, 0);
    }

    /// <summary>
    /// Puts the variable value in the output file based on the type given
    /// </summary>
    public static void WriteObjectN(WriteContext context, object value, string kind, int offset)
    {
        WriteObjectPlain(context, value, kind, 0);
    }

    /// <summary>
    /// Puts a text style in the output file
    /// </summary>
    public static void WriteHeader(WriteContext context, WriteContext target, TextStyle2 style, int offset)
    {
        PrimitiveReader.roo(context, target, style);
        Log2.LogWriter3.Write(StringResources.GetString(922968874), style.Size, offset);
        // Colour and leading are logged only when vwl is 25 or more; the style itself was already
        // written in full by the call above.
        if ((int)context.vwl >= 25)
        {
            // The logged offset is shifted by 358 (420 - 62), so with offset 10 the colour is
            // logged at 368.
            Log2.LogWriter3.Write(StringResources.GetString(922968837), style.Color, offset + 420 - 62);
            Log2.LogWriter3.Write(StringResources.GetString(922968802), style.Leading);
            // Bit 1 of Leading says a font name is present and bit 2 a font family; both, one or
            // neither may be logged.
            if ((style.Leading & 1) != 0)
            {
                Log2.LogWriter3.Write(StringResources.GetString(922968770), style.FontName);
            }
            if ((style.Leading & 2) != 0)
            {
                Log2.LogWriter3.Write(StringResources.GetString(922968739), style.FontFamily);
            }
        }
    }

    /// <summary>
    /// Puts the record's tagged value in the output file
    /// </summary>
    public static void WriteRecordValue(WriteContext context, Frame2 record, int marker, int depth)
    {
        // Unlike WriteRecord, this writes with no feature check, no limit store and no log, and a
        // null record goes out as a null value.
        PrimitiveReader.roh(context, (record != null) ? record.Buffer : null, true);
    }

    /// <summary>
    /// Puts a 3D point in the output file
    /// </summary>
    public static void WriteTripleUnsigned(WriteContext context, Vector33 vector, int offset)
    {
        PrimitiveReader.rok(context, vector.X);
        // Components are written in X, middle, Z order; a reader must take them back in that same
        // order.
        PrimitiveReader.rok(context, vector.Y);
        PrimitiveReader.rok(context, vector.Z);
        Log2.LogWriter3.Write(StringResources.GetString(922968704), new object[]
        {
            vector.X,
            vector.Y,
            vector.Z,
            offset
        });
    }

    /// <summary>
    /// Puts a 3D direction in the output file
    /// </summary>
    public static void WriteTripleAlt(WriteContext context, Vector33 vector, int offset)
    {
        PrimitiveReader.rok(context, vector.X);
        PrimitiveReader.rok(context, vector.Y);
        PrimitiveReader.rok(context, vector.Z);
        Log2.LogWriter3.Write(StringResources.GetString(922968667), new object[]
        {
            vector.X,
            vector.Y,
            vector.Z,
            offset
        });
    }

    /// <summary>
    /// Puts a 2D float point in the output file
    /// </summary>
    public static void WritePairDouble(WriteContext context, Point2D3 point, int offset)
    {
        // This uses the same writer as the "D"-family tag in WriteDouble, not the one used for 3D
        // points.
        PrimitiveReader.rog(context, point.X);
        PrimitiveReader.rog(context, point.Y);
        Log2.LogWriter3.Write(StringResources.GetString(922968628), point.X, point.Y, offset);
    }

    /// <summary>
    /// Returns the first context
    /// </summary>
    public static WriteContext SwapContext(WriteContext first, WriteContext second)
    {
        // Only the local parameter is reassigned, so the caller's references do not change; the
        // method simply returns its first argument.
        WriteContext previous = first;
        first = second;
        return previous;
    }

    /// <summary>
    /// Puts a single record in the output file
    /// </summary>
    public static void WriteSingleRecord(ObjectRecord state, WriteContext context)
    {
        // The terminator is written before the state is dispatched, and a zero terminator ends the
        // record with nothing after it.
        PrimitiveReader.rnk(context, state.Terminator);
        TextUtilities.StoreLimit(context);
        // Only a non-zero terminator lets the rest of the state follow; the same context is passed
        // both as writer and as target.
        if (state.Terminator != 0)
        {
            Dispatcher3.yes(context, state, context);
        }
    }

    public static void NoOp(WriteContext first, WriteContext second)
    {
    }

    /// <summary>
    /// Writes the string in the output
    /// </summary>
    public static void WriteStringTo(WriteContext context, string text, WriteContext fallback, int offset)
    {
        // Below vwl 26 the text goes to this context and is logged; from 26 up it goes to the
        // fallback context and nothing is logged.
        if ((int)context.vwl < 26)
        {
            PrimitiveReader.rnw(context, text);
            Log2.LogWriter3.Write(StringResources.GetString(922968596), text, offset);
            return;
        }
        PrimitiveReader.rnw(fallback, text);
    }
}
