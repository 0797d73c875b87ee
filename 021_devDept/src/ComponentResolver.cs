/*
 * Resolves a reference from this element to another one by id. The constructor takes the id from
 * the record, and ResolveState looks it up through the inherited lqf with lpx. If the found
 * element is a NestedSectionLoader or an AssetEntry, it is kept in the matching field and asked to
 * resolve its own state.
 */
using System.Collections;

internal sealed class ComponentResolver : Element2
{
    internal NestedSectionLoader primary;
    internal AssetEntry secondary;
    private int targetId = -1;

    internal ComponentResolver(ConfigRecord record, Hashtable table)
        : base(record.ffa, record.fez, string.Empty, table)
    {
        // Replaces the -1 placeholder. If no element carries this id, ResolveState leaves both
        // fields unset.
        this.targetId = record.ffr(0, 0);
    }

    internal override void ResolveState()
    {
        Element2 element = this.lqf(this.targetId, this.lpx);
        if (element != null)
        {
            this.primary = (element as NestedSectionLoader);
            if (this.primary != null)
            {
                this.primary.ResolveState();
            }
            this.secondary = (element as AssetEntry);
            if (this.secondary != null)
            {
                this.secondary.ResolveState();
            }
        }
    }
}
