/*
 * A vector of doubles with component access, comparison and arithmetic helpers. Its dimension is
 * the static Size, shared by every instance and overwritten by the sized, two- and three-component
 * constructors. Length, IsZero, AreEqual, AreEqualWithTolerance and the list constructor read that
 * shared Size rather than each vector's own count. Dot, Normalize, Subtract, Scale and Divide loop
 * up to Length, while Add and ToString use the stored list directly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal class Vector2
{
    /// <summary>
    /// Shared by all instances; the last constructor that sets it decides the dimension for every
    /// vector.
    /// </summary>
    public static int Size;

    /// <summary>
    /// Size is only the initial capacity here, so the list starts empty.
    /// </summary>
    private List<double> values = new List<double>(Size);

    public Vector2()
    { }

    public Vector2(Vector2 a)
    {
        values = new List<double>(a.values);
    }

    public Vector2(int size)
    {
        Size = size;
        values = new List<double>(size);
    }

    /// <summary>
    /// Copies at most Size leading elements; with Size 2, an input of three values keeps the first
    /// two.
    /// </summary>
    public Vector2(List<double> coord)
    {
        if (Size == coord.Count)
        {
            ListHelpers.CopyRangeInto(0, coord.Count, coord, 0, values);
        }
        else if (Size > coord.Count)
        {
            ListHelpers.CopyRangeInto(0, coord.Count, coord, 0, values);
        }
        else
        {
            ListHelpers.CopyRangeInto(0, Size, coord, 0, values);
        }
    }


    public Vector2(double x, double y)
    {
        Size = 2;
        values.Add(x);
        values.Add(y);
    }

    public Vector2(double x, double y, double z)
    {
        Size = 3;
        values.Add(x);
        values.Add(y);
        values.Add(z);
    }

    public int Length() { return Size; }

    [IndexerName("anyj")]
    public double this[uint i]
    {
        get { return values[(int)i]; }
        set { values[(int)i] = value; }
    }

    public void SetZero()
    {
        ListHelpers.FillDoubleRange(0, values.Count, values, 0u);
    }

    public void SetOne()
    {
        ListHelpers.FillDoubleRange(0, values.Count, values, 1u);
    }

    /// <summary>
    /// Sets every component to zero, then sets component a to 1.
    /// </summary>
    public void SetUnit(uint a)
    {
        ListHelpers.FillDoubleRange(0, values.Count, values, 0u);
        values[(int)a] = 1.0;
    }

    public double GetX()
    {
        return values[0];
    }

    public void SetX(double a)
    {
        values[0] = a;
    }

    public double GetY()
    {
        return values[1];
    }

    public void SetY(double a)
    {
        values[1] = a;
    }

    public double GetZ()
    {
        return values[2];
    }

    public void SetZ(double a)
    {
        values[2] = a;
    }

    /// <summary>
    /// True when each of the first Size components has an absolute value below 1e-08.
    /// </summary>
    public static bool IsZero(Vector2 a)
    {
        bool b = Math.Abs(a.values[0]) < 1e-08;
        for (uint i = 1; i < Size; ++i)
            b = b && Math.Abs(a.values[(int)i]) < 1e-08;
        return b;
    }

    public static double Magnitude(Vector2 a)
    {
        return Math.Sqrt(Dot(a, a));
    }

    public static double Dot(Vector2 a, Vector2 b)
    {
        double c = a.values[0] * b.values[0];
        for (uint i = 1; i < a.Length(); ++i)
        {
            c = c + a.values[(int)i] * b.values[(int)i];
        }
        return c;
    }

    /// <summary>
    /// Scales the vector in place and returns its previous length; (3,4) becomes (0.6,0.8) and
    /// returns 5. A zero vector gives 0/0, so every component becomes NaN.
    /// </summary>
    public static double Normalize(Vector2 a)
    {
        double norm = Math.Sqrt(Dot(a, a));
        for (int i = 0; i < a.Length(); ++i)
            a.values[i] /= norm;
        return norm;
    }

    public static bool AreEqual(Vector2 a, Vector2 b)
    {
        for (uint i = 0; i < Size; ++i)
            if (!AngleMath.AreEqual(a.values[(int)i], b.values[(int)i]))
                return false;
        return true;
    }

    /// <summary>
    /// Each component must be within tolerance c, as judged by AngleMath.AreWithin.
    /// </summary>
    public static bool AreEqualWithTolerance(Vector2 a, Vector2 b, double c)
    {
        for (uint i = 0; i < Size; ++i)
            if (!AngleMath.AreWithin(a.values[(int)i], b.values[(int)i], c))
                return false;
        return true;
    }

    /// <summary>
    /// The result starts empty with capacity Length, so the differences are appended rather than
    /// assigned. Constructing it also sets the shared Size again.
    /// </summary>
    public static Vector2 Subtract(Vector2 a, Vector2 b)
    {
        Vector2 c = new Vector2(a.Length());
        for (uint i = 0; i < a.Length(); ++i)
        {
            c.values.Add(a.values[(int)i] - b.values[(int)i]);
        }
        return c;
    }

    /// <summary>
    /// Copies a's values into the result first, so a is left unchanged; b is then added component
    /// by component.
    /// </summary>
    public static Vector2 Add(Vector2 a, Vector2 b)
    {
        Vector2 c = new Vector2(a.Length());
        c.values = new List<double>(a.values);
        for (uint i = 0; i < c.values.Count; ++i)
        {
            c.values[(int)i] += b.values[(int)i];
        }
        return c;
    }
    /// <summary>
    /// The empty list is grown to a's count, filled with 0.0, before the products are written into
    /// it.
    /// </summary>
    public static Vector2 Scale(Vector2 a, double b)
    {
        Vector2 c = new Vector2();
        ListHelpers.ResizeList(c.values, a.values.Count, 0.0);
        for (int i = 0; i < c.Length(); ++i)
            c.values[i] = a.values[i] * b;

        return c;
    }

    /// <summary>
    /// c refers to a itself, so a is divided in place and the same instance is returned.
    /// </summary>
    public static Vector2 Divide(Vector2 a, double b)
    {
        Vector2 c = a;
        for (int i = 0; i < c.Length(); ++i)
            c.values[i] /= b;
        return c;
    }

    public static bool IsDifferent(uint a, uint b)
    {
        return (a != b);
    }


    /// <summary>
    /// Prints only the first two components, even for a three-component vector.
    /// </summary>
    public override string ToString()
    {
        return $"({values[0]},{values[1]})";
    }
}
