/*
 * Advances one entry through parse states on each Reset call. Unparsed text is split into a
 * reference id and a flag, Parsed entries look the id up among the elements, and Resolved entries
 * are marked visited. The constructor runs Reset once, so resolving Target needs a later call
 * after the referenced element is in the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

sealed class StepMemberEntry :
    Element2
{
    private int referenceId;

    public bool Flag;

    public Element2 Target;

    private bool enabled;
    public StepMemberEntry(
        int id,
        string type,
        string text,
        System.Collections.Generic.Dictionary<int, Element2> elements,
        bool isEnabled,
        ref int counter,
        bool strict) :
            base(
                id,
                type,
                text,
                elements,
                ref counter,
                strict)
    {
        referenceId = -1;
        Flag = false;
        Target = null;
        enabled = isEnabled;
        Reset(elements, strict);
    }

    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2>
        elements,
        bool strict)
    {
        Visited = false;
        ParseState2 state = Kind;
        switch (state)
        {
            default:
                return;
            case ParseState2.Unparsed:
                string remaining = Text;
                string token = string.Empty;
                // The first top-level field is trimmed and its first character dropped before
                // parsing, so " #12" becomes 12. An empty field makes Remove(0, 1) throw, and a
                // field that is not a number leaves -1.
                StepValueHelper.SplitTopLevelComma(ref remaining, ref token);
                token = token.Trim();
                token = token.Remove(0, 1);
                if (!int.TryParse(token, out referenceId))
                {
                    referenceId = -1;
                }

                StepValueHelper.SplitTopLevelComma(ref remaining, ref token);
                token = token.Trim();
                // Flag is true only when the trimmed second field exactly equals the resource
                // string.
                if (token == StringResources.GetString(923167562))
                {
                    Flag = true;
                }
                else
                {
                    Flag = false;
                }

                Visited = false;
                Kind = ParseState2.Parsed;
                return;
            case ParseState2.Parsed:
                Target = Element2.Find(referenceId, elements);
                // When the id is not found, the entry stays Parsed with Visited false, so a later
                // Reset retries the lookup.
                if (Target != null)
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

    internal bool GetEnabled()
    {
        return enabled;
    }

    internal void SetEnabled(bool value)
    {
        enabled = value;
    }
}
