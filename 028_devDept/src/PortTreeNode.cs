/// <summary>
/// Data-only tree node that holds a long key, left and right Port children and a parent link.
/// </summary>
internal sealed class PortTreeNode
{
    internal long Key;
    internal Port LeftChild;
    internal Port RightChild;
    internal PortTreeNode Parent;
}
