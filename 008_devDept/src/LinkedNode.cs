/// <summary>
/// Doubly linked list node carrying a long value, with public links both ways.
/// </summary>
internal sealed class LinkedNode
{
    public long value;
    public LinkedNode next;
    public LinkedNode previous;
}
