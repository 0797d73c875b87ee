/// <summary>
/// Pairs a cursor node with input and output tagged points; both hashing and the formatted text use
/// the node edge's hashValue.
/// </summary>
internal sealed class NodeHandle
{
    public CursorState Node;

    public TaggedPlanePoint Input;

    public TaggedPlanePoint Output;

    public NodeHandle()
    {
    }

    public override int GetHashCode()
    {
        return Node.Edge.hashValue;
    }

    public override string ToString()
    {
        return string.Format(StringResources.GetString(923149064), Node.Edge.hashValue);
    }
}
