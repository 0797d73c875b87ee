/// <summary>
/// Immutable 2D vector of doubles. Scale and Subtract return new vectors, and Length is the
/// Euclidean norm sqrt(x*x + y*y), so (3, 4) gives 5. ToPoint turns the vector into a Point2.
/// </summary>
internal struct Vector2D2
{
    public double GetX() => x;

    public double GetY() => y;

    public Vector2D2 Scale(double factor)
    {
        return new Vector2D2(GetX() * factor, GetY() * factor);
    }

    public double Length()
    {
        double dy = GetY();
        double dx = GetX();
        return System.Math.Sqrt(dy * dy + dx * dx);
    }

    public Vector2D2 Subtract(Vector2D2 other)
    {
        return new Vector2D2(GetX() - other.GetX(), GetY() - other.GetY());
    }

    public Point2 ToPoint()
    {
        return new Point2(GetX(), GetY());
    }

    public override string ToString()
    {
        return string.Format(StringTable.Get(-909070574), GetX(), GetY());
    }

    private readonly double x;

    private readonly double y;

    public Vector2D2(double xValue, double yValue)
    {
        x = xValue;
        y = yValue;
    }
}
