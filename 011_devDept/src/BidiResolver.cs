/*
 * Converts a string from logical order to visual order by running the bidirectional algorithm over
 * per-character class bytes. Shape drives a fixed sequence of steps: it classifies each char,
 * pairs isolate initiators with their PDIs, assigns explicit embedding levels with a scope stack,
 * and groups level runs into isolating run sequences. Each sequence is a BidiRun holding copies of
 * its characters' types, and the weak, neutral and implicit rules then work on that copy. The
 * results are scattered back into the shared type and level arrays. Finally, each line's levels
 * are turned into a permutation of indices that reverses runs from the highest level down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

/// <summary>
/// Reorders logically ordered text to visually ordered text according to the Unicode bidirectional algorithm.
/// </summary>
internal static class BidiResolver
{
    /// <summary>
    /// Returns the text in visual order.
    /// </summary>
    /// <param name="text">Text in logical order</param>
    /// <param name="rightToLeft">True if the paragraph direction is right to left</param>
    /// <param name="lineBreaks">Positions of the line ends, null for a single line</param>
    /// <returns>Reordered text</returns>
    public static string Shape(string text, bool rightToLeft, int[] lineBreaks)
    {
        // The arrays hold one entry per UTF-16 code unit, so a surrogate pair is handled as two
        // characters.
        int textLength = text.Length;
        // Classes are stored as bytes and cast to BidiClass wherever they are read.
        byte[] auchTypes = new byte[text.Length];
        byte[] auchBidiLevels = new byte[text.Length];

        // ClassifyCharacters allocates a new array and hands it back through the ref parameter,
        // replacing the one created above.
        ClassifyCharacters(text, ref auchTypes);
        // The original classes are kept for the line-level whitespace rules.
        byte[] initialTypes = (byte[])auchTypes.Clone();

        int[] matchingPdi;
        int[] matchingIsolateInitiator;
        // Isolate pairing must come before the explicit levels, because FSI direction detection
        // and the joining of runs across isolates both look up these two maps.
        MatchIsolates(auchTypes, out matchingPdi, out matchingIsolateInitiator);

        // The paragraph level is 1 for right to left and 0 for left to right; it is the base of
        // every level computed afterwards.
        byte defaultEmbeddingLevel = (byte)(rightToLeft ? 1 : 0);

        // Every slot starts at the paragraph level. Explicit embedding codes and PDFs never get
        // their level assigned in ResolveExplicitLevels, so they keep this value.
        Fill(ref auchBidiLevels, defaultEmbeddingLevel);
        ResolveExplicitLevels(defaultEmbeddingLevel, auchTypes, ref auchBidiLevels, matchingPdi);
        // This has to run after ResolveExplicitLevels, which still needs to see the embedding and
        // override codes; afterwards those codes read as BN.
        RemoveExplicitCodes(ref auchTypes);

        List<List<int>> levelRuns = GetLevelRuns(auchBidiLevels);

        // This map lets a matching PDI position be translated into the level run that contains it.
        int[] runForCharacter = BuildRunIndexMap(levelRuns, textLength);

        // The whole list of sequences is built before any of them is resolved, so each BidiRun
        // copies its types before ApplyRunResults writes into auchTypes.
        foreach (BidiRun x in BuildIsolatingRunSequences(defaultEmbeddingLevel, auchTypes, auchBidiLevels, levelRuns, matchingIsolateInitiator, matchingPdi, runForCharacter))
        {
            // The order matters: the neutral rules read the EN, AN, L and R values left by the
            // weak rules, and the implicit levels read the result of both.
            ResolveWeakTypes(x);
            ResolveNeutralTypes(x);
            ResolveImplicitLevels(x);
            // The sequence's resolved types and levels are written back to their original text
            // positions through BidiRun.Indices.
            ApplyRunResults(x, ref auchTypes, ref auchBidiLevels);
        }

        // Line breaks are exclusive end positions. With null, the whole text is treated as one
        // line ending at its length.
        int[] indices = lineBreaks == null ? new int[] { auchTypes.Length } : lineBreaks;
        // The original classes are passed here while auchBidiLevels is changed in place by the
        // whitespace step. The result maps each visual position to a logical index.
        int[] order = GetReordering(defaultEmbeddingLevel, initialTypes, auchBidiLevels, indices);

        // Example: text "ab" with order {1,0} gives "ba".
        return ApplyReordering(text, order);
    }

    /// <summary>
    /// Looks up the class of each UTF-16 code unit in CharClassTable.CharClasses. The table must
    /// have an entry for every char value, up to 0xFFFF.
    /// </summary>
    private static void ClassifyCharacters(string text, ref byte[] auchBidiClasses)
    {
        auchBidiClasses = new byte[text.Length];

        for (int c = 0; c < text.Length; c++)
        {
            // The char's numeric value is used directly as the table index.
            int unicodeVal = System.Convert.ToInt32(text[c]);

            auchBidiClasses[c] = CharClassTable.CharClasses[unicodeVal];
        }
    }

    /// <summary>
    /// Finds the first strong type between the given positions, skipping isolated sequences.
    /// </summary>
    /// <returns>1 if the first strong type is right to left, otherwise 0</returns>
    private static byte ResolveFirstStrong(byte[] auchTypes, int[] matchingPdi, int start, int end)
    {
        // A start or end of -1 means the beginning or the end of the array.
        int iRdx = start != -1 ? start : 0;
        int iStopAt = end != -1 ? end : auchTypes.Length;
        for (int iDirRdx = iRdx; iDirRdx < iStopAt; iDirRdx++)
        {
            BidiClass type = (BidiClass)auchTypes[iDirRdx];
            if (type == BidiClass.L)
            {
                return 0;
            }

            if (type == BidiClass.R || type == BidiClass.AL)
            {
                return 1;
            }

            if (type == BidiClass.LRI || type == BidiClass.RLI || type == BidiClass.FSI)
            {
                // This jumps to the matching PDI, and the loop increment then resumes after it, so
                // text inside the isolate is not considered. An unmatched initiator maps to the
                // array length, which ends the scan.
                iDirRdx = matchingPdi[iDirRdx];
            }
        }

        // If no strong type is found, the result is 0, that is, left to right.
        return 0;
    }

    /// <summary>
    /// Assigns each character the level of the innermost open scope. Scopes are pushed by
    /// embeddings, overrides and isolates and popped by PDF and PDI. Characters under an override
    /// get their class replaced with L or R.
    /// </summary>
    private static void ResolveExplicitLevels(byte paragraphLevel, byte[] auchTypes, ref byte[] auchBidiLev, int[] matchingPdi)
    {
        // The capacity is only an initial size. The depth is bounded by the level cap of 125
        // checked below.
        Stack<BidiScope> levelRunStack = new Stack<BidiScope>(127 /* max explicit embedding level */);

        BidiScope initialScope = default(BidiScope);
        initialScope.Level = paragraphLevel;
        // ON in Override means that no directional override is active.
        initialScope.Override = (byte)BidiClass.ON;
        initialScope.IsIsolate = false;

        levelRunStack.Push(initialScope);

        // These counters track initiators that could not be pushed, and how many isolate scopes
        // are currently open, so that later PDF and PDI characters pop the right scopes.
        int overflowIsolateCount = 0;
        int overflowEmbeddingCount = 0;
        int validIsolateCount = 0;

        for (int iIdx = 0; iIdx < auchTypes.Length; iIdx++)
        {
            BidiClass type = (BidiClass)auchTypes[iIdx];

            switch (type)
            {
                case BidiClass.LRE:
                case BidiClass.LRO:
                case BidiClass.RLE:
                case BidiClass.RLO:
                case BidiClass.LRI:
                case BidiClass.RLI:
                case BidiClass.FSI:
                    {
                        // FSI counts as an isolate too; its direction is settled just below.
                        bool isIsolate = type == BidiClass.RLI || type == BidiClass.LRI || type == BidiClass.FSI;
                        if (isIsolate)
                        {
                            // An isolate initiator itself takes the level of the enclosing scope,
                            // before its own scope is pushed.
                            auchBidiLev[iIdx] = levelRunStack.Peek().Level;
                        }

                        if (type == BidiClass.FSI)
                        {
                            // The FSI's direction is taken from the first strong character between
                            // it and its matching PDI. An unmatched FSI scans to the end of the
                            // text.
                            type = ResolveFirstStrong(auchTypes, matchingPdi, iIdx + 1, matchingPdi[iIdx]) == 1 ? BidiClass.RLI : BidiClass.LRI;
                        }

                        byte cntNewLevel;

                        if (type == BidiClass.RLE || type == BidiClass.RLO || type == BidiClass.RLI)
                        {
                            // For example, from level 0 the new level is 1, and from level 1 it is
                            // 3.
                            cntNewLevel = (byte)LeastGreaterOdd(levelRunStack.Peek().Level);
                        }
                        else
                        {
                            // For example, from level 0 the new level is 2, and from level 1 it is
                            // 2.
                            cntNewLevel = (byte)LeastGreaterEven(levelRunStack.Peek().Level);
                        }

                        // A push happens only while the new level stays at most 125 and nothing is
                        // overflowing. Otherwise the initiator is counted as an overflow instead
                        // of being pushed.
                        if (cntNewLevel <= 125 && overflowIsolateCount == 0 && overflowEmbeddingCount == 0)
                        {
                            if (isIsolate)
                            {
                                validIsolateCount++;
                            }

                            BidiScope elem = default(BidiScope);
                            elem.Level = cntNewLevel;
                            // RLO forces R and LRO forces L; embeddings and isolates carry ON, so
                            // they do not override.
                            elem.Override = type == BidiClass.RLO ? (byte)BidiClass.R : type == BidiClass.LRO ? (byte)BidiClass.L : (byte)BidiClass.ON;
                            elem.IsIsolate = isIsolate;
                            levelRunStack.Push(elem);
                            continue;
                        }

                        // The overflow counter is incremented only when no isolate overflow is
                        // pending.
                        if (overflowIsolateCount == 0)
                        {
                            overflowEmbeddingCount++;
                        }

                        continue;
                    }
                // A PDI with no valid open isolate leaves the stack as it is, but it still
                // receives the current level below.
                case BidiClass.PDI:
                    if (overflowIsolateCount > 0)
                    {
                        overflowIsolateCount--;
                    }
                    else if (validIsolateCount != 0)
                    {
                        overflowEmbeddingCount = 0;
                        // This pops any embedding scopes left open inside the isolate, then the
                        // isolate scope itself, so an unclosed embedding cannot leak past the PDI.
                        while (!levelRunStack.Peek().IsIsolate)
                        {
                            levelRunStack.Pop();
                        }

                        levelRunStack.Pop();
                        validIsolateCount--;
                    }

                    auchBidiLev[iIdx] = levelRunStack.Peek().Level;
                    continue;
                case BidiClass.PDF:
                    if (overflowIsolateCount > 0)
                    {
                        continue;
                    }

                    if (overflowEmbeddingCount > 0)
                    {
                        overflowEmbeddingCount--;
                        continue;
                    }

                    // A PDF never closes an isolate scope or the initial scope.
                    if (levelRunStack.Peek().IsIsolate || levelRunStack.Count <= 1)
                    {
                        continue;
                    }

                    levelRunStack.Pop();
                    continue;
                // A paragraph separator resets all state, so each paragraph starts again from the
                // initial scope.
                case BidiClass.B:
                    overflowEmbeddingCount = 0;
                    overflowIsolateCount = 0;
                    validIsolateCount = 0;
                    levelRunStack.Clear();
                    levelRunStack.Push(initialScope);

                    auchBidiLev[iIdx] = paragraphLevel;
                    continue;
            }

            // The explicit codes handled above skip this step through continue, so only the other
            // characters reach it.
            auchBidiLev[iIdx] = levelRunStack.Peek().Level;

            /* apply the directional override that is currently active */
            if (levelRunStack.Peek().Override != (byte)BidiClass.ON)
            {
                auchTypes[iIdx] = levelRunStack.Peek().Override;
            }
        }
    }

    /// <summary>
    /// Applies the weak-type rules W1 to W7 in place on the run's Types, one full pass per rule.
    /// Each pass sees the results of the passes before it.
    /// </summary>
    private static void ResolveWeakTypes(this BidiRun x)
    {
        /* RULE W1: Changes all NSMs. */
        for (int cursor = 0; cursor < x.Length; cursor++)
        {
            byte crtType = x.Types[cursor];
            // The left neighbour is already resolved, because the pass goes left to right. So a
            // chain such as "R NSM NSM" becomes R R R. At the start of the run, StartType stands
            // in for the neighbour.
            BidiClass currLeftCrtType = (BidiClass)(cursor == 0 ? (byte)x.StartType : x.Types[cursor - 1]);

            if (crtType == (byte)BidiClass.NSM)
            {
                bool afterIsolate = currLeftCrtType == BidiClass.LRI || currLeftCrtType == BidiClass.RLI || currLeftCrtType == BidiClass.FSI || currLeftCrtType == BidiClass.PDI;
                x.Types[cursor] = (byte)(afterIsolate ? BidiClass.ON : currLeftCrtType);
            }
        }

        /* RULE W2: Search backwards from each EN to the first strong type, change EN to AN if it's AL */
        for (int cursor2 = 0; cursor2 < x.Length; cursor2++)
        {
            if (x.Types[cursor2] == (byte)BidiClass.EN)
            {
                // The search stops at the nearest L, R or AL. If none is found, the EN stays EN.
                for (int loop = cursor2 - 1; loop >= 0; loop--)
                {
                    BidiClass ucOldType = (BidiClass)x.Types[loop];

                    if (ucOldType == BidiClass.R || ucOldType == BidiClass.AL || ucOldType == BidiClass.L)
                    {
                        if (ucOldType == BidiClass.AL)
                        {
                            x.Types[cursor2] = (byte)BidiClass.AN;
                        }
                        break;
                    }
                }
            }
        }

        /* RULE W3: change ALs to R */
        for (int cursor = 0; cursor < x.Length; cursor++)
        {
            if (x.Types[cursor] == (byte)BidiClass.AL)
            {
                x.Types[cursor] = (byte)BidiClass.R;
            }
        }

        /* RULE W4: a single ES between 2 ENs or a single CS between 2 ENs or 2 ANs */
        for (int cursor = 1; cursor < x.Length - 1; cursor++)
        {
            BidiClass crtType = (BidiClass)x.Types[cursor];
            BidiClass currLeftCrtType = (BidiClass)x.Types[cursor - 1];
            BidiClass currRightCrtType = (BidiClass)x.Types[cursor + 1];

            if (crtType == BidiClass.ES && currLeftCrtType == BidiClass.EN && currRightCrtType == BidiClass.EN)
            {
                x.Types[cursor] = (byte)BidiClass.EN;
            }
            else if (crtType == BidiClass.CS)
            {
                // For example, EN CS EN becomes EN EN EN, and AN CS AN becomes AN AN AN. A mixed
                // pair leaves the CS for W6.
                if (currLeftCrtType == BidiClass.EN && currRightCrtType == BidiClass.EN || currLeftCrtType == BidiClass.AN && currRightCrtType == BidiClass.AN)
                    x.Types[cursor] = (byte)currLeftCrtType;
            }
        }

        /* RULE W5: a sequence of ETs adjacent to ENs changes all ETs to EN */
        BidiClass[] terminators = new BidiClass[] { BidiClass.ET };
        // The run limit is the first non-ET position. An ET sequence touching EN on either side
        // becomes all EN, so "ET ET EN" gives three ENs.
        for (int cursor = 0; cursor < x.Length; cursor++)
        {
            if (x.Types[cursor] == (byte)BidiClass.ET)
            {
                int runStart = cursor;
                int runLimit = FindRunLimit(x, runStart, x.Length, terminators);
                // At the run edges, StartType and EndType come from TypeForLevel, which yields
                // only L or R, so an edge never counts as EN.
                BidiClass adjacentType = runStart > 0 ? (BidiClass)x.Types[runStart - 1] : x.StartType;
                if (adjacentType != BidiClass.EN)
                {
                    adjacentType = runLimit < x.Length ? (BidiClass)x.Types[runLimit] : x.EndType;
                }

                if (adjacentType == BidiClass.EN)
                {
                    SetTypes(x, runStart, runLimit, BidiClass.EN);
                }

                // Setting the cursor to the limit makes the loop increment skip the first non-ET
                // character after the sequence.
                cursor = runLimit;
            }
        }

        /* RULE W6: otherwise change separators and terminators to neutral */
        for (int cursor = 0; cursor < x.Length; cursor++)
        {
            BidiClass crtType = (BidiClass)x.Types[cursor];
            if (crtType == BidiClass.ET || crtType == BidiClass.ES || crtType == BidiClass.CS)
            {
                x.Types[cursor] = (byte)BidiClass.ON;
            }
        }

        /* RULE W7: change EN to L if the first strong type to the left is L */
        for (int cursor = 0; cursor < x.Length; cursor++)
        {
            if (x.Types[cursor] == (byte)BidiClass.EN)
            {
                // With no strong character to the left, the run's StartType decides. For example,
                // in a run that starts with L, a leading EN becomes L.
                BidiClass previousStrongType = x.StartType;
                for (int loop = cursor - 1; loop >= 0; loop--)
                {
                    BidiClass itemLoop = (BidiClass)x.Types[loop];

                    if (itemLoop == BidiClass.R || itemLoop == BidiClass.L || itemLoop == BidiClass.AL)
                    {
                        previousStrongType = itemLoop;
                        break;
                    }
                }
                if (previousStrongType == BidiClass.L)
                    x.Types[cursor] = (byte)BidiClass.L;
            }
        }
    }

    /// <summary>
    /// Resolves each maximal sequence of neutral and isolate classes from its two neighbours. If
    /// both sides agree, the sequence takes that direction. Otherwise it takes the direction of the
    /// run's embedding level.
    /// </summary>
    private static void ResolveNeutralTypes(this BidiRun x)
    {
        BidiClass[] pRdx = new BidiClass[] { BidiClass.B, BidiClass.S, BidiClass.WS, BidiClass.ON, BidiClass.LRI, BidiClass.RLI, BidiClass.FSI, BidiClass.PDI };

        for (int cursor = 0; cursor < x.Length; cursor++)
        {
            BidiClass sType_PrRdx = (BidiClass)x.Types[cursor];
            if (sType_PrRdx == BidiClass.B || sType_PrRdx == BidiClass.S || sType_PrRdx == BidiClass.WS || sType_PrRdx == BidiClass.ON || sType_PrRdx == BidiClass.LRI || sType_PrRdx == BidiClass.RLI || sType_PrRdx == BidiClass.FSI || sType_PrRdx == BidiClass.PDI)
            {
                BidiClass type_PrRdx;
                BidiClass rPos;
                int loop = cursor;
                // endRun is the first position after the neutral sequence, or the run length if
                // the sequence reaches the end.
                int endRun = FindRunLimit(x, loop, x.Length, pRdx);
                if (loop == 0)
                {
                    type_PrRdx = x.StartType;
                }
                else
                {
                    type_PrRdx = (BidiClass)x.Types[loop - 1];
                    // Numbers count as R on both sides, so "R ON EN" resolves the ON to R.
                    if (type_PrRdx == BidiClass.AN || type_PrRdx == BidiClass.EN)
                    {
                        type_PrRdx = BidiClass.R;
                    }
                }
                if (endRun == x.Length)
                {
                    rPos = x.EndType;
                }
                else
                {
                    rPos = (BidiClass)x.Types[endRun];
                    if (rPos == BidiClass.AN || rPos == BidiClass.EN)
                    {
                        rPos = BidiClass.R;
                    }
                }
                // For example, "L WS L" gives L, while "L WS R" in a run at level 0 gives L from
                // TypeForLevel.
                if (type_PrRdx == rPos)
                {
                    SetTypes(x, loop, endRun, type_PrRdx);
                }
                else
                {
                    BidiClass sType_PrRdxDev = TypeForLevel(x.Level);
                    SetTypes(x, loop, endRun, sType_PrRdxDev);
                }
                // Resuming at endRun skips the sequence that was just set; the loop increment then
                // also passes the strong character at endRun.
                cursor = endRun;
            }
        }
    }

    /// <summary>
    /// Raises each character's level above the run level Level according to its resolved type. The
    /// result goes into a new Levels array, which ApplyRunResults reads.
    /// </summary>
    private static void ResolveImplicitLevels(this BidiRun x)
    {
        byte highestLevelInRun = x.Level;
        x.Levels = new byte[x.Length];
        Fill(ref x.Levels, x.Level);
        for (int i = 0; i < x.Length; i++)
        {
            BidiClass unicodeNum = (BidiClass)x.Types[i];

            // At an even level, R goes up by one and numbers go up by two. For example, from level
            // 0, R becomes 1 and EN becomes 2.
            if (!IsOdd(highestLevelInRun))
            {
                if (unicodeNum == BidiClass.R)
                {
                    x.Levels[i] += 1;
                }
                else if (unicodeNum == BidiClass.AN || unicodeNum == BidiClass.EN)
                {
                    x.Levels[i] += 2;
                }
            }
            else
            {
                // At an odd level, L and numbers go up by one. For example, from level 1, L
                // becomes 2.
                if (unicodeNum == BidiClass.L || unicodeNum == BidiClass.AN || unicodeNum == BidiClass.EN)
                {
                    x.Levels[i] += 1;
                }
            }
        }
    }

    private static void ApplyRunResults(this BidiRun x, ref byte[] auchBidiReorderedCharTypes, ref byte[] auchBidiReorderedCharLevels)
    {
        for (int i = 0; i < x.Length; i++)
        {
            int cursorRef = x.Indices[i];
            auchBidiReorderedCharTypes[cursorRef] = x.Types[i];
            auchBidiReorderedCharLevels[cursorRef] = x.Levels[i];
        }
    }

    /// <summary>
    /// The whitespace step changes auchBidiLev in place before the per-line reordering reads it.
    /// </summary>
    private static int[] GetReordering(byte paragraphLevel, byte[] auchTypes, byte[] auchBidiLev, int[] lineBreaks)
    {
        return ComputeMultilineReordering(ResolveWhitespaceLevels(paragraphLevel, auchTypes, auchBidiLev, lineBreaks), lineBreaks);
    }

    /// <summary>
    /// Builds two maps for the isolates. The forward map gives an initiator's matching PDI, or the
    /// text length when there is none, and -1 for other characters. The backward map gives a PDI's
    /// initiator, or -1.
    /// </summary>
    private static void MatchIsolates(byte[] auchTypes, out int[] matchingPdi, out int[] matchingIsolateInitiator)
    {
        int iIdx;
        int matchIdx;

        int[] paired_context_forward = new int[auchTypes.Length];
        BidiClass type;
        int[] paired_context_backward = new int[auchTypes.Length];
        for (iIdx = 0; iIdx < auchTypes.Length; iIdx++)
        {
            paired_context_backward[iIdx] = -1;
        }
        /* identify the matching pairs */
        for (iIdx = 0; iIdx < auchTypes.Length; iIdx++)
        {
            BidiClass initiator = (BidiClass)auchTypes[iIdx];

            if (initiator == BidiClass.LRI || initiator == BidiClass.RLI || initiator == BidiClass.FSI)
            {
                // Nested initiators raise the nesting count, so only the PDI that brings it back
                // to 0 matches. For "RLI LRI PDI PDI" at 0 to 3, position 0 pairs with 3 and
                // position 1 pairs with 2.
                int nestLevel = 1;
                bool labIsolatePair = false;

                for (matchIdx = iIdx + 1; matchIdx < auchTypes.Length; matchIdx++)
                {
                    type = (BidiClass)auchTypes[matchIdx];

                    if (type == BidiClass.LRI || type == BidiClass.RLI || type == BidiClass.FSI)
                    {
                        nestLevel += 1;
                    }
                    else if (type == BidiClass.PDI)
                    {
                        nestLevel -= 1;

                        if (nestLevel == 0)
                        {
                            labIsolatePair = true;
                            paired_context_forward[iIdx] = matchIdx;
                            paired_context_backward[matchIdx] = iIdx;
                            break;
                        }
                    }
                }

                /* Didn't match an explicit pair */
                if (!labIsolatePair)
                {
                    paired_context_forward[iIdx] = auchTypes.Length; // 1 more than last index
                }
            }
            else
            {
                paired_context_forward[iIdx] = -1;
                if (initiator != BidiClass.PDI)
                {
                    paired_context_backward[iIdx] = -1;
                }
            }
        }

        matchingPdi = paired_context_forward;
        matchingIsolateInitiator = paired_context_backward;
    }

    /// <summary>
    /// Turns the embedding and override codes into BN in place, so the later rules treat them as
    /// boundary neutrals.
    /// </summary>
    private static void RemoveExplicitCodes(ref byte[] little_array)
    {
        /* X9 for embeddings and directional overrides */
        for (int auxy = 0; auxy < little_array.Length; auxy++)
        {
            BidiClass crtunicode = (BidiClass)little_array[auxy];
            switch (crtunicode)
            {
                case BidiClass.LRE:
                case BidiClass.RLE:
                case BidiClass.LRO:
                case BidiClass.RLO:
                    little_array[auxy] = (byte)BidiClass.BN;
                    break;
            }
        }
    }

    /// <summary>
    /// Splits the text into runs of characters having the same level.
    /// </summary>
    private static List<List<int>> GetLevelRuns(byte[] little_array)
    {
        // Characters are grouped into maximal stretches of equal level, each stretch listed by
        // text index. For example, levels {0,0,1,0} give [[0,1],[2],[3]]. Empty text gives an
        // empty list.
        List<int> auxdprovisionalloc = new List<int>();
        List<List<int>> finaldestloc = new List<List<int>>();
        // The start value of -1 matches no level, so the first character always opens a run.
        sbyte prevBidiLevel = -1;
        for (int cnt = 0; cnt < little_array.Length; cnt++)
        {
            if (little_array[cnt] != prevBidiLevel)
            {
                if (prevBidiLevel >= 0)
                {
                    finaldestloc.Add(auxdprovisionalloc);
                    auxdprovisionalloc = new List<int>();
                }
                prevBidiLevel = (sbyte)little_array[cnt];
            }
            auxdprovisionalloc.Add(cnt);
        }
        if (auxdprovisionalloc.Count > 0)
        {
            finaldestloc.Add(auxdprovisionalloc);
        }
        return finaldestloc;
    }

    /// <summary>
    /// Returns, for each text position, the index of the level run that holds it.
    /// </summary>
    private static int[] BuildRunIndexMap(List<List<int>> finaldestloc, int cwindowLeft)
    {
        int[] unicodebidiLev = new int[cwindowLeft];
        for (int i = 0; i < finaldestloc.Count; ++i)
        {
            for (int j = 0; j < finaldestloc[i].Count; ++j)
            {
                int idx = finaldestloc[i][j];
                unicodebidiLev[idx] = i;
            }
        }
        return unicodebidiLev;
    }

    /// <summary>
    /// Chains level runs into isolating run sequences. A run that ends with an isolate initiator is
    /// joined by the run holding its matching PDI, and so on while that run also ends with an
    /// initiator.
    /// </summary>
    private static List<BidiRun> BuildIsolatingRunSequences(byte paragraphLevel, byte[] auchTypes, byte[] auchBidiLev, List<List<int>> finaldestloc, int[] matchingIsolateInitiator, int[] matchingPdi, int[] runForCharacter)
    {
        List<int> M;
        BidiClass crtTypeAaaWorker;

        List<BidiRun> cumulative_res = new List<BidiRun>(finaldestloc.Count);
        foreach (List<int> prRdx in finaldestloc)
        {
            int firstReferenceChar = prRdx[0];
            // A run that starts with a matched PDI is skipped, because it is already appended to
            // the sequence of its initiator. This keeps each character in exactly one sequence.
            if (auchTypes[firstReferenceChar] != (byte)BidiClass.PDI || matchingIsolateInitiator[firstReferenceChar] == -1)
            {
                M = new List<int>(prRdx);

                int lastReferenceChar = M[M.Count - 1];

                crtTypeAaaWorker = (BidiClass)auchTypes[lastReferenceChar];

                bool bool_isolate_joiner = crtTypeAaaWorker == BidiClass.RLI || crtTypeAaaWorker == BidiClass.LRI || crtTypeAaaWorker == BidiClass.FSI;

                int matchingChar = matchingPdi[lastReferenceChar];

                // An initiator without a matching PDI maps to the text length, which stops the
                // chaining.
                while (bool_isolate_joiner && matchingChar != auchTypes.Length)
                {
                    int runIndex = runForCharacter[matchingChar];

                    List<int> merge_run = finaldestloc[runIndex];

                    M.AddRange(merge_run);

                    lastReferenceChar = merge_run[merge_run.Count - 1];
                    crtTypeAaaWorker = (BidiClass)auchTypes[lastReferenceChar];
                    bool_isolate_joiner = crtTypeAaaWorker == BidiClass.RLI || crtTypeAaaWorker == BidiClass.LRI || crtTypeAaaWorker == BidiClass.FSI;
                    matchingChar = matchingPdi[lastReferenceChar];
                }

                cumulative_res.Add(new BidiRun(paragraphLevel, M, auchTypes, auchBidiLev));
            }
        }

        return cumulative_res;
    }

    /// <summary>
    /// Copies the run's types and derives its boundary types. The previous character in the text,
    /// or the paragraph level at the start, is compared with the run level, and the higher of the
    /// two picks L or R. For example, run level 1 after a level-2 character gives StartType L.
    /// </summary>
    private static void InitializeRun(this BidiRun x, byte paragraphLevel, List<int> aCharListRef, byte[] auchTypes, byte[] auchBidiLev)
    {
        x.Length = aCharListRef.Count;
        x.Indices = aCharListRef.ToArray();
        x.Types = new byte[aCharListRef.Count];
        for (int i = 0; i < x.Length; i++)
        {
            x.Types[i] = auchTypes[aCharListRef[i]];
        }

        // The run's level is read from its first character.
        byte runLevel = auchBidiLev[aCharListRef[0]];
        x.Level = runLevel;

        int previousChar = aCharListRef[0] - 1;
        byte previousLevel = previousChar >= 0 ? auchBidiLev[previousChar] : paragraphLevel;
        x.StartType = TypeForLevel(Math.Max(runLevel, previousLevel));

        BidiClass lastType = (BidiClass)x.Types[x.Length - 1];
        int lastChar = aCharListRef[x.Length - 1];
        byte lastLevel = auchBidiLev[lastChar];
        // The next level is that of the character after the last one, or the paragraph level at
        // text end or after a PDI.
        byte nextLevel = aCharListRef[x.Length - 1] + 1 < auchTypes.Length && lastType != BidiClass.PDI ? auchBidiLev[lastChar + 1] : paragraphLevel;
        // For example, a last level of 1 and a next level of 0 give EndType R.
        x.EndType = TypeForLevel(Math.Max(lastLevel, nextLevel));
    }

    private static void Fill(ref byte[] values, byte value)
    {
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = value;
        }
    }

    /// <summary>
    /// Returns the first index from index onwards whose type is not in validSet, or limit if every
    /// type up to limit is in the set.
    /// </summary>
    private static int FindRunLimit(this BidiRun x, int index, int limit, BidiClass[] validSet)
    {
        while (index < limit)
        {
            BidiClass type = (BidiClass)x.Types[index];
            bool found = false;
            for (int i = 0; i < validSet.Length; i++)
            {
                if (type == validSet[i])
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                return index;
            }

            index++;
        }
        return limit;
    }

    /// <summary>
    /// Sets the types in the half-open range from start up to, but not including, limit.
    /// </summary>
    private static void SetTypes(this BidiRun x, int start, int limit, BidiClass newType)
    {
        for (int i = start; i < limit; i++)
        {
            x.Types[i] = (byte)newType;
        }
    }

    private static int LeastGreaterOdd(int level)
    {
        if (!IsOdd(level))
        {
            return level + 1;
        }
        return level + 2;
    }

    private static int LeastGreaterEven(int level)
    {
        if (IsOdd(level))
        {
            return level + 1;
        }
        return level + 2;
    }

    private static bool IsOdd(int level)
    {
        return (level & 1) != 0;
    }

    /// <summary>
    /// Odd levels are right to left and map to R; even levels map to L.
    /// </summary>
    private static BidiClass TypeForLevel(byte level)
    {
        if ((level & 1) != 0)
        {
            return BidiClass.R;
        }
        return BidiClass.L;
    }

    /// <summary>
    /// Resets the levels of separators and of the isolate initiators preceding them and the line ends.
    /// </summary>
    private static byte[] ResolveWhitespaceLevels(byte paragraphLevel, byte[] auchTypes, byte[] auchBidiLev, int[] lineBreaks)
    {
        // The result is the same array as auchBidiLev, not a copy, so the caller's levels are
        // changed too.
        byte[] result = auchBidiLev;
        BidiClass type;
        for (int i = 0; i < result.Length; i++)
        {
            type = (BidiClass)auchTypes[i];
            if (type == BidiClass.S || type == BidiClass.B)
            {
                result[i] = paragraphLevel;
            }

            // For every position, the unbroken chain of isolate initiators directly before it is
            // reset to the paragraph level.
            for (int j = i - 1; j >= 0; j--)
            {
                type = (BidiClass)auchTypes[j];
                if (type != BidiClass.LRI && type != BidiClass.RLI && type != BidiClass.FSI)
                {
                    break;
                }
                result[j] = paragraphLevel;
            }
        }

        int start = 0;
        for (int line = 0; line < lineBreaks.Length; line++)
        {
            int limit = lineBreaks[line];
            // Trailing isolate initiators at the end of each line are also reset to the paragraph
            // level.
            for (int j = limit - 1; j >= start; j--)
            {
                type = (BidiClass)auchTypes[j];
                if (type != BidiClass.LRI && type != BidiClass.RLI && type != BidiClass.FSI)
                {
                    break;
                }
                result[j] = paragraphLevel;
            }
            start = limit;
        }
        return result;
    }

    /// <summary>
    /// Each line is reordered on its own and its local indices are shifted back by the line start.
    /// Breaks must ascend, and only positions before the last break receive an entry.
    /// </summary>
    private static int[] ComputeMultilineReordering(byte[] levels, int[] lineBreaks)
    {
        int[] result = new int[levels.Length];
        int start = 0;
        for (int line = 0; line < lineBreaks.Length; line++)
        {
            int limit = lineBreaks[line];
            byte[] lineLevels = new byte[limit - start];
            Array.Copy(levels, start, lineLevels, 0, lineLevels.Length);
            int[] lineOrder = ComputeReordering(lineLevels);
            for (int i = 0; i < lineOrder.Length; i++)
            {
                result[start + i] = lineOrder[i] + start;
            }
            start = limit;
        }
        return result;
    }

    /// <summary>
    /// Builds the visual order for one line. For each level from the highest down to the lowest odd
    /// level, it reverses every maximal stretch whose level is at least that level. With no odd
    /// level at all, the loop does not run and the order stays identical.
    /// </summary>
    private static int[] ComputeReordering(byte[] levels)
    {
        int lineLength = levels.Length;
        int[] result = new int[lineLength];
        for (int i = 0; i < lineLength; i++)
        {
            result[i] = i;
        }

        byte highestLevel = 0;
        byte lowestOddLevel = 127;
        foreach (byte level in levels)
        {
            if (level > highestLevel)
            {
                highestLevel = level;
            }
            if (IsOdd(level) && level < lowestOddLevel)
            {
                lowestOddLevel = level;
            }
        }

        // Example: levels {0,1,1,2,2,0}. Level 2 reverses positions 3 and 4, giving {0,1,2,4,3,5}.
        // Level 1 then reverses positions 1 to 4, giving {0,3,4,2,1,5}.
        for (int level = highestLevel; level >= lowestOddLevel; level--)
        {
            for (int i = 0; i < lineLength; i++)
            {
                if (levels[i] >= level)
                {
                    int start = i;
                    int limit = i + 1;
                    while (limit < lineLength && levels[limit] >= level)
                    {
                        limit++;
                    }

                    for (int j = start, k = limit - 1; j < k; j++, k--)
                    {
                        int temp = result[j];
                        result[j] = result[k];
                        result[k] = temp;
                    }

                    // The character at limit is below the current level, so the loop increment can
                    // safely skip it.
                    i = limit;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// order[i] is the logical index of the character shown at visual position i.
    /// </summary>
    private static string ApplyReordering(string text, int[] order)
    {
        StringBuilder messageText = new StringBuilder(text.Length);
        for (int i = 0; i < order.Length; i++)
        {
            messageText.Append(text[order[i]]);
        }
        return messageText.ToString();
    }

    /// <summary>
    /// One isolating run sequence. Indices are its positions in the text, Types is a working copy
    /// of their classes, Levels receives the implicit levels, and StartType and EndType are the L
    /// or R boundary types used at the edges.
    /// </summary>
    private sealed class BidiRun
    {
        public byte Level;
        public BidiClass StartType;
        public BidiClass EndType;

        public int Length;
        public int[] Indices;

        public byte[] Types;
        public byte[] Levels;

        public BidiRun(byte paragraphLevel, List<int> aCharListRef, byte[] auchTypes, byte[] auchBidiLev)
        {
            BidiResolver.InitializeRun(this, paragraphLevel, aCharListRef, auchTypes, auchBidiLev);
        }
    }

    /// <summary>
    /// One entry of the explicit scope stack: its level, the forced class (ON for none), and
    /// whether it was opened by an isolate. The DebuggerBrowsable attributes hide the fields from
    /// the debugger's variable windows.
    /// </summary>
    private struct BidiScope
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal byte Level;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal byte Override;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal bool IsIsolate;
    }
}
