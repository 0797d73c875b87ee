/// <summary>
/// Node of a doubly linked list that carries a long value and links forward and back.
/// </summary>
internal sealed class LinkedNode
{

	public long Value;


	public LinkedNode Next;


	public LinkedNode Previous;
}
