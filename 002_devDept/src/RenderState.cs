/// <summary>
/// Mutable node-range record holding a parent link, start and end nodes, and flags.
/// </summary>
internal sealed class NodeRangeState
{
	public int Count;
	public bool IsLeaf;
	public bool IsVisited;
	public NodeRangeState Parent;
	public Node Start;
	public Node End;
	public ListNodeBase Target;
}
