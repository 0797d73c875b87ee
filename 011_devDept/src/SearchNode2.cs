/// <summary>
/// Tree node with a parent back-link, two child links and its bounds.
/// </summary>
internal sealed class SearchNode2
{
	internal int Depth;

	internal bool IsLeaf;

	internal bool IsVisited;

	internal SearchNode2 Parent;

	internal LinkNode LeftChild;

	internal LinkNode RightChild;

	internal TreeNode2 Bounds;
}
