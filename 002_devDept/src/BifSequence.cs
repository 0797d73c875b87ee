using System.Collections.Generic;

/// <summary>
/// Yields each item and then its descendants depth first, in list order.
/// </summary>
internal sealed class BifSequence
{
    internal BifSequence(
        IReadOnlyList<NodeBase
        > items)
    {
        this.items =
            items;
    }

    public IReadOnlyList<NodeBase
        >
        GetItems()
    {
        return
            items;
    }

    public IEnumerable<NodeBase
        >
        Flatten()
    {
        foreach (var node in GetItems())
        {
            foreach (var descendant in SelfAndDescendants(node))
            {
                yield
                    return
                        descendant;
            }
        }
    }

    /// <summary>
    /// Yields the node before its children, at each level; recursion depth grows with tree depth
    /// and a cycle would never end.
    /// </summary>
    private static IEnumerable<NodeBase
        >
        SelfAndDescendants(NodeBase
                node)
    {
        yield
            return
                node;
        foreach (var child in
                 node.tdn())
        {
            foreach (var descendant in
                     SelfAndDescendants(child))
            {
                yield
                    return
                        descendant;
            }
        }
    }

    private readonly IReadOnlyList<NodeBase
            >
        items;
}
