/*
 * A cached node that points at two other registry nodes by numeric id, resolved in stages driven
 * by Kind. An Unparsed node reads both ids out of Body. A Parsed node looks them up in Registry. A
 * Resolved node just stays active. The constructor runs only the first stage, so a further Resolve
 * call is needed before Target2 or Source can be set.
 */
using System.Collections;

internal sealed class IndexedNodeReference : CachedNode
{
    private int firstId;
    private int secondId;
    internal avt Target2;
    internal bti Source;

    internal IndexedNodeReference(int id, string typeName, string body, Hashtable registry)
        : base(id, typeName, body, registry)
    {
        // Stays -1 until the body has been parsed.
        secondId = -1;
        Source = null;
        Resolve();
    }

    internal override void Resolve()
    {
        IsActive = false;
        ParseState2 kind = Kind;
        switch (kind)
        {
            default:
                return;

            case ParseState2.Unparsed:
                string body = Body;
                string field = string.Empty;
                int value = -1;

                ArgumentText.SplitFirstField(ref body, ref field);
                field = field.Trim();
                // The first character of each trimmed field is dropped before parsing, so "x12"
                // gives 12. An empty field would make Remove throw. A failed parse leaves the id
                // at 0.
                field = field.Remove(0, 1);
                int.TryParse(field, out value);
                firstId = value;

                ArgumentText.SplitFirstField(ref body, ref field);
                field = field.Trim();
                field = field.Remove(0, 1);
                int.TryParse(field, out value);
                secondId = value;

                IsActive = false;
                Kind = ParseState2.Parsed;
                return;

            case ParseState2.Parsed:
                // Either lookup succeeding marks the node active and Resolved. If both fail, Kind
                // stays Parsed, so a later call retries the lookups.
                Target2 = FindById(firstId, Registry) as avt;
                if (Target2 != null)
                {
                    IsActive = true;
                    Kind = ParseState2.Resolved;
                }

                Source = FindById(secondId, Registry) as bti;
                if (Source != null)
                {
                    IsActive = true;
                    Kind = ParseState2.Resolved;
                    return;
                }
                break;

            case ParseState2.Resolved:
                IsActive = true;
                break;
        }
    }
}
