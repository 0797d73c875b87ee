/// <summary>
/// Writes links between topology items into Output, with each item's two vertices from Topology
/// giving the grid element to write. A single-index visit stores uint.MaxValue there, and a paired
/// visit makes each of the two items' elements hold the other item's first vertex. A later visit
/// overwrites an earlier value at the same element.
/// </summary>
sealed class ConnectivityWriter :
    IndexVisitorBase
{
    public TopologySource Topology;

    public PixelGrid Output = new PixelGrid();

    public ConnectivityWriter(PixelGrid output, TopologySource topology)
    {
        Output = output;
        Topology = topology;
    }

    override public void Visit(uint index)
    {
        uint first = 0;
        uint second = 0;
        Topology.GetVertices(index, ref first, ref second);
        Output.SetElement(second, first, uint.MaxValue);
    }

    override public void Visit(uint index, uint other)
    {
        uint indexStart = 0;
        uint otherStart = 0;
        uint indexEnd = 0;
        uint otherEnd = 0;
        Topology.GetVertices(index, ref indexStart, ref indexEnd);
        Topology.GetVertices(other, ref otherStart, ref otherEnd);
        uint nextStart = otherStart;
        uint previousStart = indexStart;
        Output.SetElement(indexEnd, indexStart, nextStart);
        Output.SetElement(otherEnd, otherStart, previousStart);
    }
}
