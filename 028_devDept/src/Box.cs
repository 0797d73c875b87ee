using System;

/// <summary>
/// An axis-aligned rectangle given by its left, bottom, right and top edges.
/// </summary>
internal struct Box
{
    private readonly double left;
    private readonly double bottom;
    private readonly double right;
    private readonly double top;

    public Box(double left, double bottom, double right, double top)
    {
        this.left = left;
        this.bottom = bottom;
        this.right = right;
        this.top = top;
    }

    public Box(Coordinate bottomLeft, Coordinate topRight)
        : this(bottomLeft.GetX(), bottomLeft.GetY(), topRight.GetX(), topRight.GetY())
    {
    }

    public double Left()
    {
        return left;
    }

    public double Bottom()
    {
        return bottom;
    }

    public double Right()
    {
        return right;
    }

    public double Top()
    {
        return top;
    }

    public double Width()
    {
        return right - left;
    }

    public double Height()
    {
        return top - bottom;
    }

    public double Area()
    {
        return Width() * Height();
    }

    public Coordinate Center()
    {
        return new Coordinate((left + right) / 2d, (bottom + top) / 2d);
    }
}
