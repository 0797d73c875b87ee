/*
 * Entity that refers to one target entity and an ordered list of child entities, read from its
 * text form, and that carries a closed flag. Reset is a staged parser. From Unparsed it reads the
 * ids, from Parsed it looks them up in the entity dictionary, and from Resolved it only marks the
 * entity visited. Each call moves at most one stage forward, so reaching Resolved takes more than
 * one call.
 */
using System.Collections.Generic;

internal sealed class ReferenceLink3 : Element2
{
    private List<int> childIds;

    private int targetId;

    internal Element2 Target;

    private bool closed;

    internal List<ChildNode> Children;

    internal ReferenceLink3(int id, string name, string text, Dictionary<int, Element2> entities, ref int position, bool strict)
        : base(id, name, text, entities, ref position, strict)
    {
        childIds = null;
        Children = null;
        Target = null;
        targetId = -1;
        closed = false;
        // Coordinates start as (-1, -1, -1).
        Coordinates = new double[3]
			{
				-1.0,
				-1.0,
				-1.0
			};
        // Runs the first stage during construction.
        Reset(entities, strict);
    }

    public bool IsClosed()
    {
        return closed;
    }

    internal override void Reset(Dictionary<int, Element2> entities, bool strict)
    {
        Visited = false;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                {
                    string remaining = Text;
                    string token = string.Empty;
                    int result = -1;
                    // The first top-level field is the target reference; its first character is
                    // dropped and the rest parsed, giving -1 when it is not a number.
                    StepValueHelper.SplitTopLevelComma(ref remaining, ref token);
                    token = token.Trim();
                    token = token.Remove(0, 1);
                    if (int.TryParse(token, out result))
                    {
                        targetId = result;
                    }
                    else
                    {
                        targetId = -1;
                    }
                    // Child references lie between these two delimiters; each entry also loses its
                    // first character and becomes -1 if it cannot be parsed, so it keeps its place
                    // in the list.
                    int openIndex = remaining.IndexOf(StringResources.GetString(923163388));
                    int closeIndex = remaining.IndexOf(StringResources.GetString(923163380));
                    childIds = new List<int>();
                    string list = remaining.Substring(openIndex + 1, closeIndex - openIndex - 1);
                    while (list.Length > 0)
                    {
                        StepValueHelper.SplitTopLevelComma(ref list, ref token);
                        token = token.Trim();
                        token = token.Remove(0, 1);
                        int childId = ((!int.TryParse(token, out result)) ? (-1) : result);
                        childIds.Add(childId);
                    }
                    // Drops the list, its closing delimiter and the next character; the remaining
                    // text alone decides closed.
                    remaining = remaining.Remove(0, closeIndex + 1);
                    remaining = remaining.Remove(0, 1);
                    remaining = remaining.Trim();
                    closed = remaining == StringResources.GetString(923167562);
                    Visited = false;
                    Kind = ParseState2.Parsed;
                    break;
                }
            case ParseState2.Parsed:
                {
                    Children = new List<ChildNode>();
                    for (int i = 0; i < childIds.Count; i++)
                    {
                        int childId = childIds[i];
                        ChildNode child = Element2.Find(childId, entities) as ChildNode;
                        Children.Add(child);
                    }
                    Target = Element2.Find(targetId, entities);
                    // Children may hold nulls where an id is missing or does not name a ChildNode.
                    // With no children or no target, Kind stays Parsed, so a later Reset repeats
                    // the lookup.
                    if (childIds.Count <= 0 || Target == null)
                    {
                        break;
                    }
                    Visited = true;
                    Kind = ParseState2.Resolved;
                    break;
                }
            case ParseState2.Resolved:
                Visited = true;
                break;
        }
    }
}
