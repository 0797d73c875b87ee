/*
 * Links a parsed record to a ReferenceSelector by index, advancing one stage per ClearDirty call
 * from Unparsed to Parsed to Resolved. The constructor makes the first call, so Match is only
 * resolved by a later call that passes the record dictionary.
 */
using System;
using System.Collections.Generic;

internal sealed class ParsedNode : ParsedRecord
{
    private int matchIndex = -1;

    internal ReferenceSelector Match = null;

    internal ParsedNode(int a, string b, string c, Dictionary<int, ParsedRecord> d, ref int e, bool f) : base(a, b, c, d, ref e, f)
    {
        this.ClearDirty(d, f);
    }

    internal override void ClearDirty(Dictionary<int, ParsedRecord> a, bool b)
    {
        this.IsDirty = false;
        switch (this.Kind)
        {
            case ParseState.Unparsed:
                {
                    string s = this.Expression;
                    string text = string.Empty;
                    TextScanner.yeq(ref s, ref text);
                    text = text.Trim();
                    // Each scanned token is trimmed and has its first character dropped; an empty
                    // token makes Remove throw.
                    text = text.Remove(0, 1);
                    TextScanner.yeq(ref s, ref text);
                    text = text.Trim();
                    text = text.Remove(0, 1);
                    int num = -1;
                    // When parsing fails, TryParse sets num to 0, not -1, so an unreadable index
                    // becomes 0.
                    int.TryParse(text, out num);
                    this.matchIndex = num;
                    this.IsDirty = false;
                    this.Kind = ParseState.Parsed;
                    return;
                }
            case ParseState.Parsed:
                {
                    // The as cast gives null for a missing index or a record of another type; the
                    // node then stays Parsed and not dirty, so a later call retries the lookup.
                    this.Match = (this.FindByIndex(this.matchIndex, a) as ReferenceSelector);
                    bool flag = this.Match != null;
                    if (flag)
                    {
                        this.IsDirty = true;
                        this.Kind = ParseState.Resolved;
                        return;
                    }
                    return;
                }
            case ParseState.Resolved:
                {
                    this.IsDirty = true;
                    return;
                }
            default:
                {
                    return;
                }
        }
    }
}
