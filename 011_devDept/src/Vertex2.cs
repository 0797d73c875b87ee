/// <summary>
/// Edge of the Voronoi diagram built by VoronoiBuilder: the bisector xrk*x + xrl*y = xrm of the
/// two sites in xro, its two end vertices in xrn (null while open) and its number xrp.
/// </summary>
internal sealed class Vertex2
{
    public double xrk;

    public double xrl;

    public double xrm;

    public NodeState[] xrn = new NodeState[2];

    public NodeState[] xro = new NodeState[2];

    public int xrp;
}
