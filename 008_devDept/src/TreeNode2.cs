/*
 * Tree node with a parent link, an ordered child list, a payload, a source, an entry list and a
 * flag. FirstChild and NextSibling together step through the tree in pre-order and return null
 * after the last node. IndexInParent must match the node's position in its parent's Children list,
 * which AddChild guarantees. Editing Children or IndexInParent directly breaks sibling traversal.
 */
using System.Collections.Generic;

internal class PayloadTreeNode
{
    private PayloadTreeNode parent;
    internal int IndexInParent;
    internal NodeKind Payload;
    internal NodeSource Source;
    private bool flag;
    internal List<LongPair> Entries = new List<LongPair>();
    internal List<PayloadTreeNode> Children = new List<PayloadTreeNode>();

    public PayloadTreeNode()
    {
    }

    public PayloadTreeNode Parent()
    {
        return parent;
    }

    public void SetParent(PayloadTreeNode node)
    {
        parent = node;
    }

    public bool GetDepthParity()
    {
        return IsEvenDepth();
    }

    public bool GetFlag()
    {
        return flag;
    }

    public void SetFlag(bool value)
    {
        flag = value;
    }

    /// <summary>
    /// Walks to the root counting ancestors, so a root is even (true), its children odd and
    /// grandchildren even again; the cost grows with depth.
    /// </summary>
    private bool IsEvenDepth()
    {
        bool even = true;
        for (PayloadTreeNode node = Parent(); node != null; node = node.Parent())
        {
            even = !even;
        }
        return even;
    }

    public int ChildCount()
    {
        return Children.Count;
    }

    public List<LongPair> GetEntries()
    {
        return Entries;
    }

    internal void AddChild(PayloadTreeNode child)
    {
        int index = Children.Count;
        Children.Add(child);
        child.SetParent(this);
        child.IndexInParent = index;
    }

    public PayloadTreeNode FirstChild()
    {
        if (Children.Count > 0)
        {
            return Children[0];
        }
        // A node without children defers to NextSibling, so FirstChild gives the pre-order
        // successor rather than strictly a child.
        return NextSibling();
    }

    internal PayloadTreeNode NextSibling()
    {
        if (Parent() == null)
        {
            return null;
        }

        // The last child climbs to its parent's next sibling, repeating upward until a later node
        // is found or the root returns null.
        if (IndexInParent == Parent().Children.Count - 1)
        {
            return Parent().NextSibling();
        }

        return Parent().Children[IndexInParent + 1];
    }
}
