/*
 * Resolves a table block's references in two Resolve steps driven by Kind. From Unparsed, Resolve
 * reads two fields from Body into headerId and ColumnIndex and moves to Parsed. From Parsed, it
 * looks headerId up as a header and tries the node named by ColumnIndex against five types. It
 * moves to Resolved only when both a Footer header and a CompoundRecord body are found. The
 * constructor runs the first step, so another Resolve call is needed before any references are
 * filled.
 */
using System.Collections.Generic;

internal sealed class TableBlock : CachedNode
{
    private int headerId;

    internal int ColumnIndex;

    internal Footer Header;

    internal CompoundRecord Body2;

    internal Marker2 Footer;

    internal AlternateHeader Fallback;

    internal DataNode Trailer;

    internal TableExtra Extra;

    internal StyleNode Tail;


    internal TableBlock(int id, string name, string body, System.Collections.Hashtable registry) : base(id, name, body, registry)
    {
        // -1 marks the ids as not yet read; the Unparsed step overwrites both.
        headerId = -1;
        ColumnIndex = -1;
        Header = null;
        Body2 = null;
        Trailer = null;
        Extra = null;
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
                {
                    string rest = Body;
                    string field = string.Empty;
                    int parsed = -1;

                    ArgumentText.SplitFirstField(ref rest, ref field);
                    field = field.Trim();
                    field = field.Remove(0, 1);
                    // Each field is trimmed and loses its first character, so ' R3' gives 3.
                    // int.TryParse sets parsed to 0 when parsing fails, so a bad field yields id
                    // 0, not -1.
                    int.TryParse(field, out parsed);
                    headerId = parsed;

                    ArgumentText.SplitFirstField(ref rest, ref field);
                    field = field.Trim();
                    field = field.Remove(0, 1);
                    int.TryParse(field, out parsed);
                    ColumnIndex = parsed;

                    IsActive = false;
                    Kind = ParseState2.Parsed;
                    return;
                }

            case ParseState2.Parsed:
                {
                    // When the node is not a Footer, the same id is tried as an AlternateHeader
                    // and stored in Fallback instead.
                    Header = FindById(headerId, Registry) as Footer;
                    if (Header == null)
                    {
                        CachedNode node = FindById(headerId, Registry);
                        if (node != null)
                        {
                            Fallback = node as AlternateHeader;
                        }
                    }

                    // ColumnIndex is used as a registry id. The single node it names lands only in
                    // the fields whose type it matches, and the other fields get null.
                    Footer = FindById(ColumnIndex, Registry) as Marker2;
                    Trailer = FindById(ColumnIndex, Registry) as DataNode;
                    Body2 = FindById(ColumnIndex, Registry) as CompoundRecord;
                    Extra = FindById(ColumnIndex, Registry) as TableExtra;
                    Tail = FindById(ColumnIndex, Registry) as StyleNode;
                    // Without both the header and Body2 the block stays Parsed and inactive, and
                    // the next Resolve repeats the lookups.
                    if (Body2 != null && Header != null)
                    {
                        IsActive = true;
                        Kind = ParseState2.Resolved;
                        return;
                    }
                    break;
                }

            case ParseState2.Resolved:
                {
                    IsActive = true;
                    break;
                }
        }
    }
}
