using System;

/// <summary>
/// The node tags of DomainGraph and the filter over them, kept apart so that the walkers can be
/// built before the rest of the graph.
/// </summary>
partial class DomainGraph
{
    /// <summary>
    /// Tag of a removed node. Every active-node test treats tags greater than this, and not equal
    /// to PendingTag, as live.
    /// </summary>
    public static int ExcludedTag()
    {
        return -(2);
    }
    /// <summary>
    /// Tag for a node waiting for removal; RemoveDeadNodes drops every node that carries it.
    /// </summary>
    public static int PendingTag()
    {
        return -(1);
    }
    internal sealed class TagView : ElementFilter
    {
        private readonly IIntVector tags;
        public TagView(IIntVector tags)
        {
            this.tags = tags;
        }
        public bool IsValidTag(uint node)
        {
            return (node < this.tags.GetLength()) && (this.tags.GetAt(node) > DomainGraph.ExcludedTag() && !(this.tags.GetAt(node) == -1));
        }
        public bool HasTag(uint node, uint tag)
        {
            return this.tags.GetAt(node) == Convert.ToInt32(tag);
        }
        public override bool Accepts(uint node)
        {
            return this.IsValidTag(node);
        }
    }
}
