/*
 * Links two records named in an expression. ClearDirty is a state machine: in Created it pulls two
 * integer indices out of the expression text. In Parsed it looks both up in the handle map and
 * moves to Resolved only when both are found with the expected types. In Resolved it only flags
 * the node dirty.
 */
using System;
using System.Collections.Generic;

internal sealed class ReferenceNode :
    ParsedRecord
{
    #region constructors

    internal ReferenceNode(int typeValue, string hhandle, string hostownerhandle, Dictionary<int, ParsedRecord> handles, ref int groupCodeOffset, bool checkOwner) : base(typeValue, hhandle, hostownerhandle, handles, ref groupCodeOffset, checkOwner)
    {
        this.First = null;
        this.Second = null;

        this.ClearDirty(handles, checkOwner);
    }
    #endregion

    internal override void ClearDirty(System.Collections.Generic.Dictionary<int, ParsedRecord> hhandles, bool checkOwner)
    {
        this.IsDirty = false;

        switch (this.Kind)
        {
            case ParseState.Created:
                string temp = this.Expression;
                int
                    i = temp.IndexOf('(');

                // Drops leading characters until no '(' is left, removing everything through the
                // last '('; e.g. "f(a(1,2" becomes "1,2".
                while (i > -1)
                {
                    temp = temp.Remove(0, 1);
                    i = temp.IndexOf('(');
                }

                i = temp.IndexOf(')');

                // Removes every ')' wherever it appears.
                while (i > -1)
                {
                    temp = temp.Remove(i, 1);
                    i = temp.IndexOf(')');
                }

                string valueText = string.Empty;
                // TextScanner.yeq fills valueText from temp; after trimming, the first character
                // is dropped before parsing, and a failed parse stores -1.
                TextScanner.yeq(ref temp, ref valueText);
                valueText = valueText.Trim();
                valueText = valueText.Remove(0, 1);
                int val;
                this.firstIndex = int.TryParse(valueText, out val) ? val : -1;
                TextScanner.yeq(ref temp, ref valueText);
                valueText = valueText.Trim();
                valueText = valueText.Remove(0, 1);
                this.secondIndex = int.TryParse(valueText, out val) ? val : -1;

                this.IsDirty = false;
                this.Kind = ParseState.Parsed;
                break;
            case ParseState.Parsed:
                this.First = FindByIndex(this.firstIndex, hhandles) as FirstTarget;
                // The as casts turn a record of the wrong type into null.
                this.Second = FindByIndex(this.secondIndex, hhandles) as Appearance;

                // Both must be present; otherwise the node stays Parsed and a later call tries the
                // lookup again.
                if (this.First != null && this.Second != null)
                {
                    this.Kind = ParseState.Resolved;
                }

                break;
            case ParseState.Resolved:
                this.IsDirty = true;
                break;
        }
    }
    internal FirstTarget First;
    internal Appearance Second;
    private int firstIndex;
    private int secondIndex;
}
