/// <summary>
/// Node with links to the previous and next line; nothing here keeps the two links consistent.
/// </summary>
internal sealed class TreeNode4
{
    internal int Priority;
    internal NodeData Payload;
    internal TreeNode4 PreviousLine;
    internal TreeNode4 NextLine;

    public TreeNode4()
    {
    }
}
