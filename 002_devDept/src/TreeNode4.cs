/// <summary>
/// Binary tree node with a priority, a depth and its own point buffer; a node with no children is a
/// leaf.
/// </summary>
sealed class TreeNode4
{
    int priority;
    TreeNode4 left;
    TreeNode4 right;
    PointBuffer buffer;
    int depth;

    #region public TreeNode4()

    public TreeNode4()
    {
        this.buffer = new PointBuffer();
        priority = 0;
        depth = 0;
    }

    #endregion

    #region public bool IsBefore(TreeNode4 other)

    /// <summary>
    /// Strict comparison, so nodes with equal priority are not before each other; other must not be
    /// null.
    /// </summary>
    public bool IsBefore(TreeNode4 other)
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

    #region public void SetLeft(TreeNode4 value)

    public void SetLeft(TreeNode4 value)
    {
        this.left = value;
    }

    #endregion

    #region public TreeNode4 GetLeft()

    public TreeNode4 GetLeft()
    {
        return this.left;
    }

    #endregion

    #region public void SetRight(TreeNode4 value)

    public void SetRight(TreeNode4 value)
    {
        this.right = value;
    }

    #endregion

    #region public TreeNode4 GetRight()

    public TreeNode4 GetRight()
    {
        return this.right;
    }

    #endregion

    #region public bool IsLeaf()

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
