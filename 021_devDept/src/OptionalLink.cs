/*
 * A parsed element that refers to one other element by id, with a negation flag. ResolveState is a
 * state machine: Initial parses the line text, Parsed looks the link up, and Resolved stays
 * resolved. Until the link is found, each call in Parsed tries the lookup again.
 */
using System;
using System.Collections;

internal sealed class OptionalLink : Element2
{
    private int linkId;
    public bool IsNegated;
    public Element2 link;
    private bool allowMissing;

    public OptionalLink(int id, string typeName, string lineFragment, Hashtable pm, bool allowMissingLink) :
        base(id, typeName, lineFragment, pm)
    {
        linkId = -1;
        IsNegated = false;
        link = null;
        allowMissing = allowMissingLink;

        ResolveState();
    }

    /// <summary>
    /// Each call advances at most one step, so the constructor's call only runs the step for the
    /// current State.
    /// </summary>
    internal override void ResolveState()
    {
        IsResolved = false;

        switch (State)
        {
            case ParseState.Initial:
                string temp = LineFragment;
                string str2 = string.Empty;

                ValueTextHelper.SplitTopLevelComma(ref temp, ref str2);

                str2 = str2.Trim();
                // The first character is dropped before parsing, and a number that fails to parse
                // becomes -1.
                str2 = str2.Remove(0, 1);
                if (!Int32.TryParse(str2, out linkId))
                {
                    linkId = -1;
                }

                ValueTextHelper.SplitTopLevelComma(ref temp, ref str2);
                str2 = str2.Trim();
                // Only an exact match of the trimmed second field with the looked-up text sets
                // IsNegated.
                if (str2 == StringResolver.Lookup(966188656))
                {
                    IsNegated = true;
                }
                else
                {
                    IsNegated = false;
                }

                IsResolved = false;
                State = ParseState.Parsed;
                break;
            case ParseState.Parsed:

                link = FindElement(linkId, ElementTable);

                // A missing link leaves State at Parsed, so a later call retries.
                if (link != null)
                {
                    IsResolved = true;
                    State = ParseState.Resolved;
                }

                break;
            case ParseState.Resolved:
                IsResolved = true;
                break;
        }
    }

    /// <summary>
    /// allowMissing is only stored and exposed here.
    /// </summary>
    internal bool GetAllowMissing()
    {
        return allowMissing;
    }

    internal void SetAllowMissing(bool dep)
    {
        allowMissing = dep;
    }
}
