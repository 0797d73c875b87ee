/*
 * Represents an immutable point with double coordinates built from decimal, int or double values.
 * The offset methods return new points instead of changing this one. Equality compares both
 * coordinates with exact ==, so a point holding NaN never equals any point, itself included.
 */
using System.Diagnostics;

internal struct Point2D2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double x;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double y;

    [DebuggerStepThrough]
    public Point2D2(decimal width, decimal height)
    {
        x = (double)width;
        y = (double)height;
    }

    [DebuggerStepThrough]
    public Point2D2(int width, int height)
    {
        x = width;
        y = height;
    }

    [DebuggerStepThrough]
    public Point2D2(double width, double height)
    {
        x = width;
        y = height;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly Point2D2 zero = new Point2D2(decimal.Zero, decimal.Zero);
    public static Point2D2 GetZero()
    {
        return zero;
    }

    public double GetX()
    {
        return x;
    }

    public double GetY()
    {
        return y;
    }

    public Point2D2 OffsetX(double @delta)
    {
        return new Point2D2(GetX() + @delta, GetY());
    }

    public Point2D2 OffsetY(double @delta)
    {
        return new Point2D2(GetX(), GetY() + @delta);
    }

    public Point2D2 Offset(double deltaX, double deltaY)
    {
        return new Point2D2(GetX() + deltaX, GetY() + deltaY);
    }

    public override bool Equals(object @object)
    {
        return @object is Point2D2 && ((Point2D2)@object).GetX() == GetX() && ((Point2D2)@object).GetY() == GetY();
    }

    public override int GetHashCode()
    {
        return (GetX(), GetY()).GetHashCode();
    }

    public override string ToString()
    {
        // Numbers are formatted with the invariant culture, so the decimal separator does not
        // depend on the machine; the text around them comes from three lookup strings.
        return ResourceStrings.GetString(984727960) + GetX().ToString(System.Globalization.CultureInfo.InvariantCulture) + ResourceStrings.GetString(984727954) + GetY().ToString(System.Globalization.CultureInfo.InvariantCulture) + ResourceStrings.GetString(984722770);
    }
}
