/*
 * Parses a record holding a list of member references, an owner reference and a trailing flag,
 * then resolves the ids to entities in two Reset passes. The constructor calls Reset once, and
 * that call only parses, moving from Unparsed to Parsed. A later Reset looks up the ids and moves
 * to Resolved only when there is at least one member and the owner is found; otherwise the entity
 * stays Parsed and the lookup can be retried. CollectCurves reads members, so it needs that second
 * pass to have run.
 */
using System.Collections.Generic;

internal sealed class CompositeStepEntity : Element2
{
    internal Element2 owner;
    private List<int> memberIds;
    private int ownerId;
    private bool reversed;
    internal List<Element2> members;

    internal CompositeStepEntity(int id, string keyword, string text, Dictionary<int, Element2> entities, ref int position, bool resolve)
        : base(id, keyword, text, entities, ref position, resolve)
    {
        memberIds = null;
        ownerId = -1;
        reversed = false;
        Coordinates = new double[3];
        Coordinates[0] = -1;
        Coordinates[1] = -1;
        Coordinates[2] = -1;
        Reset(entities, resolve);
    }

    public bool IsReversed()
    {
        return reversed;
    }

    internal int CollectCurves(out List<ElementShape> shapes)
    {
        shapes = new List<ElementShape>();
        // Expects each member to be a StepMemberEntry whose Target is a BoundaryProvider. Their
        // entities are appended in member order, and the total count is returned.
        for (int i = 0; i < members.Count; i++)
        {
            BoundaryProvider provider = (members[i] as StepMemberEntry).Target as BoundaryProvider;
            List<bool> flags = new List<bool>();
            ElementShape[] items;
            provider.CollectEntities(out items, ref flags);
            foreach (ElementShape shape in items)
                shapes.Add(shape);
        }
        return shapes.Count;
    }

    internal override void Reset(Dictionary<int, Element2> entities, bool resolve)
    {
        Visited = false;

        switch (Kind)
        {
            default:
                return;

            case ParseState2.Unparsed:
            {
                string text = Text;
                // The member list is the text between the opening and closing delimiters taken
                // from StringResources. Each top-level comma token loses its first character
                // before the integer parse, and an id that fails to parse is stored as −1.
                int open = text.IndexOf(StringResources.GetString(923163388));
                int close = text.IndexOf(StringResources.GetString(923163380));
                memberIds = new List<int>();
                string list = text.Substring(open + 1, close - open - 1);
                string token = string.Empty;
                int value = -1;

                while (list.Length > 0)
                {
                    StepValueHelper.SplitTopLevelComma(ref list, ref token);
                    token = token.Trim();
                    if (!string.IsNullOrEmpty(token))
                    {
                        token = token.Remove(0, 1);
                        memberIds.Add(int.TryParse(token, out value) ? value : -1);
                    }
                }

                // Drops everything up to the closing delimiter and then up to the next separator,
                // so the next token is the owner reference; it is parsed in the same way after its
                // first character is removed.
                text = text.Remove(0, close + 1);
                int separator = text.IndexOf(StringResources.GetString(923167762));
                text = text.Remove(0, separator + 1);
                text = text.Trim();

                StepValueHelper.SplitTopLevelComma(ref text, ref token);
                token = token.Trim();
                token = token.Remove(0, 1);
                ownerId = int.TryParse(token, out value) ? value : -1;

                StepValueHelper.SplitTopLevelComma(ref text, ref token);
                token = token.Trim();
                // Sets reversed only when the trimmed next token exactly equals a fixed resource
                // string.
                reversed = token == StringResources.GetString(923167562);

                Visited = false;
                Kind = ParseState2.Parsed;
                return;
            }

            case ParseState2.Parsed:
                members = new List<Element2>();
                for (int i = 0; i < memberIds.Count; i++)
                    members.Add(Element2.Find(memberIds[i], entities));

                owner = Element2.Find(ownerId, entities);
                // If there are no members or the owner is not found, Kind stays Parsed and Visited
                // stays false, so another Reset repeats the lookup.
                if (members.Count > 0 && owner != null)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                    return;
                }
                break;

            case ParseState2.Resolved:
                Visited = true;
                break;
        }
    }
}
