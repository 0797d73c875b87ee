/// <summary>
/// Resolves the node in stages, and each Resolve call first clears IsActive and then moves Kind
/// forward by at most one step. The constructor runs the first step. From Unparsed, it splits Body
/// into fields, discards the first field, strips the leading character from the next two and parses
/// them into FirstIndex and the second index, where a failed parse gives 0. From Parsed, if
/// FirstIndex finds no CompoundRecord in Registry, the two indices swap. The second index is then
/// looked up as each linked type. The node becomes Resolved and active only when PageObject and
/// either Table or ResourceDict are found; otherwise it stays Parsed. From Resolved, it only
/// reactivates.
/// </summary>
internal sealed class XrefSectionState : CachedNode
{
    internal int FirstIndex;

    private int secondIndex;

    internal Marker2 Table;

    internal CompoundRecord PageObject;

    internal Header ResourceDict;

    internal DataNode DataObject;

    internal CompositeNode Annotations;

    internal StyleNode Outline;

    internal adh FormFields;

    internal XrefSectionState(int id, string name, string body, System.Collections.Hashtable registry)
        : base(id, name, body, registry)
    {
        this.FirstIndex = -1;
        this.secondIndex = -1;
        this.PageObject = null;
        this.Table = null;
        this.ResourceDict = null;
        this.Outline = null;
        this.Resolve();
    }

    internal override void Resolve()
    {
        this.IsActive = false;
        switch (this.Kind)
        {
            case ParseState2.Unparsed:
                {
                    string remaining = this.Body;
                    string field = string.Empty;
                    int value = -1;
                    ArgumentText.SplitFirstField(ref remaining, ref field);
                    field = field.Trim();
                    field = field.Remove(0, 1);
                    ArgumentText.SplitFirstField(ref remaining, ref field);
                    field = field.Trim();
                    field = field.Remove(0, 1);
                    int.TryParse(field, out value);
                    this.FirstIndex = value;
                    ArgumentText.SplitFirstField(ref remaining, ref field);
                    field = field.Trim();
                    field = field.Remove(0, 1);
                    int.TryParse(field, out value);
                    this.secondIndex = value;
                    this.IsActive = false;
                    this.Kind = ParseState2.Parsed;
                    return;
                }

            case ParseState2.Parsed:
                {
                    this.PageObject = this.FindById(this.FirstIndex, this.Registry) as CompoundRecord;
                    if (this.PageObject == null)
                    {
                        int swap = this.secondIndex;
                        this.secondIndex = this.FirstIndex;
                        this.FirstIndex = swap;
                    }
                    this.Table = this.FindById(this.secondIndex, this.Registry) as Marker2;
                    this.ResourceDict = this.FindById(this.secondIndex, this.Registry) as Header;
                    this.DataObject = this.FindById(this.secondIndex, this.Registry) as DataNode;
                    this.Annotations = this.FindById(this.secondIndex, this.Registry) as CompositeNode;
                    this.Outline = this.FindById(this.secondIndex, this.Registry) as StyleNode;
                    this.FormFields = this.FindById(this.secondIndex, this.Registry) as adh;
                    this.PageObject = this.FindById(this.FirstIndex, this.Registry) as CompoundRecord;
                    if (this.PageObject != null && this.Table != null)
                    {
                        this.IsActive = true;
                        this.Kind = ParseState2.Resolved;
                        return;
                    }
                    else if (this.PageObject != null && this.ResourceDict != null)
                    {
                        this.IsActive = true;
                        this.Kind = ParseState2.Resolved;
                        return;
                    }
                    else
                    {
                        break;
                    }
                }

            case ParseState2.Resolved:
                {
                    this.IsActive = true;
                    return;
                }
        }
    }
}
