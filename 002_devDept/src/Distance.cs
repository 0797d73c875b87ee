using System;

/// <summary>
/// Mutable point or offset with three coordinates, used by the planar section solver and the
/// measured segments; a missing Z is 0. CopyFrom, GetLength, ScaleToUnitLength and Dot copy,
/// measure, normalise and take the dot product as their callers use them.
/// </summary>
internal sealed class Distance
{
    public double X;
    public double Y;
    public double Z;

    public Distance()
    {
    }

    public Distance(double x, double y)
    {
        X = x;
        Y = y;
    }

    public Distance(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public Distance(Distance other)
    {
        SetValues(other);
    }

    /// <summary>Copies the coordinates of another point.</summary>
    public void CopyFrom(Distance other)
    {
        SetValues(other);
    }

    public void SetValues(Distance other)
    {
        X = other.X;
        Y = other.Y;
        Z = other.Z;
    }

    /// <summary>Length of the offset.</summary>
    public double GetLength()
    {
        return Math.Sqrt(X * X + Y * Y + Z * Z);
    }

    /// <summary>Scales to unit length; a zero offset stays as it is.</summary>
    public void ScaleToUnitLength()
    {
        double length = GetLength();
        if (length != 0)
        {
            X /= length;
            Y /= length;
            Z /= length;
        }
    }

    public void Normalize()
    {
        ScaleToUnitLength();
    }

    /// <summary>Dot product with another offset.</summary>
    public double Dot(Distance other)
    {
        return X * other.X + Y * other.Y + Z * other.Z;
    }

    public static Distance operator +(Distance a, Distance b)
    {
        return new Distance(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    }

    public static Distance operator -(Distance a, Distance b)
    {
        return new Distance(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }

    public static Distance operator *(Distance a, double t)
    {
        return new Distance(a.X * t, a.Y * t, a.Z * t);
    }

    public static Distance operator *(double t, Distance a)
    {
        return a * t;
    }
}
