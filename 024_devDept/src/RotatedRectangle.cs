/*
 * Four-corner shape whose width and height are derived rather than given. The angle of the edge
 * from the third to the fourth corner drives a rotation of the corners. The resulting extents are
 * cached in two fields that start as NaN and are filled on first use. Every coordinate constructor
 * funnels into the four-point constructor, and Offset builds a fresh value, so each new instance
 * starts with an empty cache.
 */
using System;

internal struct RotatedRectangle
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly DoublePoint firstCorner;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly DoublePoint secondCorner;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly DoublePoint fourthCorner;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly DoublePoint thirdCorner;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private double width;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private double height;

    public RotatedRectangle(DoublePoint first, DoublePoint second) : this(first.GetX(), first.GetY(), second.GetX(), second.GetY())
    {
    }

    public RotatedRectangle(short x1, short y1, short x2, short y2) : this((double)x1, (double)y1, (double)x2, (double)y2)
    {
    }

    /// <summary>
    /// Corner layout: first (x1,y2), second (x2,y2), third (x1,y1), fourth (x2,y1). The
    /// third-to-fourth edge runs along x and the third-to-first edge along y.
    /// </summary>
    public RotatedRectangle(double x1, double y1, double x2, double y2) : this(new DoublePoint(x1, y2), new DoublePoint(x2, y2), new DoublePoint(x1, y1), new DoublePoint(x2, y1))
    {
    }

    public RotatedRectangle(DoublePoint first, DoublePoint second, DoublePoint third, DoublePoint fourth)
    {
        firstCorner = first;
        secondCorner = second;
        thirdCorner = third;
        fourthCorner = fourth;
        // NaN marks the size as not yet computed; ComputeSize fills both fields in one pass.
        width = double.NaN;
        height = double.NaN;
    }

    public readonly DoublePoint FirstCorner()
    {
        return firstCorner;
    }

    public readonly DoublePoint SecondCorner()
    {
        return secondCorner;
    }

    public readonly DoublePoint FourthCorner()
    {
        return fourthCorner;
    }

    public readonly DoublePoint ThirdCorner()
    {
        return thirdCorner;
    }

    public DoublePoint Center()
    {
        // Plain average of the four corners: (0,0), (4,0), (0,2) and (4,2) give (2,1).
        double x = (FourthCorner().GetX() + SecondCorner().GetX() + FirstCorner().GetX() + ThirdCorner().GetX()) / 4.0;
        double y = (FourthCorner().GetY() + SecondCorner().GetY() + FirstCorner().GetY() + ThirdCorner().GetY()) / 4.0;
        return new DoublePoint(x, y);
    }

    public double Width()
    {
        // The cache lives in this struct value, so a copy taken before the first call computes the
        // size again by itself.
        if (double.IsNaN(width))
        {
            ComputeSize();
        }

        return width;
    }

    public double Height()
    {
        if (double.IsNaN(height))
        {
            ComputeSize();
        }

        return height;
    }

    public double Angle()
    {
        // Converts radians to degrees, so π/2 becomes 90.
        return AngleInRadians() * 180.0 / Math.PI;
    }

    public double Area()
    {
        return Math.Abs(Width() * Height());
    }

    public double MinX()
    {
        // Compares only the first and second corners, which share one y in the layout; with x1=5
        // and x2=1 the result is 1.
        if (!(FirstCorner().GetX() < SecondCorner().GetX()))
        {
            return SecondCorner().GetX();
        }

        return FirstCorner().GetX();
    }

    public double MinY()
    {
        if (!(FirstCorner().GetY() > ThirdCorner().GetY()))
        {
            return ThirdCorner().GetY();
        }

        return FirstCorner().GetY();
    }

    public double MaxX()
    {
        // Larger x of the third and fourth corners only; on a tie the third corner's value is
        // returned.
        if (!(FourthCorner().GetX() > ThirdCorner().GetX()))
        {
            return ThirdCorner().GetX();
        }

        return FourthCorner().GetX();
    }

    public double MaxY()
    {
        if (!(FourthCorner().GetY() < SecondCorner().GetY()))
        {
            return SecondCorner().GetY();
        }

        return FourthCorner().GetY();
    }

    public RotatedRectangle Offset(double dx, double dy)
    {
        // Every corner moves by the same amount, and the four-point constructor resets the size
        // cache of the new value.
        return new RotatedRectangle(FirstCorner().Offset(dx, dy), SecondCorner().Offset(dx, dy), ThirdCorner().Offset(dx, dy), FourthCorner().Offset(dx, dy));
    }

    private double AngleInRadians()
    {
        // Direction of the third-to-fourth edge. When those corners coincide, the third-to-first
        // edge turned back by 90 degrees is used instead. For (0,0) to (4,2), Atan2(0,4) gives 0;
        // with zero width, Atan2(2,0) − π/2 is also 0.
        if (!FourthCorner().Equals(ThirdCorner()))
        {
            return Math.Atan2(FourthCorner().GetY() - ThirdCorner().GetY(), FourthCorner().GetX() - ThirdCorner().GetX());
        }

        return Math.Atan2(FirstCorner().GetY() - ThirdCorner().GetY(), FirstCorner().GetX() - ThirdCorner().GetX()) - Math.PI / 2.0;
    }

    private void ComputeSize()
    {
        double angle = AngleInRadians();
        double cos = Math.Cos(angle);
        double sin = Math.Sin(angle);
        DoublePoint rotated, origin;
        // At angle 0 this matrix is the identity. Width is the x distance from the transformed
        // third to fourth corner, and height the y distance from third to first. For (0,0) to
        // (4,2) that gives width 4 and height 2.
        TransformMatrix rotation = new TransformMatrix(cos, -sin, 0.0, sin, cos, 0.0, 0.0, 0.0, 1.0);
        origin = rotation.Transform(ThirdCorner());
        rotated = rotation.Transform(FourthCorner());
        width = Math.Abs(rotated.GetX() - origin.GetX());
        rotated = rotation.Transform(FirstCorner());
        height = Math.Abs(rotated.GetY() - origin.GetY());
    }

    public override string ToString()
    {
        // Width and height are formatted with the invariant culture, so the decimal separator is
        // fixed, and calling them here may fill the size cache.
        return string.Format(StringTable.lha(873921928), FirstCorner(), Width().ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture), Height().ToString((IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
    }
}
