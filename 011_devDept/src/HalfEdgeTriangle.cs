using devDept.Geometry;

/// <summary>
/// Triangle with three directed edges that form the cycle V1→V2→V3→V1.
/// </summary>
internal sealed class HalfEdgeTriangle : IndexTriangle
{
    /// <summary>
    /// This edge starts at V1 and ends at V2
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TriangleEdge EdgeAB;

    /// <summary>
    /// This edge starts at V2 and ends at V3
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TriangleEdge EdgeBC;

    /// <summary>
    /// This edge starts at V3 and ends at V1
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TriangleEdge EdgeCA;

    public HalfEdgeTriangle(int v1, int v2, int v3) : base(v1, v2, v3)
    {
        // Edges
        EdgeAB = new TriangleEdge(v1, v2, this);
        EdgeBC = new TriangleEdge(v2, v3, this);
        EdgeCA = new TriangleEdge(v3, v1, this);

        // Neighbors
        EdgeAB.NeighborB = EdgeBC;
        // For every edge, NeighborB is the following edge of the cycle and NeighborC the preceding
        // one.
        EdgeAB.NeighborC = EdgeCA;
        EdgeBC.NeighborB = EdgeCA;
        EdgeBC.NeighborC = EdgeAB;
        EdgeCA.NeighborB = EdgeAB;
        EdgeCA.NeighborC = EdgeBC;
    }

    /// <summary>
    /// Vertex order is kept, so the edge directions follow the source triangle's winding.
    /// </summary>
    public HalfEdgeTriangle(IndexTriangle t) : this(t.V1, t.V2, t.V3) { }
}
