using System;
using System.Collections.Generic;

/// <summary>
/// A 3x3 affine matrix kept as its six free values: [A B 0; C D 0; E F 1]. A point (x, y) maps to
/// (A·x + C·y + E, B·x + D·y + F); products read left to right, so a.Multiply(b) applies a first.
/// </summary>
internal readonly struct TransformMatrix : IEquatable<TransformMatrix>
{
    public static readonly TransformMatrix Identity = new TransformMatrix(1d, 0d, 0d, 0d, 1d, 0d, 0d, 0d, 1d);

    public double A { get; }
    public double B { get; }
    public double C { get; }
    public double D { get; }
    public double E { get; }
    public double F { get; }

    /// <summary>
    /// The nine values row by row; the third column is taken to be (0, 0, 1).
    /// </summary>
    public TransformMatrix(double a, double b, double r0c2, double c, double d, double r1c2, double e, double f, double r2c2)
    {
        A = a;
        B = b;
        C = c;
        D = d;
        E = e;
        F = f;
    }

    public static TransformMatrix Create(double a, double b, double c, double d, double e, double f)
    {
        return new TransformMatrix(a, b, 0d, c, d, 0d, e, f, 1d);
    }

    public static TransformMatrix iwg(double a, double b, double c, double d, double e, double f)
    {
        return Create(a, b, c, d, e, f);
    }

    /// <summary>
    /// Six values a b c d e f.
    /// </summary>
    public static TransformMatrix FromArray(decimal[] values)
    {
        if (values == null || values.Length != 6)
        {
            throw new ArgumentException("A matrix needs 6 values, got " + (values == null ? 0 : values.Length) + ".", nameof(values));
        }
        return Create((double)values[0], (double)values[1], (double)values[2], (double)values[3], (double)values[4], (double)values[5]);
    }

    public static TransformMatrix iwh(decimal[] values)
    {
        return FromArray(values);
    }

    /// <summary>
    /// Four values a b c d (no translation) or six values a b c d e f.
    /// </summary>
    public static TransformMatrix FromValues(decimal[] values)
    {
        if (values != null && values.Length == 4)
        {
            return Create((double)values[0], (double)values[1], (double)values[2], (double)values[3], 0d, 0d);
        }
        return FromArray(values);
    }

    public TransformMatrix Multiply(TransformMatrix other)
    {
        return Create(
            A * other.A + B * other.C,
            A * other.B + B * other.D,
            C * other.A + D * other.C,
            C * other.B + D * other.D,
            E * other.A + F * other.C + other.E,
            E * other.B + F * other.D + other.F);
    }

    public DoublePoint Transform(DoublePoint point)
    {
        double x = point.GetX();
        double y = point.GetY();
        return new DoublePoint(A * x + C * y + E, B * x + D * y + F);
    }

    public RotatedRectangle Transform(RotatedRectangle rectangle)
    {
        return new RotatedRectangle(Transform(rectangle.FirstCorner()), Transform(rectangle.SecondCorner()), Transform(rectangle.ThirdCorner()), Transform(rectangle.FourthCorner()));
    }

    public IEnumerable<VectorPath> Transform(IEnumerable<VectorPath> paths)
    {
        foreach (VectorPath path in paths)
        {
            VectorPath result = new VectorPath();
            foreach (VectorPath.IPathSegment segment in path.Segments())
            {
                if (segment is VectorPath.MoveSegment move)
                {
                    DoublePoint p = Transform(move.Point());
                    result.MoveTo(p.GetX(), p.GetY());
                }
                else if (segment is VectorPath.LineSegment line)
                {
                    DoublePoint p = Transform(line.End());
                    result.LineTo(p.GetX(), p.GetY());
                }
                else if (segment is VectorPath.CubicSegment cubic)
                {
                    DoublePoint c1 = Transform(cubic.Control1());
                    DoublePoint c2 = Transform(cubic.Control2());
                    DoublePoint end = Transform(cubic.EndPoint());
                    result.CurveTo(c1.GetX(), c1.GetY(), c2.GetX(), c2.GetY(), end.GetX(), end.GetY());
                }
                else if (segment is VectorPath.CloseSegment)
                {
                    result.Close();
                }
            }
            yield return result;
        }
    }

    public bool Equals(TransformMatrix other)
    {
        return A == other.A && B == other.B && C == other.C && D == other.D && E == other.E && F == other.F;
    }

    public override bool Equals(object obj)
    {
        return obj is TransformMatrix other && Equals(other);
    }

    public override int GetHashCode()
    {
        int hash = A.GetHashCode();
        hash = hash * 31 + B.GetHashCode();
        hash = hash * 31 + C.GetHashCode();
        hash = hash * 31 + D.GetHashCode();
        hash = hash * 31 + E.GetHashCode();
        return hash * 31 + F.GetHashCode();
    }

    public override string ToString()
    {
        return A + ", " + B + ", " + C + ", " + D + ", " + E + ", " + F;
    }
}
