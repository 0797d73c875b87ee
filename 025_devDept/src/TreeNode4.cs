/// <summary>
/// Doubly linked node pairing an integer priority with a NodeData payload.
/// </summary>
internal sealed class PriorityLineNode
{
    internal int Priority;
    internal NodeData Payload;
    internal PriorityLineNode PreviousLine;
    internal PriorityLineNode NextLine;

    public PriorityLineNode()
    {
    }
}
