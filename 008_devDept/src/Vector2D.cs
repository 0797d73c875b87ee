/*
 * Immutable pair of doubles. Each operation returns a new Vector2D or a derived number and leaves
 * the original unchanged.
 */
using System;

namespace RawGeometry;

internal struct Vector2D
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly System.Double x;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly System.Double y;

    public Vector2D(System.Double a, System.Double b)
    {
        x = a;
        y = b;
    }

    public System.Double GetX()
    {
        return x;
    }

    public System.Double GetY()
    {
        return y;
    }

    public Vector2D Scale(System.Double a)
    {
        return new Vector2D(GetX() * (a), GetY() * (a));
    }

    public System.Double Length()
    {
        System.Double a = GetX();
        System.Double b = GetY();
        // Euclidean length: for (3, 4), this is sqrt(9 + 16) = 5.
        return System.Math.Sqrt(a * (a) + b * (b));
    }

    public Vector2D Subtract(Vector2D a)
    {
        return new Vector2D(GetX() - a.GetX(), GetY() - a.GetY());
    }

    public Point2D2 ToPointF()
    {
        return new Point2D2(GetX(), GetY());
    }

    public override System.String ToString()
    {
        // Uses the current culture, so (1.5, 2) prints as "( 1.5, 2 )" where the decimal separator
        // is a dot.
        return System.String.Format("( {0}, {1} )", GetX(), GetY());
    }
}
