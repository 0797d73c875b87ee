/// <summary>
/// Cuthill-McKee visitor for ComponentTraversal.FloodFill: of the unvisited neighbours offered, the
/// one of least degree is taken next. Each visited vertex is appended to labels (the visit order)
/// and its degree set to uint.MaxValue, the mark ConnectivityBuilder also gives vertices without
/// edges, so a visited vertex is never picked as a later seed.
/// </summary>
internal sealed class TraversalVisitor
{
    private readonly UIntVector degrees;

    private readonly UIntVector labels;

    private uint offered = uint.MaxValue;

    public TraversalVisitor(IndexedBuffer buffer, UIntVector degrees, UIntVector labels)
    {
        this.degrees = degrees;
        this.labels = labels;
    }

    public void Visit(uint vertex)
    {
        labels.Append(vertex);
        degrees.SetAt(vertex, uint.MaxValue);
    }

    /// <summary>
    /// Keeps the vertex if its degree is below the one kept so far; always asks for more.
    /// </summary>
    public bool Offer(uint vertex)
    {
        if (offered == uint.MaxValue || degrees.GetValueAt(vertex) < degrees.GetValueAt(offered))
            offered = vertex;
        return true;
    }

    /// <summary>
    /// Hands out the vertex kept by Offer and starts a new choice.
    /// </summary>
    public uint Next()
    {
        uint vertex = offered;
        offered = uint.MaxValue;
        return vertex;
    }
}
