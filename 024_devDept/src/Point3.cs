/// <summary>
/// Immutable triple of integer coordinates read through X, Y and Z; the class does not override
/// Equals, so instances compare by reference.
/// </summary>
internal sealed class Point3
{
    private readonly int _x;
    private readonly int _y;
    private readonly int _z;

    public Point3(int x, int y, int z)
    {
        _x = x;
        _y = y;
        _z = z;
    }

    public int X()
    {
        return _x;
    }

    public int Y()
    {
        return _y;
    }

    public int Z()
    {
        return _z;
    }
}
