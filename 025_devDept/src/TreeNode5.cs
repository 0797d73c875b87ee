/// <summary>
/// Node of a linked tree structure.
/// </summary>
internal sealed class TreeNode5
{
    internal LongPair Left;
    internal LongPair Right;
    internal LongPair Up;
    internal LongPair Down;
    internal double Weight;
    internal Parameters Tag;
    internal Payload Label;
    internal int Low;
    internal int High;
    internal int Depth;
    internal int Size;
    internal TreeNode5 Parent;
    internal TreeNode5 Sibling;
    internal TreeNode5 Next;
    internal TreeNode5 Previous;
    internal TreeNode5 Root;
    internal TreeNode5 Successor;
    internal TreeNode5 Predecessor;

    /// <summary>
    /// The constructor assigns nothing. Every reference field starts null and every number starts
    /// at zero until a caller sets it.
    /// </summary>
    public TreeNode5()
    {
    }
}
