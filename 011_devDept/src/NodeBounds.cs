/*
 * Plain holder pairing an integer index with X and Y coordinates.
 */
#nullable disable
internal sealed class NodeBounds
{
    public int Index;
    public double X;
    public double Y;

    public NodeBounds(int index, double x, double y)
    {
        this.Index = index;
        this.X = x;
        this.Y = y;
    }
}
