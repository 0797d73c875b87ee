/// <summary>
/// A singly linked node holding a long value and the following node.
/// </summary>
internal sealed class Node
{
	public long Value;
	public Node Next;
}
