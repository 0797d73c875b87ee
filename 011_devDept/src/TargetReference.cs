/*
 * An element that reads one id from its text and later resolves it to a ReferenceList2 in the
 * entities dictionary. Each Reset call advances one step: from Unparsed it parses the id, from
 * Parsed it looks the id up, and from Resolved it only marks the element visited.
 */
using System.Collections.Generic;

internal sealed class TargetReference : Element2
{
    internal ReferenceList2 linkedTarget;
    private int targetId;

    internal TargetReference(int id, string name, string arguments, Dictionary<int, Element2> entities, ref int count, bool alternate)
        : base(id, name, arguments, entities, ref count, alternate)
    {
        targetId = -1;
        linkedTarget = null;
        Reset(entities, alternate);
    }

    /// <summary>
    /// A failed lookup leaves the state at Parsed, so calling Reset again retries it. An id that
    /// failed to parse stays -1 and is looked up as -1.
    /// </summary>
    internal override void Reset(Dictionary<int, Element2> entities, bool alternate)
    {
        Visited = false;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                string text = Text;
                // Drops characters from the front until the first resource string no longer occurs
                // anywhere in the text, then removes one character at each occurrence of the
                // second.
                int index = text.IndexOf(StringResources.GetString(923163388));
                while (index > -1)
                {
                    text = text.Remove(0, 1);
                    index = text.IndexOf(StringResources.GetString(923163388));
                }
                index = text.IndexOf(StringResources.GetString(923163380));
                while (index > -1)
                {
                    text = text.Remove(index, 1);
                    index = text.IndexOf(StringResources.GetString(923163380));
                }
                string reference = string.Empty;
                // SplitTopLevelComma places one field in reference. Its first character is dropped
                // before parsing, so a field written as #42 gives 42.
                StepValueHelper.SplitTopLevelComma(ref text, ref reference);
                reference = reference.Trim();
                reference = reference.Remove(0, 1);
                int parsedId;
                if (int.TryParse(reference, out parsedId))
                    targetId = parsedId;
                else
                    targetId = -1;
                Visited = false;
                Kind = ParseState2.Parsed;
                break;
            case ParseState2.Parsed:
                // Because of the as-cast, an entity of another type under targetId counts the same
                // as a missing one.
                linkedTarget = Element2.Find(targetId, entities) as ReferenceList2;
                if (linkedTarget != null)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                }
                break;
            case ParseState2.Resolved:
                Visited = true;
                break;
        }
    }

    internal void OnChildAdded(Element2 child)
    {
    }
}
