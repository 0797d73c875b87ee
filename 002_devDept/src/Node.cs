/// <summary>
/// Binary tree node holding an integer weight, a payload and links to its left and right children.
/// </summary>
internal sealed class Node
{
    public int Weight;

    public NodePayload Payload;

    public Node Left;

    public Node Right;
}
