/// <summary>
/// An indirect reference of a document: the number of the object it points at and the object's
/// generation. Two references are equal when both numbers are.
/// </summary>
internal struct NodeKey : System.IEquatable<NodeKey>
{
    private readonly long number;
    private readonly int generation;

    public NodeKey(long number, int generation)
    {
        this.number = number;
        this.generation = generation;
    }

    public long GetNumber()
    {
        return number;
    }

    public int GetGeneration()
    {
        return generation;
    }

    public bool Equals(NodeKey other)
    {
        return number == other.number && generation == other.generation;
    }

    public override bool Equals(object obj)
    {
        return obj is NodeKey && Equals((NodeKey)obj);
    }

    public override int GetHashCode()
    {
        return (int)(number ^ (number >> 32)) * 397 ^ generation;
    }

    public override string ToString()
    {
        return number + " " + generation;
    }
}
