/*
 * An axis-aligned box held as two corners, Min and Max, with queries for its size, center and
 * corners. Ray, plane, box, sphere and point tests all go to CollisionMath with this box passed by
 * ref, and the by-value overloads just forward to the ref ones. Static helpers build boxes from
 * point arrays or spheres and merge two boxes. Equality, ==, != and hashing compare the corners
 * exactly. No member checks or enforces Min <= Max on any axis.
 */
using RawGeometry;

/// <summary>
/// Sequential layout with Pack = 4 fixes the memory order as Min then Max, with 4-byte packing.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
internal struct BoundingBox : System.IEquatable<BoundingBox>, System.IFormattable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FloatVector3 Min;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FloatVector3 Max;

    /// <summary>
    /// Stores the corners as given without sorting them, so swapped arguments produce negative
    /// width, height and depth.
    /// </summary>
    public BoundingBox(
        FloatVector3 a,
        FloatVector3 b)
    {
        Min = a;
        Max = b;
    }

    /// <summary>
    /// Extent along X; for Min.X = 1 and Max.X = 4 this gives 3, and an inverted box gives a
    /// negative value.
    /// </summary>
    public float GetWidth()
    {
        return Max.X - Min.X;
    }

    public float GetHeight()
    {
        return Max.Y - Min.Y;
    }

    public float GetDepth()
    {
        return Max.Z - Min.Z;
    }

    public FloatVector3
        GetSize()
    {
        // Component-wise difference, the same three values as GetWidth, GetHeight and GetDepth.
        return Max - Min;
    }

    public FloatVector3
        GetCenter()
    {
        // Midpoint of the corners: Min (0,0,0) and Max (2,4,6) give (1,2,3).
        return (Max + Min) * 0.5f;
    }

    public
        FloatVector3[]
        GetCorners()
    {
        // Eight slots, because the overload below writes indices 0 through 7.
        var corners = new FloatVector3[8];
        GetCorners(corners);
        return corners;
    }

    /// <summary>
    /// Writes into the caller's array, so it needs at least eight elements or it throws
    /// IndexOutOfRangeException. Indices 0–3 are the Max.Z face and 4–7 are the Min.Z face, each
    /// going (Min.X,Max.Y), (Max.X,Max.Y), (Max.X,Min.Y), (Min.X,Min.Y).
    /// </summary>
    public void GetCorners(
        FloatVector3[] a)
    {
        a[0] = new FloatVector3(Min.X, Max.Y, Max.Z);
        a[1] = new FloatVector3(Max.X, Max.Y, Max.Z);
        a[2] = new FloatVector3(Max.X, Min.Y, Max.Z);
        a[3] = new FloatVector3(Min.X, Min.Y, Max.Z);
        a[4] = new FloatVector3(Min.X, Max.Y, Min.Z);
        a[5] = new FloatVector3(Max.X, Max.Y, Min.Z);
        a[6] = new FloatVector3(Max.X, Min.Y, Min.Z);
        a[7] = new FloatVector3(Min.X, Min.Y, Min.Z);
    }

    /// <summary>
    /// Same test as the overload below, with the hit distance discarded.
    /// </summary>
    public bool Intersects(ref Ray a)
    {
        float distance;
        bool result = CollisionMath.RayIntersectsBox(ref a, ref this, out distance);
        return result;
    }

    public bool Intersects(ref Ray a, out float b)
    {
        return CollisionMath.RayIntersectsBox(ref a, ref this, out b);
    }

    /// <summary>
    /// Returns the hit as a point instead of a distance.
    /// </summary>
    public bool Intersects(ref Ray a, out
        FloatVector3
        b)
    {
        return CollisionMath.RayIntersectsBox(ref a, ref this, out b);
    }

    /// <summary>
    /// Returns CollisionMath's PlaneIntersection classification, not a bool.
    /// </summary>
    public
        PlaneIntersection
        Intersects(ref
        Plane
        a)
    {
        return CollisionMath.PlaneIntersectsBox(ref a, ref this);
    }

    public bool Intersects(
        ref
        BoundingBox
        a)
    {
        return CollisionMath.BoxIntersectsBox(ref this, ref a);
    }

    /// <summary>
    /// The parameter is already a copy, so passing it by ref cannot change the caller's box.
    /// </summary>
    public bool Intersects(
        BoundingBox
        a)
    {
        return Intersects(ref a);
    }

    public bool Intersects(
        ref
        BoundingSphere
        a)
    {
        return CollisionMath.BoxIntersectsSphere(ref this, ref a);
    }

    public bool Intersects(
        BoundingSphere
        a)
    {
        return Intersects(ref a);
    }

    public
        ContainmentType
        Contains(
        ref
        FloatVector3
        a)
    {
        return CollisionMath.BoxContainsPoint(ref this, ref a);
    }

    public
        ContainmentType
        Contains(
        FloatVector3
        a)
    {
        return Contains(ref a);
    }

    public
        ContainmentType
        Contains(
        ref
        BoundingBox
        a)
    {
        return CollisionMath.BoxContainsBox(ref this, ref a);
    }

    public
        ContainmentType
        Contains(
        BoundingBox
        a)
    {
        return Contains(ref a);
    }

    public
        ContainmentType
        Contains(
        ref
        BoundingSphere
        a)
    {
        return CollisionMath.BoxContainsSphere(ref this, ref a);
    }

    public
        ContainmentType
        Contains(
        BoundingSphere
        a)
    {
        return Contains(ref a);
    }

    /// <summary>
    /// Seeds min with float.MaxValue and max with float.MinValue (the most negative float), so the
    /// first point replaces both. Points (1,5,2) and (3,0,4) give Min (1,0,2) and Max (3,5,4). An
    /// empty array returns the inverted box Min = MaxValue, Max = MinValue, and null throws
    /// ArgumentNullException.
    /// </summary>
    public static void FromPoints(
        FloatVector3[] a,
        out BoundingBox b)
    {
        if (a == null)
        {
            throw new System.ArgumentNullException(StringTable.GetString(873904284));
        }

        var min = new FloatVector3(float.MaxValue);
        var max = new FloatVector3(float.MinValue);
        for (var i = 0; i < a.Length; i++)
        {
            FloatVector3.Min(ref min, ref a[i], out min);
            FloatVector3.Max(ref max, ref a[i], out max);
        }

        b = new BoundingBox(min, max);
    }

    /// <summary>
    /// Same algorithm as the out overload above, returning the box instead.
    /// </summary>
    public static
        BoundingBox
        FromPoints(
        FloatVector3[] a)
    {
        if (a == null)
        {
            throw new System.ArgumentNullException(StringTable.GetString(873904267));
        }

        var min = new FloatVector3(float.MaxValue);
        var max = new FloatVector3(float.MinValue);
        for (var i = 0; i < a.Length; i++)
        {
            FloatVector3.Min(ref min, ref a[i], out min);
            FloatVector3.Max(ref max, ref a[i], out max);
        }

        return new BoundingBox(min, max);
    }

    /// <summary>
    /// The box spans center ± radius on each axis: center (1,2,3) with radius 2 gives Min (-1,0,1)
    /// and Max (3,4,5). A negative radius yields an inverted box.
    /// </summary>
    public static void FromSphere(
        ref
        BoundingSphere
        a,
        out
        BoundingBox
        b)
    {
        b.Min =
            new FloatVector3(a.Center.X - a.Radius, a.Center.Y - a.Radius,
                a.Center.Z - a.Radius);
        b.Max =
            new FloatVector3(a.Center.X + a.Radius, a.Center.Y + a.Radius,
                a.Center.Z + a.Radius);
    }

    public static
        BoundingBox
        FromSphere(
        BoundingSphere
        a)
    {
        BoundingBox result;
        result.Min =
            new FloatVector3(a.Center.X - a.Radius, a.Center.Y - a.Radius,
                a.Center.Z - a.Radius);
        result.Max =
            new FloatVector3(a.Center.X + a.Radius, a.Center.Y + a.Radius,
                a.Center.Z + a.Radius);
        return result;
    }

    /// <summary>
    /// Smallest box enclosing both: the component-wise min of the Mins and max of the Maxes.
    /// (0,0,0)-(1,1,1) merged with (2,-1,0)-(3,0,5) gives (0,-1,0)-(3,1,5).
    /// </summary>
    public static void Merge(
        ref
        BoundingBox
        a,
        ref
        BoundingBox
        b,
        out
        BoundingBox
        c)
    {
        FloatVector3.Min(ref a.Min, ref b.Min,
            out c.Min);
        FloatVector3.Max(ref a.Max, ref b.Max,
            out c.Max);
    }

    public static
        BoundingBox
        Merge(
        BoundingBox
        a,
        BoundingBox
        b)
    {
        BoundingBox result;
        FloatVector3.Min(ref a.Min, ref b.Min,
            out result.Min);
        FloatVector3.Max(ref a.Max, ref b.Max,
            out result.Max);
        return result;
    }

    /// <summary>
    /// Exact comparison of both corners through ValuesEqual, with no tolerance for float rounding.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static bool
        operator ==(
        BoundingBox
        a,
        BoundingBox
        b)
    {
        return a.ValuesEqual(ref b);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static bool
        operator !=(BoundingBox a, BoundingBox b)
    {
        return !a.ValuesEqual(ref b);
    }

    /// <summary>
    /// Fills a table-supplied pattern under the current culture, while each corner uses its own
    /// default ToString.
    /// </summary>
    public override string ToString()
    {
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, StringTable.GetString(873904374), new object[]
        {
            Min.ToString(),
            Max.ToString()
        });
    }

    /// <summary>
    /// A null format falls back to ToString; otherwise the format and the current culture are
    /// applied to each corner.
    /// </summary>
    public string FormatString(
        string
        a)
    {
        if (a == null)
        {
            return ToString();
        }

        return string.Format(System.Globalization.CultureInfo.CurrentCulture, StringTable.GetString(873904374), new object[]
        {
            Min.ToString(a, System.Globalization.CultureInfo.CurrentCulture),
            Max.ToString(a, System.Globalization.CultureInfo.CurrentCulture)
        });
    }

    /// <summary>
    /// The provider affects only the outer pattern; the corners still use their default ToString.
    /// </summary>
    public string FormatWith(
        System.IFormatProvider
        a)
    {
        return string.Format(a, StringTable.GetString(873904374), new object[]
        {
            Min.ToString(),
            Max.ToString()
        });
    }

    /// <summary>
    /// IFormattable entry point; a null format routes to FormatWith with the same provider.
    /// </summary>
    public string ToString(string
            a,
        System.IFormatProvider
            b)
    {
        if (a == null)
        {
            return FormatWith(b);
        }

        return string.Format(b, StringTable.GetString(873904374), new object[]
        {
            Min.ToString(a, b),

            Max.ToString(a, b)
        });
    }

    /// <summary>
    /// Min's hash times 397, XOR Max's hash, so swapping the corners changes the result. Equal
    /// boxes hash alike as long as FloatVector3's hash agrees with its ==.
    /// </summary>
    public override int GetHashCode()
    {
        return Min.GetHashCode() * 397 ^ Max.GetHashCode();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public bool ValuesEqual(ref BoundingBox a)
    {
        return Min == a.Min && Max == a.Max;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public bool Equals(BoundingBox a)
    {
        return ValuesEqual(ref a);
    }

    /// <summary>
    /// A null or non-BoundingBox argument returns false, because the type test fails.
    /// </summary>
    public override bool Equals(object a)
    {
        if (!(a is BoundingBox))
        {
            return false;
        }

        BoundingBox b = (BoundingBox)a;
        return ValuesEqual(ref b);
    }
}
