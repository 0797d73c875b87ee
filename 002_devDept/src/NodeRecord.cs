/// <summary>
/// Mutable node holding a timestamp, two links and a parent.
/// </summary>
internal sealed class NodeRecord
{
    public NodeRecord()
    {
    }

    internal long Timestamp;

    internal Link Left;

    internal Link Right;

    internal NodeRecord Parent;
}
