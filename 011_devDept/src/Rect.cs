/// <summary>
/// Holds four edge values of a rectangle, set once by the constructor in left, top, right, bottom
/// order and read back through getters; nothing checks how the edges relate to each other.
/// </summary>
internal sealed class Rect
{
    private double left;
    private double top;
    private double right;
    private double bottom;

    public Rect(double a, double b, double c, double d)
    {
        this.left = a;
        this.top = b;
        this.right = c;
        this.bottom = d;
    }

    public double GetLeft()
    {
        return this.left;
    }

    public double GetTop()
    {
        return this.top;
    }

    public double GetRight()
    {
        return this.right;
    }

    public double GetBottom()
    {
        return this.bottom;
    }
}
