/*
 * Parses a bracketed list of references from lpv, resolves them to ControlPoint objects and can
 * write them back out as a record. ResolveState advances lpr in stages: NULL parses indices and
 * moves to STRINGREF, STRINGREF looks each index up and moves to FACTORING with lpw set only when
 * the list is non-empty, and FACTORING just sets lpw. The text-based constructor runs the first
 * stage at once; the list-based one copies the given items for writing.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class ParsedItemList : Element2
{
    private string text;
    public List<int> indices;
    public List<ControlPoint> items;

    internal ParsedItemList(int stringId, string debugStrIn, string debugStrOut, Hashtable table)
        : base(stringId, debugStrIn, debugStrOut, table)
    {
        indices = null;
        ResolveState();
    }

    public ParsedItemList(List<ControlPoint> source)
    {
        items = new List<ControlPoint>();
        foreach (ControlPoint item in source)
        {
            items.Add(item);
        }
    }

    public string GetText()
    {
        return text;
    }

    public void SetText(string value)
    {
        text = value;
    }

    internal override void ResolveState()
    {
        lpw = false;
        switch (lpr)
        {
            case ParseState.NULL:
                string str = lpv;
                int open = str.IndexOf(StringResolver.Lookup(966134208));
                int close = str.IndexOf(StringResolver.Lookup(966134232));
                indices = new List<int>();
                // Only the text between the first opening and the first closing marker is parsed.
                string inner = str.Substring(open + 1, close - open - 1);
                string valueRead = string.Empty;
                int parsed = -1;
                while (inner.Length > 0)
                {
                    ValueTextHelper.SplitTopLevelComma(ref inner, ref valueRead);
                    valueRead = valueRead.Trim();
                    // Each token loses one leading prefix character before parsing.
                    valueRead = valueRead.Remove(0, 1);
                    int index;
                    if (int.TryParse(valueRead, out parsed))
                    {
                        index = parsed;
                    }
                    else
                    {
                        // An unparseable token still adds -1, so indices keep their positions.
                        index = -1;
                    }
                    indices.Add(index);
                }

                lpw = false;
                lpr = ParseState.STRINGREF;
                return;
            case ParseState.STRINGREF:
                items = new List<ControlPoint>();
                for (int i = 0; i < indices.Count; i++)
                {
                    ControlPoint item = lqf(indices[i], lpx) as ControlPoint;
                    // A failed lookup or a non-ControlPoint result adds null rather than being
                    // skipped.
                    items.Add(item);
                }

                if (items.Count > 0)
                {
                    lpw = true;
                    lpr = ParseState.FACTORING;
                    return;
                }
                // An empty list leaves lpr at STRINGREF with lpw false.
                break;
            case ParseState.FACTORING:
                lpw = true;
                break;
        }
    }

    public int Write()
    {
        List<int> ids = new List<int>();
        foreach (ControlPoint item in items)
        {
            int id = ControlPoint.jou(item.jos());
            ids.Add(id);
        }

        string line = string.Empty;
        int recordId = ModelExporter.BeginRecord(StringResolver.Lookup(966213539), ref line);
        string list = string.Empty;
        ValueTextHelper.AppendPrefixedIntList(ids, ref list);
        line += list;
        line += ValueTextHelper.DefaultText;
        ModelExporter.GetOutput().WriteLine(line);
        // Returns the id BeginRecord assigned to this record.
        return recordId;
    }
}
