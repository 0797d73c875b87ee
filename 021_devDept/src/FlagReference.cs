/*
 * Reads a reference to a component list and a flag from record parameter text, then links to the
 * list through the shared entries table. ResolveState parses in the Initial state and looks the
 * target up in the Parsed state. It moves to Linked only when the entry found is a
 * ComponentListParser; otherwise it stays in Parsed and can be retried.
 */
using System.Collections;

/// <summary>
///   Reference to a component list together with a flag
/// </summary>
internal sealed class FlagReference : Element2
{
    internal ComponentListParser Target;
    private bool isFlagged;
    private int targetIndex;

    internal FlagReference(int id, string name, string parameters, Hashtable entries) : base(id, name, parameters, entries)
    {
        targetIndex = -1;
        Target = null;
        isFlagged = false;
        ResolveState();
    }

    internal override void ResolveState()
    {
        IsResolved = false;
        switch (State)
        {
            case ParseState.Initial:
                string text = Parameters;
                // Same trimming as the other records: leading characters are dropped until the
                // first looked-up text is gone, then each occurrence of the second one loses a
                // character.
                int position = text.IndexOf(StringResolver.Lookup(966134208));
                while (position > -1)
                {
                    text = text.Remove(0, 1);
                    position = text.IndexOf(StringResolver.Lookup(966134208));
                }
                position = text.IndexOf(StringResolver.Lookup(966134232));
                while (position > -1)
                {
                    text = text.Remove(position, 1);
                    position = text.IndexOf(StringResolver.Lookup(966134232));
                }

                string item = string.Empty;
                // The first top-level field is read and discarded; the second holds the target
                // index, which has its first character dropped before parsing and becomes -1 on
                // failure.
                ValueTextHelper.SplitTopLevelComma(ref text, ref item);
                ValueTextHelper.SplitTopLevelComma(ref text, ref item);
                item = item.Trim();
                item = item.Remove(0, 1);
                int value;
                if (int.TryParse(item, out value))
                    targetIndex = value;
                else
                    targetIndex = -1;

                // The flag is set only when the text left after the two fields equals the
                // looked-up value exactly.
                if (text == StringResolver.Lookup(966188656))
                    isFlagged = true;
                else
                    isFlagged = false;

                IsResolved = false;
                State = ParseState.Parsed;
                return;
            case ParseState.Parsed:
                Target = FindElement(targetIndex, Entries) as ComponentListParser;
                if (Target != null)
                {
                    IsResolved = true;
                    State = ParseState.Linked;
                }
                return;
            case ParseState.Linked:
                IsResolved = true;
                return;
            default:
                return;
        }
    }

    internal void Link(Element2 element)
    {
    }
}
