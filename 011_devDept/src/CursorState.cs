using System.Diagnostics;

/// <summary>
/// Refers to one side of an edge. Side must be 0 or 1, because 1 - Side gives the other side and
/// the arrays are indexed by it.
/// </summary>
internal struct CursorState
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal Contour2 Edge;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int Side;

    public Contour2 GetEdge()
    {
        return Edge;
    }

    public override string ToString()
    {
        if (Edge == null)
            return StringResources.GetString(923196689);
        return string.Format(StringResources.GetString(923196670), (object)Edge.hashValue);
    }

    public void CopyFlipped(ref CursorState target)
    {
        target.Edge = Edge;
        target.Side = 1 - Side;
    }

    public void Flip()
    {
        Side = 1 - Side;
    }

    public void LoadNeighbor(ref CursorState target)
    {
        target = Edge.caps[Side];
    }

    internal void LoadNeighborData(ref Edge3 target)
    {
        target = Edge.slots[Side];
    }

    public void LoadOpposite(ref CursorState target)
    {
        target = Edge.caps[1 - Side];
    }

    /// <summary>
    /// Replaces this cursor with the cursor stored for the other side of its edge.
    /// </summary>
    public void LoadOpposite()
    {
        this = Edge.caps[1 - Side];
    }

    /// <summary>
    /// records holds four entries: positions 0 and 1 are the face vertices by side, and positions 2
    /// and 3 are the second vertices, with 3 - Side being the opposite one.
    /// </summary>
    public TaggedPlanePoint GetFaceVertex()
    {
        return Edge.records[Side];
    }

    public TaggedPlanePoint GetOppositeFaceVertex()
    {
        return Edge.records[1 - Side];
    }

    internal void SetFaceVertex(TaggedPlanePoint point)
    {
        Edge.records[Side] = point;
    }

    internal void SetOppositeFaceVertex(TaggedPlanePoint point)
    {
        Edge.records[1 - Side] = point;
    }

    internal TaggedPlanePoint GetSecondVertex()
    {
        return Edge.records[2 + Side];
    }

    internal TaggedPlanePoint GetOppositeSecondVertex()
    {
        return Edge.records[3 - Side];
    }

    internal void SetSecondVertex(TaggedPlanePoint point)
    {
        Edge.records[2 + Side] = point;
    }

    internal void SetOppositeSecondVertex(TaggedPlanePoint point)
    {
        Edge.records[3 - Side] = point;
    }

    /// <summary>
    /// Links both ways, so each side stores the other. The stored values are copies of the cursors
    /// at the time of the call.
    /// </summary>
    internal void Link(ref CursorState other)
    {
        Edge.caps[Side] = other;
        other.Edge.caps[other.Side] = this;
    }

    internal void SetEdge(Contour2 edge)
    {
        // Writes into the cap stored on the edge for this side, not into this cursor.
        Edge.caps[Side].Edge = edge;
    }

    internal bool IsSame(CursorState other)
    {
        // Equal only for the same edge object and the same side.
        return ReferenceEquals(Edge, other.Edge) && Side == other.Side;
    }

    internal void SetData(GraphNode2 node)
    {
        Edge.slots[Side].Cell = node;
    }

    /// <summary>
    /// Only cap 0 is checked. Detach clears both caps, so either is enough after Detach.
    /// </summary>
    internal static bool IsBoundary(Contour2 edge)
    {
        return edge.caps[0].Edge == null;
    }

    internal static void Detach(Contour2 edge)
    {
        edge.caps[0].Edge = null;
        edge.caps[1].Edge = null;
    }
}
