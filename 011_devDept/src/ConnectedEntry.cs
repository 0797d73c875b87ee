/*
 * Parses and resolves an element that points to one parent element and a list of ReportingLink
 * elements by id. Reset moves the parse state at most one step per call: Unparsed reads the ids
 * out of Text, Parsed looks them up in the element dictionary, and Resolved only sets Visited. The
 * constructor calls Reset once, so another Reset is needed once listE holds the referenced
 * elements.
 */
using System;
using System.Collections.Generic;

internal sealed class ConnectedEntry : Element2
{
    private int parentId;
    private List<int> linkIds;
    internal Element2 parent;
    private List<ReportingLink> links;

    internal ConnectedEntry(int index, string cType, string name, Dictionary<int, Element2> listE, ref int recursionLevel, bool verbose)
        : base(index, cType, name, listE, ref recursionLevel, verbose)
    {
        // -1 stands for a parent id that could not be read.
        parentId = -1;
        linkIds = null;
        Reset(listE, verbose);
    }

    internal override void Reset(Dictionary<int, Element2> listE, bool verbose)
    {
        Visited = false;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                string temp1 = Text; string test = string.Empty;
                // The piece split off into test holds the parent reference; its first character is
                // dropped before parsing, and a non-numeric rest leaves parentId at -1.
                StepValueHelper.SplitTopLevelComma(ref temp1, ref test); test = test.Trim();
                test = test.Remove(0, 1);
                int _temp;
                if (int.TryParse(test, out _temp))
                    parentId = _temp;
                else
                    parentId = -1;

                // The remaining text is expected to hold a list between "((" and "))"; each
                // comma-separated item loses its first character and becomes an id, or -1 if it is
                // not numeric, so linkIds keeps one entry per item in order.
                int open = temp1.IndexOf("((");
                int close = temp1.IndexOf("))");
                linkIds = new List<int>();
                string temp2 = temp1.Substring(open + 2, close - open - 2);
                string temp3 = string.Empty;
                while (temp2.Length > 0)
                {
                    StepValueHelper.SplitTopLevelComma(ref temp2, ref temp3); temp3 = temp3.Trim();
                    temp3 = temp3.Remove(0, 1);
                    int _temp2;
                    if (int.TryParse(temp3, out _temp2))
                        linkIds.Add(_temp2);
                    else
                        linkIds.Add(-1);
                }
                Visited = false;
                Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                parent = Find(parentId, listE);
                links = new List<ReportingLink>();
                for (int i = 0; i < linkIds.Count; i++)
                {
                    // The as-cast gives null for an element that is not a ReportingLink, so links
                    // can hold null entries.
                    ReportingLink temp = (object)Find(linkIds[i], listE) as ReportingLink;
                    links.Add(temp);
                }
                // Resolution needs a found parent and at least one link entry; otherwise Kind
                // stays Parsed and the next Reset repeats the lookup.
                if (parent != null && links.Count > 0)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                }
                break;
            case ParseState2.Resolved:
                Visited = true;
                break;
            default: break;
        }
    }
}
