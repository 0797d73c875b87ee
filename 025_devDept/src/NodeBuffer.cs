/// <summary>
/// Holds a grid of ContourNode2 values with its column and row counts.
/// </summary>
internal sealed class NodeBuffer
{
    public ContourNode2[] Nodes;
    public uint Columns;
    public uint Rows;

    public NodeBuffer()
    {
    }
}
