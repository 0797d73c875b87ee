/*
 * A sphere value, a center plus a radius, with intersection and containment queries that all hand
 * off to GeometryQueries, factory methods that build a sphere from points, a box or two spheres,
 * and value equality and formatting. Most by-value overloads forward to a ref overload so the work
 * is written once. Equality compares the exact float fields, and every ToString variant fills the
 * same resource format string with the center and the radius.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using RawGeometry;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct BoundingSphere : IEquatable<BoundingSphere>, IFormattable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vector3 Center;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float Radius;

    #region Constructors and Destructors

    public BoundingSphere(Vector3 center, float radius)
    {
        this.Center = center;
        this.Radius = radius;
    }
    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// The distance along the ray is computed by the shared query and discarded.
    /// </summary>
    public bool Intersects(ref Ray ray)
    {
        float _;
        return GeometryQueries.IntersectRaySphere(ref ray, ref this, out _);
    }

    public bool Intersects(ref Ray ray, out float lambda)
    {
        return GeometryQueries.IntersectRaySphere(ref ray, ref this, out lambda);
    }

    public bool Intersects(ref Ray ray, out Vector3 intersectionPoint)
    {
        return GeometryQueries.IntersectRaySphere(ref ray, ref this, out intersectionPoint);
    }

    /// <summary>
    /// Returns a three-way classification against the plane rather than a bool.
    /// </summary>
    public IntersectionResult Intersects(ref Plane plane)
    {
        return GeometryQueries.ClassifySphereToPlane(ref plane, ref this);
    }

    public bool Intersects(
        ref Vector3 a, ref Vector3 b, ref Vector3 c)
    {
        return GeometryQueries.SphereIntersectsTriangle(ref this, ref a, ref b, ref c);
    }

    public bool Intersects(ref AxisBox box)
    {
        return GeometryQueries.SphereOverlapsBox(ref box, ref this);
    }

    public bool Intersects(AxisBox box)
    {
        return this.Intersects(ref box);
    }

    public bool Intersects(ref BoundingSphere sphere)
    {
        return GeometryQueries.SpheresOverlap(ref this, ref sphere);
    }

    public bool Intersects(BoundingSphere sphere)
    {
        return this.Intersects(ref sphere);
    }

    /// <summary>
    /// Despite the name, nothing is merged: the point is classified against this sphere and a
    /// ContainmentResult is returned, and the sphere is left unchanged.
    /// </summary>
    public ContainmentResult Merge(ref Vector3 vector)
    {
        return GeometryQueries.ClassifyPointInSphere(ref this, ref vector);
    }

    public ContainmentResult Merge(ref Vector3 a, ref Vector3 b, ref Vector3 c)
    {
        return GeometryQueries.ClassifyTriangleInSphere(ref this, ref a, ref b, ref c);
    }

    /// <summary>
    /// Classifies the box against this sphere; only the shared query decides how the corners are
    /// tested.
    /// </summary>
    public ContainmentResult Merge(ref AxisBox box)
    {
        return GeometryQueries.ClassifySphereBoxCorners(ref this, ref box);
    }

    public ContainmentResult Merge(ref BoundingSphere sphere)
    {
        return GeometryQueries.ClassifySphereSphere(ref this, ref sphere);
    }

    /// <summary>
    /// Center is the arithmetic mean of points[start..start+count-1] and radius is the distance to
    /// the farthest of them, which encloses every point but is not always the smallest sphere that
    /// does. Example: (0,0,0) and (2,0,0) give center (1,0,0) and radius 1. Because start must be
    /// below points.Length, an empty array always throws.
    /// </summary>
    public static void FromPoints(Vector3[] points, int start, int count, out BoundingSphere result)
    {
        if (points == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984713698));
        }

        if (start < 0 || start >= points.Length)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984713623), start, string.Format(ResourceStrings.GetString(984713608), points.Length - 1));
        }

        // A count of zero passes this check, and it reaches the division by count below.
        if (count < 0 || start + count > points.Length)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984713636), count, string.Format(ResourceStrings.GetString(984713817), points.Length));
        }

        int end = start + count;

        Vector3 center = Vector3.Zero;
        for (int i = start; i < end; i++)
        {
            Vector3.Add(ref points[i], ref center, out center);
        }

        center /= count;

        // Holds squared distances while scanning so that only one square root is taken, after the
        // loop.
        float radius = 0f;
        for (int i = start; i < end; i++)
        {
            float distanceSquared;
            Vector3.DistanceSquared(ref center, ref points[i], out distanceSquared);
            if (distanceSquared > radius)
            {
                radius = distanceSquared;
            }
        }

        radius = (float)Math.Sqrt(radius);

        result.Center = center;
        result.Radius = radius;
    }

    /// <summary>
    /// Covers the whole array, so it throws for an empty array through the start check.
    /// </summary>
    public static void FromPoints(Vector3[] points, out BoundingSphere result)
    {
        if (points == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984713851));
        }

        FromPoints(points, 0, points.Length, out result);
    }

    public static BoundingSphere FromPoints(Vector3[] points)
    {
        BoundingSphere result;
        FromPoints(points, out result);
        return result;
    }

    /// <summary>
    /// Center is the box midpoint and radius is half the diagonal. Example: min (0,0,0), max
    /// (2,2,1) gives a diagonal of sqrt(4+4+1)=3 and a radius of 1.5. The sign of the differences
    /// does not matter because they are squared.
    /// </summary>
    public static void FromBox(ref AxisBox box, out BoundingSphere result)
    {
        Vector3.Lerp(ref box.Minimum, ref box.Maximum, 0.5f, out result.Center);

        float x = box.Minimum.X - box.Maximum.X;
        float y = box.Minimum.Y - box.Maximum.Y;
        float z = box.Minimum.Z - box.Maximum.Z;

        float distance = (float)Math.Sqrt(x * x + y * y + z * z);
        result.Radius = distance * 0.5f;
    }

    public static BoundingSphere FromBox(AxisBox box)
    {
        BoundingSphere result;
        FromBox(ref box, out result);
        return result;
    }

    public static void Combine(ref BoundingSphere value1, ref BoundingSphere value2, out BoundingSphere result)
    {
        // Calculate the vector between the two centers.
        Vector3 difference = value2.Center - value1.Center;

        // Distance between the centers; it is the divisor for the unit direction below.
        float length = difference.Length();
        float radius = value1.Radius;
        float radius2 = value2.Radius;

        // One sphere already encloses the other.
        if (radius + radius2 >= length)
        {
            // When one radius exceeds the other by at least the center distance, that sphere
            // already holds the other and is returned unchanged. With equal centers (length 0) and
            // non-negative radii one of these two tests always passes, so the division by length
            // below is not reached.
            if (radius - radius2 >= length)
            {
                result = value1;
                return;
            }

            if (radius2 - radius >= length)
            {
                result = value2;
                return;
            }
        }

        // The two spheres merge together to form a new sphere that surrounds the other two.
        Vector3 vector = difference * (1f / length);
        // Measured along the unit axis from value1's center, the union spans from min(-r1,
        // length-r2) to max(r1, length+r2). The radius is half that span, and the center is offset
        // by its midpoint. Example: centers 0 and 10 on X with r1=2 and r2=3 give a span of -2 to
        // 13, radius 7.5 and center 5.5.
        float min = Math.Min(-radius, length - radius2);
        float max = (Math.Max(radius, length + radius2) - min) * 0.5f;

        result.Center = value1.Center + vector * (max + min);
        result.Radius = max;
    }

    public static BoundingSphere Combine(BoundingSphere value1, BoundingSphere value2)
    {
        BoundingSphere result;
        Combine(ref value1, ref value2, out result);
        return result;
    }

    #endregion

    #region Operators

    /// <summary>
    /// Compares the floats exactly, with no tolerance.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(BoundingSphere a, BoundingSphere b)
    {
        return a.IsEqualTo(ref b);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(BoundingSphere a, BoundingSphere b)
    {
        return !a.IsEqualTo(ref b);
    }
    #endregion

    #region Other Public Methods

    public override string ToString()
    {
        return string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetString(984713836),
                          this.Center.ToString(), this.Radius.ToString());
    }

    /// <summary>
    /// A null format falls back to ToString; otherwise the format applies to both center and radius
    /// under the current culture.
    /// </summary>
    public string FormatWith(string format)
    {
        if (format == null)
        {
            return this.ToString();
        }

        return string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetString(984713836),
                          this.Center.ToString(format, CultureInfo.CurrentCulture),
                          this.Radius.ToString(format, CultureInfo.CurrentCulture));
    }

    /// <summary>
    /// The provider affects only the outer format string; center and radius use their own default
    /// ToString.
    /// </summary>
    public string FormatWith(IFormatProvider formatProvider)
    {
        return string.Format(formatProvider, ResourceStrings.GetString(984713836),
                          this.Center.ToString(), this.Radius.ToString());
    }

    /// <summary>
    /// With a null format the provider still applies to the outer string through FormatWith.
    /// </summary>
    public string ToString(string format, IFormatProvider formatProvider)
    {
        if (format == null)
        {
            return this.FormatWith(formatProvider);
        }

        return string.Format(formatProvider, ResourceStrings.GetString(984713836),
                          this.Center.ToString(format, formatProvider),
                          this.Radius.ToString(format, formatProvider));
    }

    /// <summary>
    /// Multiplying by 397 mixes the center's hash before the XOR; unchecked lets the product wrap
    /// instead of throwing. Equal spheres share fields, so they hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            return (this.Center.GetHashCode() * 397) ^ this.Radius.GetHashCode();
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsEqualTo(ref BoundingSphere other)
    {
        return this.Center == other.Center &&
               this.Radius == other.Radius;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Equals(BoundingSphere other)
    {
        return this.IsEqualTo(ref other);
    }

    /// <summary>
    /// Anything that is not a boxed BoundingSphere, null included, is unequal.
    /// </summary>
    public override bool Equals(object value)
    {
        if (!(value is BoundingSphere))
        {
            return false;
        }

        var strongValue = (BoundingSphere)value;
        return this.IsEqualTo(ref strongValue);
    }
    #endregion
}
