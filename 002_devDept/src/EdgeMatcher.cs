/// <summary>
/// Checks whether a PDF cross-reference offset really points at a cross-reference table or stream
/// and, when it does not, picks a nearby replacement offset from a scan of the file. Align makes
/// the decision, and Recover and FindCandidate supply the fallback. The fallback scans the reader
/// once into two offset lists and caches both lists in fields. It removes each offset it hands out,
/// so repeated recoveries on the same instance return different candidates. Recovery outcomes are
/// reported through the logger.
/// </summary>
internal sealed class EdgeMatcher
{
    private readonly ILogger logger;

    /// <summary>
    /// Null until the first recovery, then reused. Entries are removed as they are returned as
    /// candidates.
    /// </summary>
    private System.Collections.Generic.List<long> objectOffsets;

    /// <summary>
    /// Has the same lifetime and removal rule as objectOffsets.
    /// </summary>
    private System.Collections.Generic.List<long> xrefOffsets;

    public EdgeMatcher(ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Both scans begin at this fixed offset rather than at zero.
    /// </summary>
    private static readonly long StartOffset = 6L;

    /// <summary>
    /// With validate false, the offset is returned as given. Otherwise an offset at or past the end
    /// of the data is recovered, and an offset where the store reads the Xref operator is kept. A
    /// positive offset that starts a cross-reference stream object is kept, and any other positive
    /// offset is recovered. Zero and negative offsets that do not hold the operator give -1.
    /// </summary>
    public long Align(long offset, IBinaryStore store, IStreamReader reader, bool validate)
    {
        if (!validate)
        {
            return offset;
        }

        if (offset >= reader.GetLength())
        {
            return Recover(offset, store, reader);
        }

        store.SetPosition(offset);
        store.IsValid();
        if (ReferenceEquals(store.GetHolder(), OperatorToken.Xref))
        {
            return offset;
        }

        if (offset > 0L)
        {
            if (IsXrefStreamAt(offset, store, true))
            {
                return offset;
            }

            return Recover(offset, store, reader);
        }

        return -1L;
    }

    private long Recover(long offset, IBinaryStore store, IStreamReader reader)
    {
        // A negative offset ends recovery at once with a warning and the result 0.
        if (offset < 0L)
        {
            logger.LogWarning(string.Format(StringTable.GetString(-909079431), offset));
            return 0L;
        }

        // A candidate found by the scan is logged and returned. When there is none, 0 is returned
        // with a warning, so 0 means both "no candidate" and "bad offset".
        long candidate = FindCandidate(offset, store, reader);
        if (candidate > -1L)
        {
            logger.LogInfo(string.Format(StringTable.GetString(-909079376), offset, candidate));
            return candidate;
        }

        logger.LogWarning(string.Format(StringTable.GetString(-909079297), offset));
        return 0L;
    }

    private long FindCandidate(long offset, IBinaryStore store, IStreamReader reader)
    {
        long result = -1L;
        long nearestObject = -1L;
        long nearestXref = -1L;
        // Both scans run only on the first call; later calls reuse the cached lists.
        ScanObjectOffsets(reader);
        ScanXrefOffsets(reader);

        if (objectOffsets != null)
        {
            nearestObject = FindClosest(objectOffsets, offset);
        }

        if (xrefOffsets != null)
        {
            nearestXref = FindClosest(xrefOffsets, offset);
        }

        // When both lists offer an offset, the closer one wins and a tie goes to the object
        // offset. For target 1000, object 990 and xref 1015, the distances 10 and 15 pick 990.
        if (nearestObject > -1L && nearestXref > -1L)
        {
            long xrefDistance = offset - nearestXref;
            long objectDistance = offset - nearestObject;
            if (System.Math.Abs(objectDistance) > System.Math.Abs(xrefDistance))
            {
                result = nearestXref;
                // Removing the chosen offset makes the next recovery fall back to the next-nearest
                // entry instead of repeating this one.
                xrefOffsets.Remove(nearestXref);
            }
            else
            {
                result = nearestObject;
                objectOffsets.Remove(nearestObject);
            }
        }
        else if (nearestObject > -1L)
        {
            result = nearestObject;
            objectOffsets.Remove(nearestObject);
        }
        else if (nearestXref > -1L)
        {
            result = nearestXref;
            xrefOffsets.Remove(nearestXref);
        }

        return result;
    }

    private void ScanObjectOffsets(IStreamReader reader)
    {
        if (objectOffsets != null)
        {
            return;
        }

        objectOffsets = new System.Collections.Generic.List<long>();
        // The reader position is saved here and restored at the end, so the scan leaves the
        // caller's position unchanged.
        long savedPosition = reader.GetPosition();
        reader.Seek(StartOffset);

        while (reader.CanSeek() && !reader.CanRead())
        {
            if (CharUtil.MatchToken(reader, StringTable.GetString(-909079720)))
            {
                // A match is recorded at the position reported after MatchToken, but only when the
                // byte just before that position is a separator. The reader then moves four bytes
                // past that position.
                long position = reader.GetPosition();
                reader.Seek(position - 1L);
                if (CharUtil.IsSeparator(reader.ReadByte()))
                {
                    objectOffsets.Add(position);
                }

                reader.Seek(position + 4L);
            }
        }

        reader.Seek(savedPosition);
    }

    private void ScanXrefOffsets(IStreamReader reader)
    {
        if (xrefOffsets != null)
        {
            return;
        }

        xrefOffsets = new System.Collections.Generic.List<long>();
        long savedPosition = reader.GetPosition();
        reader.Seek(StartOffset);

        string marker = StringTable.GetString(-909079357);
        long probe;
        int step;
        long found;
        int attempt;
        int digitCount;
        long position;
        bool done;

        while (reader.CanSeek() && !reader.CanRead())
        {
            if (CharUtil.MatchToken(reader, StringTable.GetString(-909079720)))
            {
                found = -1L;
                position = reader.GetPosition();
                done = false;
                // For each token match, the scan looks back for the marker in windows of ten
                // bytes. Step 1 starts at position - 10 and step 39 at position - 390, and each
                // window tries ten consecutive start bytes. The first marker found ends the
                // search, whether or not digits precede it.
                for (step = 1; step < 40; step++)
                {
                    if (done)
                    {
                        break;
                    }

                    probe = position - step * 10;
                    // Probe positions at or before 0 are skipped, so the backward search is
                    // shorter near the start of the data.
                    if (probe > 0L)
                    {
                        reader.Seek(probe);
                        for (attempt = 0; attempt < 10; attempt++)
                        {
                            if (CharUtil.MatchToken(reader, marker))
                            {
                                long cursor = probe - 1L;
                                reader.Seek(cursor);
                                byte? peeked = reader.PeekByte();
                                // A marker counts only when it is preceded by a digit, then
                                // whitespace, then at least one more digit found scanning back
                                // toward StartOffset. The position the reader reports after that
                                // backward digit scan is what gets recorded.
                                if (peeked.HasValue && CharUtil.IsDigit(peeked.Value))
                                {
                                    cursor--;
                                    reader.Seek(cursor);
                                    if (CharUtil.IsWhitespace(reader.ReadByte()))
                                    {
                                        digitCount = 0;
                                        cursor--;
                                        reader.Seek(cursor);
                                        while (cursor > StartOffset && CharUtil.IsDigit(reader.ReadByte()))
                                        {
                                            cursor--;
                                            reader.Seek(cursor);
                                            digitCount++;
                                        }

                                        if (digitCount > 0)
                                        {
                                            reader.CanSeek();
                                            found = reader.GetPosition();
                                        }
                                    }
                                }

                                done = true;
                                break;
                            }

                            probe++;
                            reader.CanSeek();
                        }
                    }
                }

                if (found > -1L)
                {
                    xrefOffsets.Add(found);
                }

                // The forward scan resumes five bytes past the token match position.
                reader.Seek(position + 5L);
            }
        }

        reader.Seek(savedPosition);
    }

    /// <summary>
    /// Returns the entry with the smallest absolute distance to target, the earliest such entry on
    /// ties, or -1 for an empty list.
    /// </summary>
    private static long FindClosest(System.Collections.Generic.List<long> offsets, long target)
    {
        long result = -1L;
        System.Nullable<long> bestDistance = default(long?);
        int bestIndex = -1;
        int count = offsets.Count;
        for (int index = 0; index < count; index++)
        {
            long distance = target - offsets[index];
            if (!bestDistance.HasValue || System.Math.Abs(bestDistance.Value) > System.Math.Abs(distance))
            {
                bestDistance = distance;
                bestIndex = index;
            }
        }

        if (bestIndex > -1)
        {
            result = offsets[bestIndex];
        }

        return result;
    }

    /// <summary>
    /// Parses an indirect object at offset: object number, generation, the obj operator, then a
    /// dictionary whose Type is XRef. When check is false or offset is 0, the result is true
    /// without reading anything. Any exception while reading is logged as a warning and gives
    /// false.
    /// </summary>
    private bool IsXrefStreamAt(long offset, IBinaryStore store, bool check)
    {
        if (!check || offset == 0L)
        {
            return true;
        }

        store.SetPosition(offset);

        ArgumentNode objectNumber;
        // When no object number can be read at offset, a warning showing the current holder is
        // logged and the result is false.
        if (store.TryGetHolder(out objectNumber))
            try
            {
                // A missing generation number is only logged; parsing continues with the operator.
                ArgumentNode generation;
                if (!store.TryGetHolder(out generation))
                    logger.LogInfo(string.Format(StringTable.GetString(-909081802), offset, objectNumber, generation));

                store.IsValid();
                // When the next token is not the obj operator, the store is moved back to offset
                // before false is returned.
                if (!ReferenceEquals(store.GetHolder(), OperatorToken.Obj))
                {
                    store.SetPosition(offset);
                    return false;
                }

                PdfDictionary dictionary;
                if (!store.TryGetHolder(out dictionary))
                    store.SetPosition(offset);

                Expression2 type;
                if (dictionary.TryGetValue3(PdfName.Type, out type) && PdfName.XRef.Equals(type))
                {
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                logger.LogWarning(StringTable.GetString(-909081758), ex);
            }
        else
            logger.LogWarning(string.Format(StringTable.GetString(-909081674), store.GetHolder()));

        return false;
    }
}
