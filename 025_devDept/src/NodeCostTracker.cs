/// <summary>
/// Keeps track of the cheapest candidate node while a graph is being traversed.
/// </summary>
internal sealed class NodeCostTracker
{
    /// <summary>
    /// BestCost starts at uint.MaxValue, so the first node considered with a smaller effective cost
    /// becomes the best candidate.
    /// </summary>
    public uint BestCost;
    public uint BestDistance;
    public uint BestNode;
    public IndexedSequence Costs;
    public IndexedSequence Visited;
    public readonly Graph Graph;
    /// <summary>
    /// For each node, counts how many added nodes neighbor it; the constructor sizes it to Costs
    /// and fills it with zeros.
    /// </summary>
    public IndexedSequence Distances = new IndexedSequence();
    /// <summary>
    /// A scratch list reused by IncrementNeighborCounts and cleared on each call.
    /// </summary>
    public IndexedSequence Neighbors = new IndexedSequence();

    public NodeCostTracker(Graph graph, IndexedSequence costs, IndexedSequence visited)
    {
        BestCost = uint.MaxValue;
        BestDistance = 0u;
        BestNode = 0u;
        Costs = costs;
        Visited = visited;
        Graph = graph;
        Distances.ResizeFill(costs.Length(), 0u);
    }

    /// <summary>
    /// Marks a node as taken and resets the current best candidate.
    /// </summary>
    public void AddNode(uint node)
    {
        // Resetting the best lets the next round of Consider calls choose afresh. The taken node's
        // cost becomes uint.MaxValue, so it ranks last from then on.
        BestCost = uint.MaxValue;
        BestDistance = 0u;
        Visited.Append(node);
        Costs.SetAt(node, uint.MaxValue);
        IncrementNeighborCounts(node);
    }

    /// <summary>
    /// Compares a node against the current best candidate.
    /// </summary>
    public bool Consider(uint node)
    {
        uint distance = Distances.GetAt(node);
        // The effective cost is the stored cost minus the neighbor count, so cost 10 with 3 added
        // neighbors ranks as 7. Ties go to the node with the larger count.
        uint cost = Costs.GetAt(node) - distance;
        if (cost < BestCost)
        {
            BestCost = cost;
            BestDistance = distance;
            BestNode = node;
        }
        else if (cost == BestCost && distance > BestDistance)
        {
            BestDistance = distance;
            BestNode = node;
        }
        // Always returns true, so a traversal that checks the result never stops early.
        return true;
    }

    public uint SelectBest()
    {
        return BestNode;
    }

    private void IncrementNeighborCounts(uint node)
    {
        Neighbors.Clear();
        Graph.CollectNeighbors(node, Neighbors);
        for (uint index = Neighbors.GetStartIndex(); index != Neighbors.GetEndIndex(); index++)
        {
            uint count = Distances.GetAt(Neighbors.GetAt(index));
            count++;
            Distances.SetAt(Neighbors.GetAt(index), count);
        }
    }
}
