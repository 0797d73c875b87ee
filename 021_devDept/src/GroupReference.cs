using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Parses a record that lists child references in parentheses followed by a single parent
/// reference, then links both to elements. ResolveState is called repeatedly and moves through lpr:
/// Initial parses lpv into childIndices and parentIndex, Linking resolves them through lqf with
/// lpx, and Complete only sets lpw. While linking, children are also sorted by type: ValueParser
/// items go to segments and BoundaryEntry items to arcs. The last item of each of these two types
/// and the last ResolvedGroup are kept in lastSegment, lastArc and lastPlane. The state reaches
/// Complete only when at least one child is listed and the parent resolves.
/// </summary>
internal sealed class GroupReference : Element2
{
    internal List<int> childIndices;
    internal int parentIndex;
    internal List<Element2> children;
    internal Element2 parent;
    internal ValueParser lastSegment;
    internal BoundaryEntry lastArc;
    internal ResolvedGroup lastPlane;
    internal List<ValueParser> segments;
    internal List<BoundaryEntry> arcs;

    internal GroupReference(int id, string name, string data, Hashtable parameters)
    : base(id, name, data, parameters)
    {
        childIndices = null;
        parentIndex = -1;
        children = null;
        parent = null;
        ResolveState();
    }

    internal override void ResolveState()
    {
        lpw = false;

        switch (lpr)
        {
            case ParseState.Initial:
                {
                    string s = lpv;

                    int open = s.IndexOf("(");
                    // Only the text between the first "(" and the first ")" is taken as the child
                    // list.
                    int close = s.IndexOf(")");

                    // Create a list with the indexes of the references
                    childIndices = new List<int>();

                    // get the reference list
                    string str = s.Substring(open + 1, close - open - 1);

                    // tmp will eventually be the ref ids
                    string tmp_match = string.Empty;
                    int tmp_ref = -1;
                    while (str.Length > 0)
                    {
                        // Get the item
                        ValueTextHelper.SplitTopLevelComma(ref str, ref tmp_match);

                        // trim whitespace
                        tmp_match = tmp_match.Trim();

                        // Remove the $
                        tmp_match = tmp_match.Remove(0, 1);

                        // On failure TryParse sets tmp_ref to 0, not to the -1 it started with, so
                        // an unreadable item is stored as 0.
                        int.TryParse(tmp_match, out tmp_ref);

                        // Add it to the list
                        childIndices.Add(tmp_ref);
                    }

                    // Drops the list and everything up to and including the next "$". The next
                    // top-level item, minus its first character, is then parsed as parentIndex,
                    // which becomes 0 if the parse fails.
                    s = s.Remove(0, (close + 1));
                    int idt = s.IndexOf("$");
                    s = s.Remove(0, (idt + 1));
                    s = s.Trim();

                    // Get the reference to the outer component
                    ValueTextHelper.SplitTopLevelComma(ref s, ref tmp_match);

                    // trim whitespace
                    tmp_match = tmp_match.Trim();

                    // Remove the $
                    tmp_match = tmp_match.Remove(0, 1);

                    // We have the reference
                    int.TryParse(tmp_match, out parentIndex);

                    lpw = false;

                    //next we will try to find objects that were specified in the id list
                    lpr = ParseState.Linking;
                }
                break;
            case ParseState.Linking:
                {
                    // Every Linking pass rebuilds these three lists, but lastSegment, lastArc and
                    // lastPlane are not reset, so values from an earlier pass can remain.
                    children = new List<Element2>();
                    segments = new List<ValueParser>();
                    arcs = new List<BoundaryEntry>();

                    // Let's find the component for each index
                    for (int i = 0; i < childIndices.Count; i++)
                    {
                        int index = childIndices[i];
                        Element2 item = lqf(index, lpx);
                        children.Add(item);

                        // The checks are else-if, so an item that is a ValueParser is never also
                        // taken as a plane or an arc; ResolvedGroup items have no list of their
                        // own.
                        if (item is ValueParser)
                        {
                            lastSegment = item as ValueParser;
                            segments.Add(lastSegment);
                        }
                        else if (item is ResolvedGroup) { lastPlane = item as ResolvedGroup; }
                        else if (item is BoundaryEntry)
                        {
                            lastArc = item as BoundaryEntry;
                            arcs.Add(lastArc);
                        }
                    }

                    // Also find the outer object
                    parent = lqf(parentIndex, lpx);


                    // null entries in children do not block completion; only an empty list or a
                    // null parent keeps the state at Linking.
                    if (children.Count > 0 && parent != null)
                    {
                        lpw = true;
                        lpr = ParseState.Complete;
                    }
                }
                break;
            case ParseState.Complete:
                lpw = true;
                break;
        }
    }
}
