/*
 * Parses two indexes from its text, then looks up a ReferenceFeature and a LinkedRecord for them
 * with lqf; ResolveState advances one step per call, starting with the constructor's call.
 */
using System.Collections;

internal sealed class PairedSection : Element2
{
    private int firstIndex;
    private int secondIndex;
    internal ReferenceFeature firstSection;
    internal LinkedRecord secondSection;

    internal PairedSection(int id, string kind, string text, Hashtable table)
        : base(id, kind, text, table)
    {
        secondIndex = -1;
        secondSection = null;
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
                    int value = -1;
                    ValueTextHelper.SplitTopLevelComma(ref text, ref token);
                    token = token.Trim();
                    // Each of the two comma-separated tokens loses its first character after
                    // trimming, and text that fails to parse gives 0.
                    token = token.Remove(0, 1);
                    int.TryParse(token, out value);
                    firstIndex = value;
                    ValueTextHelper.SplitTopLevelComma(ref text, ref token);
                    token = token.Trim();
                    token = token.Remove(0, 1);
                    int.TryParse(token, out value);
                    secondIndex = value;
                    lpw = false;
                    lpr = ParseState.C_SQ;
                    return;
                }

            case ParseState.C_SQ:
                // Both lookups run on every C_SQ call; finding either one moves to D_SQ with lpw
                // true, and only when both are missing does the state stay at C_SQ.
                firstSection = lqf(firstIndex, lpx) as ReferenceFeature;
                if (firstSection != null)
                {
                    lpw = true;
                    lpr = ParseState.D_SQ;
                }
                secondSection = lqf(secondIndex, lpx) as LinkedRecord;
                if (secondSection != null)
                {
                    lpw = true;
                    lpr = ParseState.D_SQ;
                    return;
                }
                break;

            case ParseState.D_SQ:
                lpw = true;
                break;
        }
    }
}
