/*
 * Turns a composite record's text into a list of child entity indices and one reference index,
 * then resolves those indices against the shared entity table. The resolved Element2 objects are
 * sorted into lists by type. ResolveState is a state machine. TEXTVERSION parses the text and
 * moves to IDENTIFIED. IDENTIFIED resolves the items and moves to PROCESSED only when at least one
 * child and the reference are found. PROCESSED just marks the record initialized. The constructor
 * makes one call, so resolving after a text parse needs a further call.
 */
using System;
using System.Collections.Generic;
using System.Collections;

internal sealed class CompositeRecord : Element2
{
    /// <summary>
    /// Child entity ids from the text form. Null until a TEXTVERSION parse runs, and the IDENTIFIED
    /// step reads it without a null check.
    /// </summary>
    internal List<Int32> ItemIndices;
    /// <summary>
    /// Stays -1 until parsed. After a parse, text that is not a number sets it to 0, not -1,
    /// because int.TryParse writes 0 on failure.
    /// </summary>
    internal Int32 ReferenceIndex;
    internal List<Element2> Children;
    internal Element2 Reference;

    /// <summary>
    /// Each typed list holds the subset of Children of that type. Each this* field keeps only the
    /// last match of its type from the latest resolve.
    /// </summary>
    internal List<ValueParser> FrameList;
    private ValueParser thisValueParser;

    internal List<ResolvedGroup> BlockList;
    private ResolvedGroup thisResolvedGroup;

    internal List<BoundaryEntry> GroupList;
    private BoundaryEntry thisBoundaryEntry;

    internal List<Binding> TextList;
    private Binding thisBinding;

    internal List<CoordinateFrame> TargetList;
    private CoordinateFrame thisCoordinateFrame;

    internal List<Element2> NodeList;

    internal CompositeRecord(Int32 keyIndex, String usage, String extension, Hashtable entityTable)
        : base(keyIndex, usage, extension, entityTable)
    {
        ItemIndices = null;
        ReferenceIndex = -1;
        Reference = null;
        Children = null;
        ResolveState();
    }

    internal override void ResolveState()
    {
        bInitialized = false;
        int childID, n;

        Element2 obj;

        // Takes the text between the first occurrences of two delimiters and splits it on
        // top-level commas. Each piece is trimmed and loses its first character before
        // int.TryParse, so a piece of one prefix character plus "12" adds 12. A piece that fails
        // to parse adds 0.
        if (state == ParseState.TEXTVERSION)
        {
            String str = strText;
            int indx = str.IndexOf(StringResolver.Lookup(966134208));
            int edx = str.IndexOf(StringResolver.Lookup(966134232));
            ItemIndices = new List<int>();
            String tmp = str.Substring(indx + 1, edx - indx - 1);
            String tmp2 = string.Empty;

            while (tmp.Length > 0)
            {
                ValueTextHelper.SplitTopLevelComma(ref tmp, ref tmp2);
                tmp2 = tmp2.Trim();
                tmp2 = tmp2.Remove(0, 1);
                int s1;
                int.TryParse(tmp2, out s1);
                ItemIndices.Add(s1);
            }

            // Drops the parsed list and its closing delimiter, then skips past the next delimiter.
            // The first top-level comma field after that becomes the reference index, with the
            // same trim and first-character removal.
            str = str.Remove(0, edx + 1);

            indx = str.IndexOf(StringResolver.Lookup(966162395));
            str = str.Remove(0, indx + 1);

            str = str.Trim();
            ValueTextHelper.SplitTopLevelComma(ref str, ref tmp2);
            tmp2 = tmp2.Trim();
            tmp2 = tmp2.Remove(0, 1);
            int.TryParse(tmp2, out ReferenceIndex);

            bInitialized = false;
            state = ParseState.IDENTIFIED;
            return;
        }

        if (state == ParseState.IDENTIFIED)
        {
            // The lists are rebuilt from scratch on every IDENTIFIED pass, so a retry after a
            // failed resolve does not duplicate entries.
            Children = new List<Element2>();
            FrameList = new List<ValueParser>();
            BlockList = new List<ResolvedGroup>();
            GroupList = new List<BoundaryEntry>();
            TextList = new List<Binding>();
            TargetList = new List<CoordinateFrame>();

            // Every resolved object goes into Children. The else-if order matters: an object
            // matching several of the five types lands only in the first matching list. Objects
            // matching none land in no typed list.
            for (n = 0; n < ItemIndices.Count; n++)
            {
                childID = ItemIndices[n];
                obj = _GetItem(childID, entityTable);
                Children.Add(obj);

                if (obj is ValueParser)
                {
                    thisValueParser = obj as ValueParser;
                    FrameList.Add(thisValueParser);
                }
                else if (obj is ResolvedGroup)
                {
                    thisResolvedGroup = obj as ResolvedGroup;
                    BlockList.Add(thisResolvedGroup);
                }
                else if (obj is BoundaryEntry)
                {
                    thisBoundaryEntry = obj as BoundaryEntry;
                    GroupList.Add(thisBoundaryEntry);
                }
                else if (obj is Binding)
                {
                    thisBinding = obj as Binding;
                    TextList.Add(thisBinding);
                }
                else if (obj is CoordinateFrame)
                {
                    thisCoordinateFrame = obj as CoordinateFrame;
                    TargetList.Add(thisCoordinateFrame);
                }
            }
            // NodeList is created empty here and nothing in this method fills it.
            NodeList = new List<Element2>();

            Reference = _GetItem(ReferenceIndex, entityTable);
            // If there are no children or the reference did not resolve, state stays IDENTIFIED
            // and bInitialized stays false. A later call then retries the whole resolve.
            if (Children.Count > 0 && Reference != null)
            {
                bInitialized = true;
                state = ParseState.PROCESSED;
                return;
            }
            return;
        }

        if (state == ParseState.PROCESSED)
        {
            bInitialized = true;
            return;
        }
    }
}
