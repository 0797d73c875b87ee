/*
 * Links a node to a parent and to a list of children by id. The constructor reads the child ids
 * from the call's first argument and the parent id from its second, then resolves both against the
 * registry.
 */
using System.Collections.Generic;

internal sealed class NodeListReference : CachedNode
{
    internal List<CachedNode> Children;

    private int parentId = -1;

    internal CachedNode Parent;

    private System.Collections.Generic.List<int> childIds;

    internal NodeListReference(CallNode call, System.Collections.Hashtable registry) : base(call.index, call.name, string.Empty, registry)
    {
        childIds = new System.Collections.Generic.List<int>();

        call.GetIntArgs(0, ref childIds);
        parentId = call.GetInt(1, 0);
        Resolve();
    }

    internal override void Resolve()
    {
        CachedNode node = FindById(parentId, Registry);
        // If the parent id is not found, Parent keeps its previous value, which is null on the
        // first resolve.
        if (node != null)
        {
            Parent = node;
        }

        // Children is rebuilt on every call, and ids with no registry entry are skipped, so it can
        // end up shorter than childIds.
        Children = new List<CachedNode>();
        foreach (int childId in childIds)
        {
            node = FindById(childId, Registry);
            if (node != null)
            {
                Children.Add(node);
            }
        }
    }
}
