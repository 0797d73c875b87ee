/// <summary>
/// Holds a level, a payload and two children.
/// </summary>
internal sealed class TreeNode
{
    public int level;
    public LongPair payload;
    public TreeNode left;
    public TreeNode right;
}
