/*
 * Reads a set of columns from an archive's data region and copies the decoded values into typed
 * arrays supplied by the caller. The constructor checks the columns and creates one TraversalState
 * cursor per column. It then parses a 32-byte header at the source's data offset and points every
 * cursor at the first block. ReadAll repeatedly takes the lowest block position that a live cursor
 * still needs, feeds that block to each cursor sitting on it, and moves cursors forward block by
 * block until none are live. It then copies the rows into Output, or into Sink when Output is
 * null.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class ColumnBatchReader {
    /// <summary>
    /// Becomes true only as the last step of the constructor, and Close clears it again.
    /// EnsureLoaded throws while it is false.
    /// </summary>
    public bool IsLoaded;
    public SourceContext Source;
    private SourceContext OriginalSource;
    /// <summary>
    /// After construction this is the caller's list, in the same order as Cursors, so Cursors[i]
    /// decodes Columns[i].
    /// </summary>
    public System.Collections.Generic.List<BufferAttribute> Columns;
    public ArchiveNode Binder;
    /// <summary>
    /// Holds one cursor per column. Progress is the block the cursor is on, Position is how many
    /// bytes of that block's entry it has consumed, and IsDone marks that no later block exists for
    /// it.
    /// </summary>
    public System.Collections.Generic.List<TraversalState> Cursors;
    /// <summary>
    /// Block cache over the archive handle. Every block read in this class goes through Acquire.
    /// </summary>
    public BufferPool Blocks;
    public ulong FirstPosition;
    public ulong RowCount;
    /// <summary>
    /// Exclusive bound for block scanning, equal to the data offset plus the header's first offset.
    /// FindNextBlock never returns a block at or past it.
    /// </summary>
    public ulong EndPosition;
    /// <summary>
    /// Destination used when non-null. CopyColumns then fills it and never writes Sink.
    /// </summary>
    public FloatRowBuffer Output;
    /// <summary>
    /// Destination used only when Output is null. The constructor assigns neither field, so the
    /// caller sets them before ReadAll.
    /// </summary>
    public ColumnBuffers Sink;
    /// <summary>
    /// Throws on an empty column list, on a column whose description does not reach a binder node,
    /// on a zero data offset, and when the first block is not of kind 1. The archive depth is
    /// incremented and IsLoaded set only after every step succeeds.
    /// </summary>
    public ColumnBatchReader(SourceContext source, System.Collections.Generic.List<BufferAttribute> columns) {
        IsLoaded = false;
        Source = source;
        OriginalSource = source;
        Trace(StringResources.GetString(922957035), 39, StringResources.GetString(923163566));
        if (columns.Count == 0) {
            throw new Exception();
        }
        // BindColumns uses Binder, so Binder has to be fetched first.
        Binder = Source.GetBinder();
        BindColumns(columns);
        Cursors = new System.Collections.Generic.List<TraversalState>();
        FileHeader header;
        int index;
        ArchiveReader archive;
        BinaryReader reader;
        ulong dataOffset;
        System.Collections.Generic.List<BufferAttribute> single;
        MemoryStream stream;
        ulong firstBlock;
        PayloadReader payload;
        ColumnSource columnSource;
        ArchiveNode node;
        ulong capacity;
        for (index = 0; index < columns.Count; index++) {
            single = new System.Collections.Generic.List<BufferAttribute>();
            single.Add(columns[index]);
            // Each column gets its own ColumnSource that holds only that column, created with the
            // column's list index as its first argument.
            columnSource = ColumnSource.Create((uint)index, Source, single, string.Empty);
            node = Binder.ResolveChild(columns[index].GetDescription());
            capacity = 0ul;
            // ReachesNode returns a per-column value through capacity. That value later selects
            // this column's entry inside each block, because ExtractEntry and GetEntryLength both
            // take it.
            if (!Binder.ReachesNode(node, ref capacity)) {
                throw new Exception();
            }
            // Each cursor is created with the source's total row count.
            Cursors.Add(new TraversalState(columns[index], columnSource, (int)capacity, Source.GetRowCount()));
        }
        FirstPosition = 0ul;
        RowCount = (ulong)source.GetRowCount();
        archive = Source.GetArchive();
        dataOffset = Source.GetDataOffset();
        // A zero data offset means there is no data region, and it is rejected.
        if (dataOffset == 0ul) {
            throw new Exception();
        }
        header = new FileHeader();
        // The header is addressed in the physical address space, while block positions from here
        // on are logical.
        archive.Handle.SeekTo(dataOffset, PagedFile.AddressSpace.Physical);
        byte[] buffer = new byte[1024];
        // The parse below consumes exactly 32 bytes: one kind byte, seven reserved bytes and three
        // 8-byte offsets (1 + 7 + 24).
        archive.Handle.ReadBytes(ref buffer, 32L, 0L);
        using (stream = new MemoryStream(buffer)) {
            // leaveOpen is true because the outer using already disposes the stream.
            using (reader = new BinaryReader(stream, System.Text.Encoding.Default, true)) {
                byte kind;
                kind = reader.ReadByte();
                header.Signature = (PageKind)kind;
                header.Reserved = reader.ReadBytes(7);
                header.FirstOffset = reader.ReadUInt64();
                header.SecondOffset = reader.ReadUInt64();
                header.ThirdOffset = reader.ReadUInt64();
            }
        }
        // Validate receives the logical file length before any header offset is used.
        header.Validate(archive.Handle.GetLength(PagedFile.AddressSpace.Logical));
        // Example: a data offset of 4096 with a first offset of 65536 gives an EndPosition of
        // 69632.
        EndPosition = dataOffset + header.FirstOffset;
        // The second offset is converted into a logical position, which is the space that Blocks
        // and all cursor Progress values use.
        firstBlock = archive.Handle.LogicalOffset(header.SecondOffset);
        Blocks = new BufferPool(archive.Handle, 32);
        byte[] block;
        block = null;
        // Acquire delivers the block through the ref parameter; null is only the starting value.
        Blocks.Acquire(firstBlock, ref block);
        payload = new PayloadReader(block);
        // Advance and FindNextBlock feed only kind 1 blocks to cursors, so the region has to begin
        // with one.
        if (payload.header.Kind != 1) {
            throw new Exception();
        }
        // With zero rows, the cursor positions are left as TraversalState created them.
        if (RowCount > 0ul) {
            for (int cursorIndex = 0; cursorIndex < Cursors.Count; cursorIndex++) {
                TraversalState state;
                state = Cursors[cursorIndex];
                {
                    state.Progress = firstBlock;
                    state.Position = 0L;
                    // EndPosition is the byte length of this column's entry in the first block.
                    state.EndPosition = payload.GetEntryLength(state.Capacity);
                }
            }
        }
        Columns = columns;
        // DecrementDepth in Close balances this call.
        archive.IncrementDepth();
        IsLoaded = true;
    }
    /// <summary>
    /// Registers the column names with Binder and then adopts the incoming list as Columns. The
    /// comparison block runs only if Columns is non-empty after registration. In that case it
    /// requires equal counts and calls CheckMatches on each pair of buffers, matched by position.
    /// </summary>
    private void BindColumns(System.Collections.Generic.List<BufferAttribute> columns) {
        Columns = new System.Collections.Generic.List<BufferAttribute>();
        Binder.RegisterNames(columns, true);
        if (Columns.Count != 0) {
            if (Columns.Count != columns.Count) {
                throw new Exception();
            }
            for (int index = 0; index < columns.Count; index++) {
                BufferAttribute column;
                column = columns[index];
                {
                    TypedDataWriter existing;
                    existing = Columns[index].GetBuffer();
                    {
                        TypedDataWriter incoming;
                        incoming = column.GetBuffer();
                        {
                            existing.CheckMatches(incoming);
                        }
                    }
                }
            }
        }
        Columns = columns;
    }
    public void Trace(string file, int line, string member) {
    }
    /// <summary>
    /// Guard used by ReadAll. It throws InvalidOperationException until construction has completed,
    /// and again after Close.
    /// </summary>
    public void EnsureLoaded(string file, int line, string member) {
        if (!IsLoaded) {
            throw new InvalidOperationException();
        }
    }
    /// <summary>
    /// Returns the number of rows decoded, which every cursor must agree on, and leaves the rows
    /// copied into Output or Sink. Column data positions are rewound at the start; cursor block
    /// positions are not.
    /// </summary>
    public ulong ReadAll() {
        Trace(StringResources.GetString(922957035), 179, StringResources.GetString(922956914));
        EnsureLoaded(StringResources.GetString(922957035), 180, StringResources.GetString(922956914));
        int index;
        ulong count, position;
        TraversalState state;
        for (int columnIndex = 0; columnIndex < Columns.Count; columnIndex++) {
            BufferAttribute column;
            column = Columns[columnIndex];
            {
                // Rewinds each column's data buffer before any block is decoded into it.
                column.Data.ResetPosition();
            }
        }
        for (int cursorIndex = 0; cursorIndex < Cursors.Count; cursorIndex++) {
            TraversalState cursor;
            cursor = Cursors[cursorIndex];
            {
                // Each base cursor is called once with no data (null and length 0) before any
                // block is fed.
                cursor.BaseCursor.Process(null, 0ul);
            }
        }
        // Blocks are visited in ascending position, because each pass handles the lowest block
        // that a live cursor is still on. A cursor that has not finished its entry stays on the
        // same block, so that position comes round again on a later pass.
        while (true) {
            position = MinPosition();
            if (position == ulong.MaxValue) {
                break;
            }
            Advance(position);
        }
        count = 0ul;
        // Every cursor must have produced the same number of rows, and the first cursor sets the
        // expected count. Example: positions 500, 500 and 499 throw at the third cursor.
        for (index = 0; index < Cursors.Count; index++) {
            state = Cursors[index];
            if (index == 0) {
                count = state.Graph.Data.GetPosition();
            } else if (count != state.Graph.Data.GetPosition()) {
                throw new Exception();
            }
        }
        // count is passed on unchanged and is cast to int for the row loops in CopyColumns.
        CopyColumns(count, Columns, Output, Sink);
        return count;
    }
    /// <summary>
    /// Looks up each destination field's column by its exact description, with -1 meaning absent.
    /// For each row from 0 to count-1 it copies every present column from its raw bytes at row
    /// times element width. The float path reads the primary, secondary, tertiary, minor, major and
    /// weight columns as 4-byte floats, and the double path reads them as 8-byte doubles. The
    /// stored width of those columns therefore has to match the destination in use.
    /// </summary>
    private void CopyColumns(ulong count, List<BufferAttribute> columns, FloatRowBuffer floats, ColumnBuffers doubles) {
        int floatRow, doubleRow, majorColumn, weightColumn;
        int primaryColumn;
        int secondaryColumn;
        int tertiaryColumn;
        int primaryShortColumn;
        int secondaryShortColumn;
        int tertiaryShortColumn;
        int auxByteColumn;
        int modeColumn;
        int stateColumn;
        int primaryByteColumn;
        int extraDoubleColumn;
        int extraByteColumn;
        int minorColumn;
        int flagColumn;
        int primaryIntColumn;
        int secondaryIntColumn;
        int scaleColumn;
        int maskColumn;
        int primaryFloatColumn;
        int secondaryFloatColumn;
        int tertiaryFloatColumn;
        // A description missing from the list leaves the matching destination array untouched.
        primaryColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957457));
        secondaryColumn = columns.FindIndex(column => column.GetDescription() == StringResources.GetString(922957440));
        tertiaryColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957423));
        primaryShortColumn = columns.FindIndex(column => column.GetDescription() == StringResources.GetString(922957406));
        secondaryShortColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957391));
        tertiaryShortColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957374));
        auxByteColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957358));
        modeColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957337));
        stateColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957319));
        primaryByteColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957301));
        extraDoubleColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922973268));
        extraByteColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957273));
        minorColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957248));
        majorColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957227));
        weightColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957204));
        flagColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957179));
        primaryIntColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957151));
        secondaryIntColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957136));
        scaleColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957118));
        maskColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957102));
        primaryFloatColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957077));
        secondaryFloatColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957063));
        tertiaryFloatColumn = columns.FindIndex(_ => _.GetDescription() == StringResources.GetString(922957049));
        // Output takes priority; when it is set, Sink is never written.
        if (floats != null) {
            for (floatRow = 0; floatRow < (int)count; floatRow++) {
                float firstFloat;
                firstFloat = 0f;
                ushort firstShort;
                firstShort = 0;
                float secondFloat;
                secondFloat = 0f;
                ushort secondShort;
                secondShort = 0;
                float thirdFloat;
                thirdFloat = 0f;
                ushort thirdShort;
                thirdShort = 0;
                if (primaryColumn != -1) {
                    // The byte offset is row times element width, so row 3 of a float column
                    // starts at byte 12. BitConverter reads in the platform's byte order.
                    firstFloat = BitConverter.ToSingle(columns[primaryColumn].Data.Bytes, floatRow * 4);
                    floats.FirstFloats[floatRow] = firstFloat;
                }
                if (secondaryColumn != -1) {
                    secondFloat = BitConverter.ToSingle(columns[secondaryColumn].Data.Bytes, floatRow * 4);
                    floats.SecondFloats[floatRow] = secondFloat;
                }
                if (tertiaryColumn != -1) {
                    thirdFloat = BitConverter.ToSingle(columns[tertiaryColumn].Data.Bytes, floatRow * 4);
                    floats.ThirdFloats[floatRow] = thirdFloat;
                }
                if (primaryShortColumn != -1) {
                    firstShort = BitConverter.ToUInt16(columns[primaryShortColumn].Data.Bytes, floatRow * 2);
                    floats.FirstUShorts[floatRow] = firstShort;
                }
                if (secondaryShortColumn != -1) {
                    secondShort = BitConverter.ToUInt16(columns[secondaryShortColumn].Data.Bytes, floatRow * 2);
                    floats.SecondUShorts[floatRow] = secondShort;
                }
                if (tertiaryShortColumn != -1) {
                    thirdShort = BitConverter.ToUInt16(columns[tertiaryShortColumn].Data.Bytes, floatRow * 2);
                    floats.ThirdUShorts[floatRow] = thirdShort;
                }
                if (modeColumn != -1) {
                    // Byte columns hold one byte per row, so the row index is also the byte
                    // offset.
                    floats.ModeBytes[floatRow] = columns[modeColumn].Data.Bytes[floatRow];
                }
                if (stateColumn != -1) {
                    floats.StateBytes[floatRow] = columns[stateColumn].Data.Bytes[floatRow];
                }
                if (primaryByteColumn != -1) {
                    floats.PrimaryBytes[floatRow] = columns[primaryByteColumn].Data.Bytes[floatRow];
                }
                if (extraDoubleColumn != -1) {
                    // Doubles are 8 bytes wide, so row 3 starts at byte 24.
                    floats.ExtraDoubles[floatRow] = BitConverter.ToDouble(columns[extraDoubleColumn].Data.Bytes, floatRow * 8);
                }
                if (extraByteColumn != -1) {
                    floats.ExtraBytes[floatRow] = columns[extraByteColumn].Data.Bytes[floatRow];
                }
                if (auxByteColumn != -1) {
                    floats.AuxBytes[floatRow] = columns[auxByteColumn].Data.Bytes[floatRow];
                }
                if (minorColumn != -1) {
                    floats.MinorFloats[floatRow] = BitConverter.ToSingle(columns[minorColumn].Data.Bytes, floatRow * 4);
                }
                if (majorColumn != -1) {
                    floats.MajorFloats[floatRow] = BitConverter.ToSingle(columns[majorColumn].Data.Bytes, floatRow * 4);
                }
                if (weightColumn != -1) {
                    floats.WeightFloats[floatRow] = BitConverter.ToSingle(columns[weightColumn].Data.Bytes, floatRow * 4);
                }
                if (flagColumn != -1) {
                    floats.FlagBytes[floatRow] = columns[flagColumn].Data.Bytes[floatRow];
                }
                if (primaryIntColumn != -1) {
                    floats.PrimaryInts[floatRow] = BitConverter.ToInt32(columns[primaryIntColumn].Data.Bytes, floatRow * 4);
                }
                if (secondaryIntColumn != -1) {
                    floats.SecondaryInts[floatRow] = BitConverter.ToInt32(columns[secondaryIntColumn].Data.Bytes, floatRow * 4);
                }
                if (scaleColumn != -1) {
                    floats.ScaleDoubles[floatRow] = BitConverter.ToDouble(columns[scaleColumn].Data.Bytes, floatRow * 8);
                }
                if (maskColumn != -1) {
                    floats.MaskBytes[floatRow] = columns[maskColumn].Data.Bytes[floatRow];
                }
                if (primaryFloatColumn != -1) {
                    floats.PrimaryFloats[floatRow] = BitConverter.ToSingle(columns[primaryFloatColumn].Data.Bytes, floatRow * 4);
                }
                if (secondaryFloatColumn != -1) {
                    floats.SecondaryFloats[floatRow] = BitConverter.ToSingle(columns[secondaryFloatColumn].Data.Bytes, floatRow * 4);
                }
                if (tertiaryFloatColumn != -1) {
                    floats.TertiaryFloats[floatRow] = BitConverter.ToSingle(columns[tertiaryFloatColumn].Data.Bytes, floatRow * 4);
                }
            }
            // This return keeps the double path below from also running.
            return;
        }
        // Double destination: the same columns and offsets as above, except for the columns that
        // are widened to doubles.
        for (doubleRow = 0; doubleRow < (int)count; doubleRow++) {
            double firstDouble;
            firstDouble = 0d;
            ushort firstUShort;
            firstUShort = 0;
            double secondDouble;
            secondDouble = 0d;
            ushort secondUShort;
            secondUShort = 0;
            double thirdDouble;
            thirdDouble = 0d;
            ushort thirdUShort;
            thirdUShort = 0;
            if (primaryColumn != -1) {
                // Here the primary column is read as 8-byte doubles, so row 3 starts at byte 24
                // instead of byte 12.
                firstDouble = BitConverter.ToDouble(columns[primaryColumn].Data.Bytes, doubleRow * 8);
                doubles.PrimaryDoubles[doubleRow] = firstDouble;
            }
            if (secondaryColumn != -1) {
                secondDouble = BitConverter.ToDouble(columns[secondaryColumn].Data.Bytes, doubleRow * 8);
                doubles.SecondaryDoubles[doubleRow] = secondDouble;
            }
            if (tertiaryColumn != -1) {
                thirdDouble = BitConverter.ToDouble(columns[tertiaryColumn].Data.Bytes, doubleRow * 8);
                doubles.TertiaryDoubles[doubleRow] = thirdDouble;
            }
            if (primaryShortColumn != -1) {
                firstUShort = BitConverter.ToUInt16(columns[primaryShortColumn].Data.Bytes, doubleRow * 2);
                doubles.PrimaryUShorts[doubleRow] = firstUShort;
            }
            if (secondaryShortColumn != -1) {
                secondUShort = BitConverter.ToUInt16(columns[secondaryShortColumn].Data.Bytes, doubleRow * 2);
                doubles.SecondaryUShorts[doubleRow] = secondUShort;
            }
            if (tertiaryShortColumn != -1) {
                thirdUShort = BitConverter.ToUInt16(columns[tertiaryShortColumn].Data.Bytes, doubleRow * 2);
                doubles.TertiaryUShorts[doubleRow] = thirdUShort;
            }
            if (modeColumn != -1) {
                doubles.ModeBytes[doubleRow] = columns[modeColumn].Data.Bytes[doubleRow];
            }
            if (stateColumn != -1) {
                doubles.StateBytes[doubleRow] = columns[stateColumn].Data.Bytes[doubleRow];
            }
            if (primaryByteColumn != -1) {
                doubles.PrimaryBytes[doubleRow] = columns[primaryByteColumn].Data.Bytes[doubleRow];
            }
            if (extraDoubleColumn != -1) {
                doubles.ExtraDoubles[doubleRow] = BitConverter.ToDouble(columns[extraDoubleColumn].Data.Bytes, doubleRow * 8);
            }
            if (extraByteColumn != -1) {
                doubles.ExtraBytes[doubleRow] = columns[extraByteColumn].Data.Bytes[doubleRow];
            }
            if (auxByteColumn != -1) {
                doubles.AuxBytes[doubleRow] = columns[auxByteColumn].Data.Bytes[doubleRow];
            }
            if (minorColumn != -1) {
                // Minor, major and weight values are read as doubles here and as floats in the
                // other path.
                doubles.MinorDoubles[doubleRow] = BitConverter.ToDouble(columns[minorColumn].Data.Bytes, doubleRow * 8);
            }
            if (majorColumn != -1) {
                doubles.MajorDoubles[doubleRow] = BitConverter.ToDouble(columns[majorColumn].Data.Bytes, doubleRow * 8);
            }
            if (weightColumn != -1) {
                doubles.WeightDoubles[doubleRow] = BitConverter.ToDouble(columns[weightColumn].Data.Bytes, doubleRow * 8);
            }
            if (flagColumn != -1) {
                doubles.FlagBytes[doubleRow] = columns[flagColumn].Data.Bytes[doubleRow];
            }
            if (primaryIntColumn != -1) {
                doubles.PrimaryInts[doubleRow] = BitConverter.ToInt32(columns[primaryIntColumn].Data.Bytes, doubleRow * 4);
            }
            if (secondaryIntColumn != -1) {
                doubles.SecondaryInts[doubleRow] = BitConverter.ToInt32(columns[secondaryIntColumn].Data.Bytes, doubleRow * 4);
            }
            if (scaleColumn != -1) {
                doubles.ScaleDoubles[doubleRow] = BitConverter.ToDouble(columns[scaleColumn].Data.Bytes, doubleRow * 8);
            }
            if (maskColumn != -1) {
                doubles.MaskBytes[doubleRow] = columns[maskColumn].Data.Bytes[doubleRow];
            }
            if (primaryFloatColumn != -1) {
                // The three float columns keep 4-byte reads in both paths.
                doubles.PrimaryFloats[doubleRow] = BitConverter.ToSingle(columns[primaryFloatColumn].Data.Bytes, doubleRow * 4);
            }
            if (secondaryFloatColumn != -1) {
                doubles.SecondaryFloats[doubleRow] = BitConverter.ToSingle(columns[secondaryFloatColumn].Data.Bytes, doubleRow * 4);
            }
            if (tertiaryFloatColumn != -1) {
                doubles.TertiaryFloats[doubleRow] = BitConverter.ToSingle(columns[tertiaryFloatColumn].Data.Bytes, doubleRow * 4);
            }
        }
    }
    /// <summary>
    /// Feeds the block at position to every cursor currently on it. If any of those cursors reports
    /// finished, every cursor on that block moves to the next kind 1 block, or is marked done when
    /// no such block starts before EndPosition. Cursors on other blocks, or at their end, are left
    /// untouched.
    /// </summary>
    public void Advance(ulong position) {
        ulong next;
        PayloadReader payload = ReadPayload(position);
        if (payload.header.Kind != 1) {
            throw new Exception();
        }
        long length;
        byte[] entry;
        int start, remaining;
        bool finished = false;
        // next stays ulong.MaxValue unless a cursor finishes. In that case FindNextBlock returns
        // MaxValue at once, because its loop needs a position below EndPosition.
        next = ulong.MaxValue;
        for (int cursorIndex = 0; cursorIndex < Cursors.Count; cursorIndex++) {
            TraversalState state;
            state = Cursors[cursorIndex];
            {
                if (!IsBlockedAt(state, position)) {
                    length = 0L;
                    // ExtractEntry returns this column's entry in the block and reports its length
                    // through the out parameter.
                    entry = payload.ExtractEntry(state.Capacity, out length);
                    // Position counts the bytes of this entry consumed on earlier visits. It may
                    // equal length but must not exceed it.
                    if ((long)state.Position > length) {
                        throw new Exception();
                    }
                    start = (int)(state.Position);
                    byte[] chunk = new byte[entry.Length];
                    // Only the unconsumed tail is passed on, shifted to the start of chunk.
                    // Example: an entry of length 100 with Position 40 copies bytes 40 to 99 into
                    // chunk[0..59], and remaining becomes 60.
                    System.Array.Copy(entry, start, chunk, 0, entry.Length - start);
                    remaining = (int)(length - (long)start);
                    if ((long)start + remaining > length) {
                        throw new Exception(StringResources.GetString(922956903) + remaining.ToString() + StringResources.GetString(922956866) + length.ToString());
                    }
                    ulong consumed;
                    // Process returns how many of the offered bytes it used. The rest is offered
                    // again the next time MinPosition returns this block.
                    consumed = state.Cursor.Process(chunk, (ulong)remaining);
                    state.Position = state.Position + (long)consumed;
                    if (state.IsFinished()) {
                        finished = true;
                        // The following block starts Size + 1 bytes after this one. Example:
                        // position 4096 with Size 511 gives 4608.
                        next = position + payload.header.Size + 1ul;
                    }
                }
            }
        }
        // Skips any blocks that are not kind 1 between here and EndPosition.
        next = FindNextBlock(next);
        if (!finished) {
            return;
        }
        // One finished cursor is enough to move every cursor still on this block, finished or not,
        // because the flag is shared.
        if (next < ulong.MaxValue) {
            payload = ReadPayload(next);
            for (int cursorIndex = 0; cursorIndex < Cursors.Count; cursorIndex++) {
                TraversalState state;
                state = Cursors[cursorIndex];
                {
                    // IsBlockedAt still tests against the old position, so only the cursors that
                    // were on the block just processed are moved.
                    if (!IsBlockedAt(state, position)) {
                        state.Progress = next;
                        state.Position = 0L;
                        state.EndPosition = payload.GetEntryLength(state.Capacity);
                    }
                }
            }
        } else if (next >= EndPosition) {
            for (int cursorIndex = 0; cursorIndex < Cursors.Count; cursorIndex++) {
                TraversalState state;
                state = Cursors[cursorIndex];
                {
                    if (!IsBlockedAt(state, position)) {
                        state.IsDone = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Walks forward from position, where each block's successor begins Size + 1 bytes after its
    /// start, and returns the first block of kind 1. It returns ulong.MaxValue when no such block
    /// starts before EndPosition, including when position is already MaxValue.
    /// </summary>
    public ulong FindNextBlock(ulong position) {
        while (position < EndPosition) {
            byte[] block = null;
            Blocks.Acquire(position, ref block);
            PayloadReader payload = new PayloadReader(block);
            if (payload.header.Kind == 1) {
                return position;
            }
            position = position + payload.header.Size + 1ul;
        }
        return ulong.MaxValue;
    }
    /// <summary>
    /// True when the cursor is on another block or has already reached its end. Advance touches
    /// only the cursors for which this is false.
    /// </summary>
    public bool IsBlockedAt(TraversalState state, ulong position) {
        return state.Progress != position || state.HasReachedEnd();
    }
    /// <summary>
    /// Fetches the block at position through the cache and wraps it for access to its header and
    /// entries.
    /// </summary>
    private PayloadReader ReadPayload(ulong position) {
        byte[] block = null;
        Blocks.Acquire(position, ref block);
        return new PayloadReader(block);
    }
    /// <summary>
    /// Returns the smallest Progress among cursors that are neither at their end nor done, or
    /// ulong.MaxValue when none is live, which ends ReadAll's loop. Example: cursors at 4608, done
    /// and 4096 give 4096.
    /// </summary>
    public ulong MinPosition() {
        ulong minimum = ulong.MaxValue;
        for (int index = 0; index < Cursors.Count; index++) {
            TraversalState state = Cursors[index];
            if (!state.HasReachedEnd() && !state.IsDone && state.Progress < minimum) {
                minimum = state.Progress;
            }
        }
        return minimum;
    }
    /// <summary>
    /// Decrements the archive depth taken by the constructor. If the reader is still loaded, it
    /// then drops the cursors and the block cache and clears IsLoaded, so a later ReadAll throws.
    /// </summary>
    public void Close() {
        Source.GetArchive().DecrementDepth();
        Trace(StringResources.GetString(922957035), 597, StringResources.GetString(922956847));
        if (!IsLoaded) {
            return;
        }
        Cursors.Clear();
        Blocks = null;
        IsLoaded = false;
    }
}
