using System;
using System.Collections;

/// <summary>
/// A named reference record resolved in steps. Each ResolveState call advances Initial to Resolving
/// to Resolved, and lastObjRefCheckResult reports whether the target is available yet.
/// </summary>
internal sealed class ParsedRecord : Element2
{
    #region Constructors
    public ParsedRecord(int ID, string elementID, string type, System.Collections.Hashtable toolspecificTable) : base(ID, elementID, type, toolspecificTable) { ResolveState(); }
    public ParsedRecord(Element2 original) { Target = original; }
    #endregion

    string name;
    public string Value;
    int baseItemIndex = -1;
    public Element2 Target;

    internal override void ResolveState()
    {
        lastObjRefCheckResult = false;
        switch (ObjRefCheckState)
        {
            case ParseState.Initial:
                string objValue = objValue0;
                string paramName = string.Empty;

                // The parameters are taken from the raw text in order: name, value, then the
                // referenced item index.
                ValueTextHelper.SplitTopLevelComma(ref objValue, ref paramName);

                paramName = paramName.Trim();
                name = paramName;

                ValueTextHelper.SplitTopLevelComma(ref objValue, ref paramName);

                paramName = paramName.Trim();
                Value = paramName;

                ValueTextHelper.SplitTopLevelComma(ref objValue, ref paramName);

                paramName = paramName.Trim();
                // Drops the first character of the reference token before parsing. An empty token
                // makes Remove throw, and a parse failure leaves the index at 0.
                paramName = paramName.Remove(0, 1);

                Int32.TryParse(paramName, out baseItemIndex);

                lastObjRefCheckResult = false;
                ObjRefCheckState = ParseState.Resolving;
                break;

            case ParseState.Resolving:
                // Stays in Resolving until the target can be found, so callers retry later once
                // the referenced item has been parsed.
                Target = restoreObjRef(baseItemIndex, objParams2Restore);

                if (Target != null)
                {
                    lastObjRefCheckResult = true;
                    ObjRefCheckState = ParseState.Resolved;
                }
                break;

            case ParseState.Resolved:
                lastObjRefCheckResult = true;
                break;
        }
    }
}
