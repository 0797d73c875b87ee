/*
 * Parses its text into an index and then links the element that lqf returns for it, filing the
 * link under one of three fields by the element's exact type. Each ResolveState call runs one step
 * for the current lpr and the constructor runs only the first, so later calls are needed to make
 * the link; lpw is set true only once a link is stored or in D_SQ.
 */
using System.Collections;

/// <summary>
/// Links to the record named by an index, which may be a PairedRecord, a ResolvableItem or a
/// NamedItemPair; ResolveState moves from B_SQ through C_SQ to D_SQ.
/// </summary>
internal sealed class IndexedSection : Element2
{
    private int index;
    internal PairedRecord nodeSection;
    internal NamedItemPair headSection;
    internal ResolvableItem sideSection;

    internal IndexedSection(int id, string kind, string text, Hashtable table)
        : base(id, kind, text, table)
    {
        index = -1;
        nodeSection = null;
        headSection = null;
        sideSection = null;
        ResolveState();
    }

    internal override void ResolveState()
    {
        lpw = false;
        switch (lpr)
        {
            case ParseState.B_SQ:
                {
                    string text = lpv;
                    string token = string.Empty;
                    int first = -1;
                    int second = -1;
                    ValueTextHelper.ExtractNextValue(ref text, ref token);
                    ValueTextHelper.SplitTopLevelComma(ref text, ref token);
                    token = token.Trim();
                    // The trimmed token loses its first character before it is parsed.
                    token = token.Remove(0, 1);
                    int.TryParse(token, out first);
                    index = first;
                    // An index of 0, or text that does not parse, falls back to the next item.
                    if (index == 0)
                    {
                        ValueTextHelper.SplitTopLevelComma(ref text, ref token);
                        token = token.Trim();
                        token = token.Remove(0, 1);
                        int.TryParse(token, out second);
                        index = second;
                    }

                    lpw = false;
                    lpr = ParseState.C_SQ;
                    return;
                }

            case ParseState.C_SQ:
                {
                    Element2 found = lqf(index, lpx);
                    if (found == null)
                    {
                        // A missing element leaves lpr at C_SQ, so a later call tries the lookup
                        // again.
                        return;
                    }
                    // The checks compare exact types, so an element of any other type, including a
                    // subclass of these, matches none and the state stays at C_SQ with lpw false.
                    if (found.GetType() == typeof(PairedRecord))
                    {
                        nodeSection = lqf(index, lpx) as PairedRecord;
                        headSection = null;
                        lpw = true;
                        lpr = ParseState.D_SQ;
                        return;
                    }
                    if (found.GetType() == typeof(ResolvableItem))
                    {
                        sideSection = lqf(index, lpx) as ResolvableItem;
                        nodeSection = null;
                        headSection = null;
                        lpw = true;
                        lpr = ParseState.D_SQ;
                        return;
                    }
                    if (found.GetType() == typeof(NamedItemPair))
                    {
                        headSection = lqf(index, lpx) as NamedItemPair;
                        nodeSection = null;
                        lpw = true;
                        lpr = ParseState.D_SQ;
                        return;
                    }
                    break;
                }

            case ParseState.D_SQ:
                lpw = true;
                break;
        }
    }
}
