/// <summary>
/// A singly linked list node that holds a long offset and the next node.
/// </summary>
internal sealed class LinkNode
{
	internal long offset;

	internal LinkNode next;
}
