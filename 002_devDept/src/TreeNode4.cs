/// <summary>
/// Binary tree node that holds an integer priority, optional left and right children, a depth and
/// its own PointBuffer created along with the node. Callers set the links, priority and depth
/// through setters. Nothing here keeps depth in line with the node's position or orders children by
/// priority.
/// </summary>
sealed class PriorityTreeNode
{
    int priority;
    PriorityTreeNode left;
    PriorityTreeNode right;
    PointBuffer buffer;
    int depth;

    #region public PriorityTreeNode()

    public PriorityTreeNode()
    {
        this.buffer = new PointBuffer();
        priority = 0;
        depth = 0;
    }

    #endregion

    #region public bool IsBefore(PriorityTreeNode other)

    /// <summary>
    /// A strictly lower priority comes first, so two nodes with equal priority are never before
    /// each other, and other must be non-null.
    /// </summary>
    public bool IsBefore(PriorityTreeNode other)
    {
        return this.priority < other.GetPriority();
    }

    #endregion

    #region public int GetPriority()

    public int GetPriority()
    {
        return this.priority;
    }

    #endregion

    #region public void SetPriority(int value)

    public void SetPriority(int value)
    {
        priority = value;
    }

    #endregion

    #region public void SetLeft(PriorityTreeNode value)

    public void SetLeft(PriorityTreeNode value)
    {
        this.left = value;
    }

    #endregion

    #region public PriorityTreeNode GetLeft()

    public PriorityTreeNode GetLeft()
    {
        return this.left;
    }

    #endregion

    #region public void SetRight(PriorityTreeNode value)

    public void SetRight(PriorityTreeNode value)
    {
        this.right = value;
    }

    #endregion

    #region public PriorityTreeNode GetRight()

    public PriorityTreeNode GetRight()
    {
        return this.right;
    }

    #endregion

    #region public bool IsLeaf()

    /// <summary>
    /// True only when both child links are null, which includes every newly created node.
    /// </summary>
    public bool IsLeaf()
    {
        return this.left == null && this.right == null;
    }

    #endregion

    #region public PointBuffer GetBuffer()

    public PointBuffer GetBuffer()
    {
        return this.buffer;
    }

    #endregion

    #region public void SetDepth(int value)

    public void SetDepth(int value)
    {
        depth = value;
    }

    #endregion

    #region public int GetDepth()

    public int GetDepth()
    {
        return this.depth;
    }

    #endregion
}
