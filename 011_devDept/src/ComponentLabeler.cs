/// <summary>
/// Level-structure visitor for ComponentTraversal.FloodFillLabeled, which TraceComponent repeats to
/// find a pseudo-peripheral vertex: the fills go on from Candidate, the vertex of least degree in the
/// deepest level of the last fill, as long as a fill reaches more levels than Depth, the most any
/// earlier fill reached. Once a fill reaches no deeper, Candidate is left at that fill's start.
/// </summary>
internal sealed class ComponentLabeler
{
    public uint Candidate;

    public uint Depth;

    private readonly UIntVector degrees;

    private bool pending;

    private uint offered = uint.MaxValue;

    private uint offeredLevel;

    private uint fillDepth;

    private uint fillVertex;

    private uint depthBefore;

    public ComponentLabeler(uint start, UIntVector degrees)
    {
        this.degrees = degrees;
        Candidate = start;
        Depth = 0u;
    }

    /// <summary>
    /// A vertex that Next did not hand out starts a new fill.
    /// </summary>
    public void Visit(uint vertex)
    {
        if (!pending)
        {
            fillVertex = vertex;
            fillDepth = 0u;
            depthBefore = Depth;
            Candidate = vertex;
            return;
        }

        pending = false;
        if (offeredLevel > fillDepth || offeredLevel == fillDepth && degrees.GetValueAt(vertex) < degrees.GetValueAt(fillVertex))
        {
            fillDepth = offeredLevel;
            fillVertex = vertex;
        }

        if (fillDepth > depthBefore)
        {
            Depth = fillDepth;
            Candidate = fillVertex;
        }
    }

    /// <summary>
    /// Keeps the vertex of least degree among those offered, with the level it would sit on.
    /// </summary>
    public bool Offer(uint vertex, uint level)
    {
        if (offered == uint.MaxValue || degrees.GetValueAt(vertex) < degrees.GetValueAt(offered))
        {
            offered = vertex;
            offeredLevel = level;
        }
        return true;
    }

    public uint Next()
    {
        uint vertex = offered;
        offered = uint.MaxValue;
        pending = true;
        return vertex;
    }
}
