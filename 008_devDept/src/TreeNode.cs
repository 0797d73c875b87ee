/// <summary>
/// Binary tree node with a level, a LongPair payload and two child links.
/// </summary>
internal sealed class PairTreeNode
{
    public int level;
    public LongPair payload;
    public PairTreeNode left;
    public PairTreeNode right;
}
