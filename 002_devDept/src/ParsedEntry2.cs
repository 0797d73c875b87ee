/*
 * Parses a reference number from an entry body, then looks it up in the shared registry as a
 * ReferencedItem, one step per Resolve call. Kind moves from Unparsed to Parsed once the number is
 * extracted, then to Resolved once the lookup succeeds. IsActive becomes true only when resolved.
 */
using System.Collections;

internal sealed class ParsedEntry2 : CachedNode
{
    private const string LeadingToken = "<leading>";
    private const string StrippedToken = "<stripped>";

    internal ReferencedItem target;
    private int referenceId;

    internal ParsedEntry2(int id, string name, string body, Hashtable registry)
        : base(id, name, body, registry)
    {
        referenceId = -1;
        target = null;
        Resolve();
    }

    internal override void Resolve()
    {
        IsActive = false;
        switch (Kind)
        {
            default:
                return;
            case ParseState2.Unparsed:
                string text = Body;
                int index = text.IndexOf(LeadingToken);
                while (index > -1)
                {
                    // Each pass removes the first character until no token remains; "x<leading>y"
                    // loses x, then <, leaving "leading>y".
                    text = text.Remove(0, 1);
                    index = text.IndexOf(LeadingToken);
                }
                index = text.IndexOf(StrippedToken);
                while (index > -1)
                {
                    // Removing the token's first character breaks that occurrence, so
                    // "a<stripped>b" becomes "astripped>b".
                    text = text.Remove(index, 1);
                    index = text.IndexOf(StrippedToken);
                }
                string field = string.Empty;
                ArgumentText.SplitFirstField(ref text, ref field);
                field = field.Trim();
                // Drops the first character of the trimmed field; an empty field throws here.
                field = field.Remove(0, 1);
                int id;
                if (int.TryParse(field, out id))
                {
                    referenceId = id;
                }
                else
                {
                    referenceId = -1;
                }
                IsActive = false;
                Kind = ParseState2.Parsed;
                return;
            case ParseState2.Parsed:
                target = FindById(referenceId, Registry) as ReferencedItem;
                if (target != null)
                {
                    IsActive = true;
                    Kind = ParseState2.Resolved;
                    return;
                }
                // When no match is found, Kind stays Parsed, so a later call retries the lookup.
                break;
            case ParseState2.Resolved:
                IsActive = true;
                break;
        }
    }

    internal void Attach(CachedNode node)
    {
    }
}
