/*
 * Wraps a fixed list of top-level BookmarkNode trees and flattens them into one depth-first,
 * pre-order stream: each top-level node in list order, followed by its whole subtree before the
 * next top-level node starts.
 */
using System.Collections.Generic;

internal sealed class BifSequence
{
    internal BifSequence(
        IReadOnlyList<BookmarkNode
        > items)
    {
        this.items =
            items;
    }

    public IReadOnlyList<BookmarkNode
        >
        GetItems()
    {
        return
            items;
    }

    public IEnumerable<BookmarkNode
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
    /// Yields the node first, then recurses into each child in GetChildren order, so for A with
    /// children B (which has child C) and D the order is A, B, C, D.
    /// </summary>
    private static IEnumerable<BookmarkNode
        >
        SelfAndDescendants(BookmarkNode
                node)
    {
        yield
            return
                node;
        foreach (var child in
                 node.GetChildren())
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

    private readonly IReadOnlyList<BookmarkNode
            >
        items;
}
