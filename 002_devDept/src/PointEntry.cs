/// <summary>
/// Pairs a Point2D2 built from x and y with an integer order.
/// </summary>
internal sealed class PointEntry
{
    internal Point2D2 Point;
    internal int Order;

    public PointEntry(double x, double y, int order)
    {
        this.Point = new Point2D2(x, y);
        Order = order;
    }
}
