/// <summary>
/// Plain holder for a long value, Left and Right NodeData, and a parent.
/// </summary>
internal sealed class TreeNode3
{
	public long Value;

	public NodeData Left;

	public NodeData Right;

	public TreeNode3 Parent;
}
