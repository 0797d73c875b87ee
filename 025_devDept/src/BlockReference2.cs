/*
 * Holds a record that refers to another record by a numeric index and resolves it to an Element2
 * in stages. Each ClearDirty call moves Kind forward by at most one step. Pending pulls the index
 * out of Expression. Parsed looks the index up in the shared dictionary and becomes Resolved only
 * when the match is an Element2. Resolved only flags the record dirty. The constructor runs one
 * step as soon as the base constructor returns.
 */
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Serialization;

internal sealed class BlockReference2 : ParsedRecord
{
    internal Element2 Target;
    /// <summary>
    /// Index parsed from the expression; -1 when no integer could be read.
    /// </summary>
    private int targetIndex;

    internal BlockReference2(int order, string literalValue, string canonicalValue, Dictionary<int, ParsedRecord> dictionary, ref int counter, bool strict) : base(order, literalValue, canonicalValue, dictionary, ref counter, strict)
    {
        targetIndex = -1;
        Target = null;

        ClearDirty(dictionary, strict);
    }

    internal override void ClearDirty(Dictionary<int, ParsedRecord> dic, bool strict)
    {
        IsDirty = false;
        switch (Kind)
        {
            case ParseState.Pending:
                var literal = Expression;
                // Leading characters are removed one at a time while the looked-up text still
                // occurs anywhere in the literal; the next loop instead deletes one character at
                // each occurrence.
                var index = literal.IndexOf(StringLookup.GetString(1159768709));
                while (index > -1)
                {
                    literal = literal.Remove(0, 1);
                    index = literal.IndexOf(StringLookup.GetString(1159768709));
                }
                index = literal.IndexOf(StringLookup.GetString(1159768733));
                while (index > -1)
                {
                    literal = literal.Remove(index, 1);
                    index = literal.IndexOf(StringLookup.GetString(1159768733));
                }
                var id = string.Empty;
                // The token's first character is dropped and the rest must parse as an integer,
                // otherwise the index falls back to -1.
                TextScanner.ReadToken(ref literal, ref id);
                id = id.Trim();
                id = id.Remove(0, 1);
                int val;
                if (int.TryParse(id, out val))
                {
                    targetIndex = val;
                }
                else
                {
                    targetIndex = -1;
                }
                IsDirty = false;
                Kind = ParseState.Parsed;
                break;
            case ParseState.Parsed:
                // When nothing matches or the match is not an Element2, Target stays null and Kind
                // stays Parsed, so a later call retries the lookup.
                var item = FindByIndex(targetIndex, dic);
                Target = item as Element2;
                if (Target != null)
                {
                    IsDirty = true;
                    Kind = ParseState.Resolved;
                }
                break;
            case ParseState.Resolved:
                IsDirty = true;
                break;
        }
    }

    internal void LinkTo(ParsedRecord validator)
    {
    }
}
