/*
 * Turns a list of child ids into child nodes in steps driven by Kind. From Unparsed, Resolve takes
 * the text between two delimiters in Body, splits it into fields and stores each one as an id,
 * then moves to Parsed. From Parsed, it looks each id up in Registry and moves to Resolved only if
 * the list is not empty. The constructor runs one step, so another Resolve call is needed before
 * children exists for CopyChildren to read.
 */
using System.Collections.Generic;

internal sealed class ChildCollection : CachedNode
{
    private System.Collections.Generic.List<int> childIds;

    private List<CachedNode> children;
    public ChildCollection(int id, string name, string body, System.Collections.Hashtable registry) : base(id, name, body, registry)
    {
        childIds = null;
        Resolve();
    }

    internal override void Resolve()
    {
        // IsActive is cleared first and set again only when the node reaches Resolved or is
        // already there.
        IsActive = false;
        switch (Kind)
        {
            default:
                return;
            case ParseState2.Unparsed:
                {
                    string text = Body;
                    int open = text.IndexOf(StringTable.Get(-908939393));
                    int close = text.IndexOf(StringTable.Get(-908939401));

                    childIds = new System.Collections.Generic.List<int>();
                    string rest = text.Substring(open + 1, close - open - 1);
                    int id;
                    string field = string.Empty;
                    int parsed = -1;
                    while (rest.Length > 0)
                    {
                        // Each field is trimmed and loses its first character before parsing. For
                        // example, ' R7' becomes 'R7', then '7', which stores 7; a field that does
                        // not parse stores -1.
                        ArgumentText.SplitFirstField(ref rest, ref field);
                        field = field.Trim();
                        field = field.Remove(0, 1);

                        if (int.TryParse(field, out parsed))
                        {
                            id = parsed;
                        }
                        else
                        {
                            id = -1;
                        }

                        childIds.Add(id);
                    }

                    IsActive = false;
                    Kind = ParseState2.Parsed;
                    return;
                }

            case ParseState2.Parsed:
                {
                    children = new List<CachedNode>();
                    int childId;
                    for (int i = 0; i < childIds.Count; i++)
                    {
                        childId = childIds[i];
                        // Whatever FindById returns is added without a null check, so children
                        // stays aligned with childIds.
                        CachedNode node = FindById(childId, Registry);

                        children.Add(node);
                    }

                    // With no ids the state stays Parsed and IsActive stays false, so every later
                    // Resolve repeats the lookups.
                    if (children.Count > 0)
                    {
                        IsActive = true;
                        Kind = ParseState2.Resolved;
                        return;
                    }
                    break;
                }

            case ParseState2.Resolved:
                {
                    IsActive = true;
                    break;
                }
        }
    }

    /// <summary>
    /// The Parsed step must have run first, because children is null until then. An entry that is
    /// not a CoordinateSet becomes null, so the result keeps the same length and order.
    /// </summary>
    internal void CopyChildren(out CoordinateSet[] result)
    {
        int count = children.Count;
        result = new CoordinateSet[count];
        for (int i = 0; i < count; i++)
        {
            CoordinateSet item = children[i] as CoordinateSet;
            result[i] = item;
        }
    }
}
