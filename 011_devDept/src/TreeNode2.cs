internal class TreeNode2
{
    internal TreeNode2 Parent;
    internal int IndexInParent;
    internal ClipperLib.JoinType Owner;
    internal ClipperLib.EndType Transform;
    private bool flagged;
    internal System.Collections.Generic.List<LongPair> Items = new System.Collections.Generic.List<LongPair>();
    internal System.Collections.Generic.List<TreeNode2> Children = new System.Collections.Generic.List<TreeNode2>();
    public TreeNode2()
    {
    }
    /// <summary>
    /// Returns true when the number of ancestors is even, so the root gives true.
    /// </summary>
    private bool GetDepthParity()
    {
        bool even = true;
        for (TreeNode2 node = Parent; node != null; node = node.Parent)
        {
            even = !even;
        }
        return even;
    }
    /// <summary> Retrieve the number of child nodes </summary>
    public int GetChildCount()
    {
        return Children.Count;
    }
    /// <summary>Direct retrieval of the contained entities</summary>
    public System.Collections.Generic.List<LongPair> GetItems()
    {
        return Items;
    }
    /// <summary>Attach a child node</summary>
    internal void AddChild(TreeNode2 child)
    {
        // IndexInParent must match the child's position in Children. GetNextSibling relies on
        // this, so children must be added only through this method.
        int index = Children.Count;
        Children.Add(child);
        child.Parent = this;
        child.IndexInParent = index;
    }
    /// <summary>
    /// A leaf falls through to the next node in depth-first order rather than returning null.
    /// </summary>
    public TreeNode2 GetFirstChild()
    {
        if (Children.Count > 0)
        {
            return Children[0];
        }
        return GetNextSibling();
    }
    /// <summary>Retrieve the next node for the depth first traversal</summary>
    /// <remarks>This property traverses the node tree in a depth first order.</remarks>
    internal TreeNode2 GetNextSibling()
    {
        // When a node is the last child, the search climbs to the nearest ancestor that has a
        // following sibling. It gives null only after the whole tree from the root is exhausted.
        if (Parent == null)
        {
            return null;
        }
        if (IndexInParent == (Parent.Children.Count - 1))
        {
            return Parent.GetNextSibling();
        }
        return Parent.Children[IndexInParent + 1];
    }
    /// <summary>Retrieve a list of child nodes</summary>
    public System.Collections.Generic.List<TreeNode2> GetChildren()
    {
        return Children;
    }
    /// <summary>Returns the parent node (null if this is the root)</summary>
    public TreeNode2 GetParent()
    {
        return Parent;
    }
    public bool HasOddDepth()
    {
        return GetDepthParity();
    }
    /// <summary>Return True if this node has been marked</summary>
    public bool IsFlagged()
    {
        return flagged;
    }
    /// <summary>Mark or unmark this node</summary>
    public void SetFlag(bool value)
    {
        flagged = value;
    }
}
