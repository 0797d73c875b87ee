/// <summary>
/// Singly linked node that holds a long position and a reference to the next node.
/// </summary>
internal sealed class ChainNode
{
    public long Position;

    public ChainNode Next;
    public ChainNode()
    {
    }
}
