/*
 * Turns a node's text into a list of referenced element ids, then into element objects, one step
 * per Reset call as driven by Kind. The first Reset, run by the constructor, parses ids from the
 * text and moves Kind from Unparsed to Parsed. The next Reset looks each id up in the elements
 * dictionary and moves to Resolved when any ids exist. Once Resolved, Reset only sets Visited, and
 * GetChildren exposes the found elements as CartesianPointData.
 */
using System.Collections.Generic;

internal sealed class IndexedNode : Element2
{
    private List<int> referenceIds;

    private List<Element2> references;

    // Constructors

    public IndexedNode(
        int id,
        string name,
        string text,
        Dictionary<int, Element2> elements,
        ref int counter,
        bool flag)
    : base(id, name, text, elements, ref counter, flag)
    {
        referenceIds = null;
        Reset(elements, flag);
    }

    // Methods

    internal override void Reset(Dictionary<int, Element2> elements, bool flag)
    {
        // Visited stays false unless this call reaches Resolved or Kind is already Resolved, so it
        // signals whether references is filled.
        Visited = false;
        string item;
        int index, id, start, value;
        ParseState2 state = Kind;
        switch (state)
        {
            case ParseState2.Unparsed:
                {
                    string text = Text;
                    // The id list is the text strictly between the first occurrences of two
                    // delimiter strings; the +1 and -1 leave both delimiters out.
                    start = text.IndexOf(StringResources.GetString(923163388));
                    int end = text.IndexOf(StringResources.GetString(923163380));
                    referenceIds = new List<int>();
                    string list = text.Substring(start + 1, end - start - 1);
                    item = string.Empty;
                    id = -1;
                    // Each pass takes one comma-separated item off list. The loop relies on
                    // SplitTopLevelComma shortening list and ends when list is empty.
                    while (list.Length > 0)
                    {
                        StepValueHelper.SplitTopLevelComma(ref list, ref item);
                        item = item.Trim();
                        // The first character of each trimmed item is dropped before parsing, so "
                        // a12 " becomes "a12", then "12", giving 12. Anything that fails to parse
                        // is stored as -1, so ids stay aligned with the item positions.
                        item = item.Remove(0, 1);
                        if (int.TryParse(item, out id))
                        {
                            value = id;
                        }
                        else
                        {
                            value = -1;
                        }
                        referenceIds.Add(value);
                    }
                    Visited = false;
                    Kind = ParseState2.Parsed;
                    break;
                }

            case ParseState2.Parsed:
                {
                    // references is rebuilt from scratch with one entry per id, in the same order,
                    // so its Count equals referenceIds.Count. A node with no ids therefore stays
                    // Parsed with Visited false.
                    references = new List<Element2>();
                    for (index = 0; index < referenceIds.Count; index++)
                    {
                        id = referenceIds[index];
                        Element2 element = Find(id, elements);
                        references.Add(element);
                    }
                    if (references.Count > 0)
                    {
                        Visited = true;
                        Kind = ParseState2.Resolved;
                        break;
                    }
                    break;
                }

            case ParseState2.Resolved:
                Visited = true;
                break;
        }
    }

    /// <summary>
    /// Needs a Parsed pass to have built references first. Entries that are not CartesianPointData
    /// become null through the as cast, which keeps the array aligned with the id list.
    /// </summary>
    internal void GetChildren(out CartesianPointData[] points)
    {
        int count = references.Count;
        points = new CartesianPointData[count];
        for (int index = 0; index < count; index++)
        {
            CartesianPointData point = references[index] as CartesianPointData;
            points[index] = point;
        }
    }
}
