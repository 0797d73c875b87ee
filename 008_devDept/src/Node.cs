/// <summary>
/// Singly linked node holding a long value and a reference to the next node.
/// </summary>
internal sealed class LinkedValueNode
{
	public long Value;
	public LinkedValueNode Next;
}
