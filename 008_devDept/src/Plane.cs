/*
 * A four-float plane: a Vector3 normal with parts smr, sms and smt, plus a distance, such that
 * points p on the plane satisfy normal·p + distance = 0, as the three-point constructor and
 * DotPoint show. Constructors, the indexer and ToArray all use the order smr, sms, smt, distance.
 * Static helpers come in pairs: a ref/out form that writes a result and a by-value form that
 * returns one. Normalize, the reflection and shadow matrices, and the czm and Matrix4 transforms
 * work on these four numbers, while the Intersect methods forward to cgn.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace RawGeometry;

/// <summary>
/// Sequential layout with Pack = 4 fixes the memory order as normal first, then distance.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct Plane : IEquatable<Plane>, IFormattable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Vector3 normal;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float distance;

    /// <summary>
    /// Sets the three normal parts and the distance to the same value.
    /// </summary>
    public Plane(float value)
    {
        normal.smr = normal.sms = normal.smt = distance = value;
    }

    public Plane(float x, float y, float z, float d)
    {
        normal.smr = x;
        normal.sms = y;
        normal.smt = z;
        distance = d;
    }

    /// <summary>
    /// Distance is the negated snn of normal and point; the normal is stored as given, not
    /// normalized.
    /// </summary>
    public Plane(Vector3 point, Vector3 normal)
    {
        this.normal = normal;
        distance = -Vector3.snn(normal, point);
    }

    public Plane(Vector3 normal, float distance)
    {
        this.normal = normal;
        this.distance = distance;
    }

    /// <summary>
    /// The normal is the normalized cross product of point2 - point1 and point3 - point1, so its
    /// direction follows the winding of the points, and the distance makes point1 satisfy the plane
    /// equation. Example: (0,0,2), (1,0,2) and (0,1,2) give edges (1,0,0) and (0,1,0), normal
    /// (0,0,1) and distance -2. Collinear or repeated points give a zero cross product, an infinite
    /// inverseLength and non-finite components.
    /// </summary>
    public Plane(Vector3 point1, Vector3 point2, Vector3 point3)
    {
        float x1 = point2.smr - point1.smr;
        float y1 = point2.sms - point1.sms;
        float z1 = point2.smt - point1.smt;
        float x2 = point3.smr - point1.smr;
        float y2 = point3.sms - point1.sms;
        float z2 = point3.smt - point1.smt;
        float nx = y1 * z2 - z1 * y2;
        float ny = z1 * x2 - x1 * z2;
        float nz = x1 * y2 - y1 * x2;
        float inverseLength = 1f / (float)Math.Sqrt(nx * nx + ny * ny + nz * nz);
        normal.smr = nx * inverseLength;
        normal.sms = ny * inverseLength;
        normal.smt = nz * inverseLength;
        distance = -(normal.smr * point1.smr + normal.sms * point1.sms + normal.smt * point1.smt);
    }

    /// <summary>
    /// Requires exactly four values in the order that ToArray returns; null throws
    /// ArgumentNullException and any other length throws ArgumentOutOfRangeException.
    /// </summary>
    public Plane(float[] values)
    {
        if (values == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984737478));
        }
        if (values.Length != 4)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984737531), ResourceStrings.GetString(984737516));
        }
        normal.smr = values[0];
        normal.sms = values[1];
        normal.smt = values[2];
        distance = values[3];
    }

    /// <summary>
    /// Indexes 0 to 2 address smr, sms and smt of the normal and 3 the distance; any other index
    /// throws on get and on set.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public float this[int index]
    {
        get
        {
            switch (index)
            {
                case 0:
                    return normal.smr;
                case 1:
                    return normal.sms;
                case 2:
                    return normal.smt;
                case 3:
                    return distance;
                default:
                    throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984737453), ResourceStrings.GetString(984737446));
            }
        }
        set
        {
            switch (index)
            {
                case 0:
                    normal.smr = value;
                    return;
                case 1:
                    normal.sms = value;
                    return;
                case 2:
                    normal.smt = value;
                    return;
                case 3:
                    distance = value;
                    return;
                default:
                    throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984737650), ResourceStrings.GetString(984737446));
            }
        }
    }

    /// <summary>
    /// Divides all four components by the normal's length, so the normal gets unit length while the
    /// same points stay on the plane. Example: (0,0,2,4) has length 2 and becomes (0,0,1,2). A zero
    /// normal divides by zero and gives non-finite components.
    /// </summary>
    public void Normalize()
    {
        float inverseLength = 1f / (float)Math.Sqrt(normal.smr * normal.smr + normal.sms * normal.sms + normal.smt * normal.smt);
        normal.smr *= inverseLength;
        normal.sms *= inverseLength;
        normal.smt *= inverseLength;
        distance *= inverseLength;
    }

    public float[] ToArray()
    {
        return new float[] { normal.smr, normal.sms, normal.smt, distance };
    }

    /// <summary>
    /// Every Intersect overload passes this plane and its arguments by reference to a cgn method
    /// and returns its result; the Ray overload without an out parameter discards the distance that
    /// acve writes.
    /// </summary>
    public qd Intersect(ref Vector3 point)
    {
        return cgn.acvi(ref this, ref point);
    }

    public bool Intersect(ref Ray ray)
    {
        float rayDistance;
        return cgn.acve(ref ray, ref this, out rayDistance);
    }

    public bool Intersect(ref Ray ray, out float rayDistance)
    {
        return cgn.acve(ref ray, ref this, out rayDistance);
    }

    public bool Intersect(ref Ray ray, out Vector3 point)
    {
        return cgn.acve(ref ray, ref this, out point);
    }

    public bool Intersect(ref Plane plane)
    {
        return cgn.acvj(ref this, ref plane);
    }

    public bool Intersect(ref Plane plane, out Ray line)
    {
        return cgn.acvj(ref this, ref plane, out line);
    }

    public qd Intersect(ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3)
    {
        return cgn.acvk(ref this, ref vertex1, ref vertex2, ref vertex3);
    }

    public qd Intersect(ref ayp box)
    {
        return cgn.acvl(ref this, ref box);
    }

    public qd Intersect(ref xz sphere)
    {
        return cgn.acvm(ref this, ref sphere);
    }

    /// <summary>
    /// The nine entries pzl, pzm, pzn, pzp, pzq, pzr, pzt, pzu and pzv hold 1 - 2·n² on the
    /// diagonal and -2 times a product of two normal parts elsewhere. pzo, pzs and pzw are 0, pzx,
    /// pzy and pzz are -2 times a normal part times distance, and qaa is 1. This is a reflection
    /// only for a unit normal. Example: normal (0,0,1) with distance -2 gives pzv = -1 and pzz = 4.
    /// </summary>
    public void WriteReflectionMatrix(out Matrix4 result)
    {
        float x = normal.smr;
        float y = normal.sms;
        float z = normal.smt;
        float x2 = -2f * x;
        float y2 = -2f * y;
        float z2 = -2f * z;
        result.pzl = x2 * x + 1f;
        result.pzm = y2 * x;
        result.pzn = z2 * x;
        result.pzo = 0f;
        result.pzp = x2 * y;
        result.pzq = y2 * y + 1f;
        result.pzr = z2 * y;
        result.pzs = 0f;
        result.pzt = x2 * z;
        result.pzu = y2 * z;
        result.pzv = z2 * z + 1f;
        result.pzw = 0f;
        result.pzx = x2 * distance;
        result.pzy = y2 * distance;
        result.pzz = z2 * distance;
        result.qaa = 1f;
    }

    /// <summary>
    /// Returns by value what the matching Write method fills; GetShadowMatrix,
    /// GetReflectionMatrix3x3 and GetShadowMatrix3x3 follow the same pattern.
    /// </summary>
    public Matrix4 GetReflectionMatrix()
    {
        Matrix4 result;
        WriteReflectionMatrix(out result);
        return result;
    }

    /// <summary>
    /// dot is the four-part product of plane and light. Every entry is a negated plane component
    /// times a light component, and dot is added on the diagonal entries pzl, pzq, pzv and qaa.
    /// Example: plane (0,0,1,0) with light (0,0,1,0) gives dot 1, pzv 0, the other diagonal entries
    /// 1 and all off-diagonal entries 0.
    /// </summary>
    public void WriteShadowMatrix(ref ColorValue light, out Matrix4 result)
    {
        float dot = normal.smr * light.ppo + normal.sms * light.ppp + normal.smt * light.ppq + distance * light.ppr;
        float x = -normal.smr;
        float y = -normal.sms;
        float z = -normal.smt;
        float d = -distance;
        result.pzl = x * light.ppo + dot;
        result.pzp = y * light.ppo;
        result.pzt = z * light.ppo;
        result.pzx = d * light.ppo;
        result.pzm = x * light.ppp;
        result.pzq = y * light.ppp + dot;
        result.pzu = z * light.ppp;
        result.pzy = d * light.ppp;
        result.pzn = x * light.ppq;
        result.pzr = y * light.ppq;
        result.pzv = z * light.ppq + dot;
        result.pzz = d * light.ppq;
        result.pzo = x * light.ppr;
        result.pzs = y * light.ppr;
        result.pzw = z * light.ppr;
        result.qaa = d * light.ppr + dot;
    }

    public Matrix4 GetShadowMatrix(ColorValue light)
    {
        Matrix4 result;
        WriteShadowMatrix(ref light, out result);
        return result;
    }

    /// <summary>
    /// The same nine-entry block as WriteReflectionMatrix, written into bst; distance is not used,
    /// so the plane's offset has no effect.
    /// </summary>
    public void WriteReflectionMatrix3x3(out bst result)
    {
        float x = normal.smr;
        float y = normal.sms;
        float z = normal.smt;
        float x2 = -2f * x;
        float y2 = -2f * y;
        float z2 = -2f * z;
        result.zyl = x2 * x + 1f;
        result.zym = y2 * x;
        result.zyn = z2 * x;
        result.zyo = x2 * y;
        result.zyp = y2 * y + 1f;
        result.zyq = z2 * y;
        result.zyr = x2 * z;
        result.zys = y2 * z;
        result.zyt = z2 * z + 1f;
    }

    public bst GetReflectionMatrix3x3()
    {
        bst result;
        WriteReflectionMatrix3x3(out result);
        return result;
    }

    /// <summary>
    /// dot still includes plane.distance times light.ppr, but only the normal parts enter the nine
    /// entries, with dot added on zyl, zyp and zyt.
    /// </summary>
    public static void WriteShadowMatrix3x3(ref ColorValue light, ref Plane plane, out bst result)
    {
        float dot = plane.normal.smr * light.ppo + plane.normal.sms * light.ppp + plane.normal.smt * light.ppq + plane.distance * light.ppr;
        float x = -plane.normal.smr;
        float y = -plane.normal.sms;
        float z = -plane.normal.smt;
        result.zyl = x * light.ppo + dot;
        result.zyo = y * light.ppo;
        result.zyr = z * light.ppo;
        result.zym = x * light.ppp;
        result.zyp = y * light.ppp + dot;
        result.zys = z * light.ppp;
        result.zyn = x * light.ppq;
        result.zyq = y * light.ppq;
        result.zyt = z * light.ppq + dot;
    }

    public static bst GetShadowMatrix3x3(ColorValue light, Plane plane)
    {
        bst result;
        WriteShadowMatrix3x3(ref light, ref plane, out result);
        return result;
    }

    /// <summary>
    /// Scales all four components, so a nonzero factor keeps the same points; a negative factor
    /// also flips the normal.
    /// </summary>
    public static void Scale(ref Plane value, float scale, out Plane result)
    {
        result.normal.smr = value.normal.smr * scale;
        result.normal.sms = value.normal.sms * scale;
        result.normal.smt = value.normal.smt * scale;
        result.distance = value.distance * scale;
    }

    public static Plane Scale(Plane value, float scale)
    {
        return new Plane(value.normal.smr * scale, value.normal.sms * scale, value.normal.smt * scale, value.distance * scale);
    }

    /// <summary>
    /// The normal parts meet ppo, ppp and ppq, and distance meets ppr.
    /// </summary>
    public static void Dot(ref Plane plane, ref ColorValue value, out float result)
    {
        result = plane.normal.smr * value.ppo + plane.normal.sms * value.ppp + plane.normal.smt * value.ppq + plane.distance * value.ppr;
    }

    public static float Dot(Plane plane, ColorValue value)
    {
        return plane.normal.smr * value.ppo + plane.normal.sms * value.ppp + plane.normal.smt * value.ppq + plane.distance * value.ppr;
    }

    /// <summary>
    /// Gives zero for points on the plane, and the signed distance when the normal has unit length,
    /// positive on the side the normal points to. Example: plane (0,0,1,-2) with point (0,0,5)
    /// gives 3.
    /// </summary>
    public static void DotPoint(ref Plane plane, ref Vector3 point, out float result)
    {
        result = plane.normal.smr * point.smr + plane.normal.sms * point.sms + plane.normal.smt * point.smt + plane.distance;
    }

    public static float DotPoint(Plane plane, Vector3 point)
    {
        return plane.normal.smr * point.smr + plane.normal.sms * point.sms + plane.normal.smt * point.smt + plane.distance;
    }

    /// <summary>
    /// Ignores distance, so only the vector's direction and length relative to the normal count.
    /// </summary>
    public static void DotNormal(ref Plane plane, ref Vector3 vector, out float result)
    {
        result = plane.normal.smr * vector.smr + plane.normal.sms * vector.sms + plane.normal.smt * vector.smt;
    }

    public static float DotNormal(Plane plane, Vector3 vector)
    {
        return plane.normal.smr * vector.smr + plane.normal.sms * vector.sms + plane.normal.smt * vector.smt;
    }

    /// <summary>
    /// Static forms of Normalize with the same zero-normal behaviour.
    /// </summary>
    public static void Normalize(ref Plane plane, out Plane result)
    {
        float inverseLength = 1f / (float)Math.Sqrt(plane.normal.smr * plane.normal.smr + plane.normal.sms * plane.normal.sms + plane.normal.smt * plane.normal.smt);
        result.normal.smr = plane.normal.smr * inverseLength;
        result.normal.sms = plane.normal.sms * inverseLength;
        result.normal.smt = plane.normal.smt * inverseLength;
        result.distance = plane.distance * inverseLength;
    }

    public static Plane Normalize(Plane plane)
    {
        float inverseLength = 1f / (float)Math.Sqrt(plane.normal.smr * plane.normal.smr + plane.normal.sms * plane.normal.sms + plane.normal.smt * plane.normal.smt);
        return new Plane(plane.normal.smr * inverseLength, plane.normal.sms * inverseLength, plane.normal.smt * inverseLength, plane.distance * inverseLength);
    }

    /// <summary>
    /// Rotates only the normal, using the rotation matrix of the quaternion whose vector part is
    /// aitt, aitu, aitv and whose scalar part is aitw; distance is copied unchanged. Example:
    /// (0,0,0,1) makes every product zero, so the matrix is the identity and the plane is
    /// unchanged.
    /// </summary>
    public static void Transform(ref Plane plane, ref czm rotation, out Plane result)
    {
        // Doubling the vector parts first puts the formula's factor 2 into every product below.
        float x2 = rotation.aitt + rotation.aitt;
        float y2 = rotation.aitu + rotation.aitu;
        float z2 = rotation.aitv + rotation.aitv;
        float wx = rotation.aitw * x2;
        float wy = rotation.aitw * y2;
        float wz = rotation.aitw * z2;
        float xx = rotation.aitt * x2;
        float xy = rotation.aitt * y2;
        float xz = rotation.aitt * z2;
        float yy = rotation.aitu * y2;
        float yz = rotation.aitu * z2;
        float zz = rotation.aitv * z2;
        float x = plane.normal.smr;
        float y = plane.normal.sms;
        float z = plane.normal.smt;
        result.normal.smr = x * (1f - yy - zz) + y * (xy - wz) + z * (xz + wy);
        result.normal.sms = x * (xy + wz) + y * (1f - xx - zz) + z * (yz - wx);
        result.normal.smt = x * (xz - wy) + y * (yz + wx) + z * (1f - xx - yy);
        result.distance = plane.distance;
    }

    public static Plane Transform(Plane plane, czm rotation)
    {
        float x2 = rotation.aitt + rotation.aitt;
        float y2 = rotation.aitu + rotation.aitu;
        float z2 = rotation.aitv + rotation.aitv;
        float wx = rotation.aitw * x2;
        float wy = rotation.aitw * y2;
        float wz = rotation.aitw * z2;
        float xx = rotation.aitt * x2;
        float xy = rotation.aitt * y2;
        float xz = rotation.aitt * z2;
        float yy = rotation.aitu * y2;
        float yz = rotation.aitu * z2;
        float zz = rotation.aitv * z2;
        float x = plane.normal.smr;
        float y = plane.normal.sms;
        float z = plane.normal.smt;
        Plane result = default(Plane);
        result.normal.smr = x * (1f - yy - zz) + y * (xy - wz) + z * (xz + wy);
        result.normal.sms = x * (xy + wz) + y * (1f - xx - zz) + z * (yz - wx);
        result.normal.smt = x * (xz - wy) + y * (yz + wx) + z * (1f - xx - yy);
        result.distance = plane.distance;
        return result;
    }

    /// <summary>
    /// Rotates each element in place, computing the products once for the whole array; distances
    /// are untouched, an empty array changes nothing and null throws.
    /// </summary>
    public static void Transform(Plane[] planes, ref czm rotation)
    {
        if (planes == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984737639));
        }
        float x2 = rotation.aitt + rotation.aitt;
        float y2 = rotation.aitu + rotation.aitu;
        float z2 = rotation.aitv + rotation.aitv;
        float wx = rotation.aitw * x2;
        float wy = rotation.aitw * y2;
        float wz = rotation.aitw * z2;
        float xx = rotation.aitt * x2;
        float xy = rotation.aitt * y2;
        float xz = rotation.aitt * z2;
        float yy = rotation.aitu * y2;
        float yz = rotation.aitu * z2;
        float zz = rotation.aitv * z2;
        for (int i = 0; i < planes.Length; i++)
        {
            float x = planes[i].normal.smr;
            float y = planes[i].normal.sms;
            float z = planes[i].normal.smt;
            planes[i].normal.smr = x * (1f - yy - zz) + y * (xy - wz) + z * (xz + wy);
            planes[i].normal.sms = x * (xy + wz) + y * (1f - xx - zz) + z * (yz - wx);
            planes[i].normal.smt = x * (xz - wy) + y * (yz + wx) + z * (1f - xx - yy);
        }
    }

    /// <summary>
    /// Multiplies (x, y, z, d) by the matrix that Matrix4.qbl writes from transformation: pzl–pzo
    /// give smr, pzp–pzs give sms, pzt–pzw give smt and pzx–qaa give distance.
    /// </summary>
    public static void Transform(ref Plane plane, ref Matrix4 transformation, out Plane result)
    {
        Matrix4 inverse;
        // The components are read before any write because the array overload passes the same
        // element as both input and result.
        float x = plane.normal.smr;
        float y = plane.normal.sms;
        float z = plane.normal.smt;
        float d = plane.distance;
        Matrix4.qbl(ref transformation, out inverse);
        result.normal.smr = x * inverse.pzl + y * inverse.pzm + z * inverse.pzn + d * inverse.pzo;
        result.normal.sms = x * inverse.pzp + y * inverse.pzq + z * inverse.pzr + d * inverse.pzs;
        result.normal.smt = x * inverse.pzt + y * inverse.pzu + z * inverse.pzv + d * inverse.pzw;
        result.distance = x * inverse.pzx + y * inverse.pzy + z * inverse.pzz + d * inverse.qaa;
    }

    /// <summary>
    /// The matrix is a copy, so qbl runs on this method's own Matrix4 and the caller's value is
    /// untouched; its fields are read afterwards.
    /// </summary>
    public static Plane Transform(Plane plane, Matrix4 transformation)
    {
        float x = plane.normal.smr;
        float y = plane.normal.sms;
        float z = plane.normal.smt;
        float d = plane.distance;
        transformation.qbl();
        Plane result = default(Plane);
        result.normal.smr = x * transformation.pzl + y * transformation.pzm + z * transformation.pzn + d * transformation.pzo;
        result.normal.sms = x * transformation.pzp + y * transformation.pzq + z * transformation.pzr + d * transformation.pzs;
        result.normal.smt = x * transformation.pzt + y * transformation.pzu + z * transformation.pzv + d * transformation.pzw;
        result.distance = x * transformation.pzx + y * transformation.pzy + z * transformation.pzz + d * transformation.qaa;
        return result;
    }

    /// <summary>
    /// Each element goes through the ref overload, which calls qbl again for every element; null
    /// throws and an empty array does nothing.
    /// </summary>
    public static void Transform(Plane[] planes, ref Matrix4 transformation)
    {
        if (planes == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984737560));
        }
        for (int i = 0; i < planes.Length; i++)
        {
            Transform(ref planes[i], ref transformation, out planes[i]);
        }
    }

    /// <summary>
    /// Both multiplication orders scale all four components, as Scale does.
    /// </summary>
    public static Plane operator *(float scale, Plane plane)
    {
        return new Plane(plane.normal.smr * scale, plane.normal.sms * scale, plane.normal.smt * scale, plane.distance * scale);
    }

    public static Plane operator *(Plane plane, float scale)
    {
        return new Plane(plane.normal.smr * scale, plane.normal.sms * scale, plane.normal.smt * scale, plane.distance * scale);
    }

    /// <summary>
    /// Equality is exact through IsEqualTo, so planes that differ by rounding or by a scale factor
    /// are unequal.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(Plane left, Plane right)
    {
        return left.IsEqualTo(ref right);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(Plane left, Plane right)
    {
        return !left.IsEqualTo(ref right);
    }

    /// <summary>
    /// All the string methods share one resource format string that receives the components in the
    /// order smr, sms, smt, distance.
    /// </summary>
    public override string ToString()
    {
        return string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetString(984737549), normal.smr, normal.sms, normal.smt, distance);
    }

    /// <summary>
    /// The format is applied to each float, and the current culture to the numbers and to the
    /// pattern.
    /// </summary>
    public string ToFormattedString(string format)
    {
        return string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetString(984737549),
            normal.smr.ToString(format, CultureInfo.CurrentCulture),
            normal.sms.ToString(format, CultureInfo.CurrentCulture),
            normal.smt.ToString(format, CultureInfo.CurrentCulture),
            distance.ToString(format, CultureInfo.CurrentCulture));
    }

    public string ToFormattedString(IFormatProvider formatProvider)
    {
        return string.Format(formatProvider, ResourceStrings.GetString(984737549), normal.smr, normal.sms, normal.smt, distance);
    }

    /// <summary>
    /// The IFormattable form applies both format and formatProvider to each component.
    /// </summary>
    public string ToString(string format, IFormatProvider formatProvider)
    {
        return string.Format(formatProvider, ResourceStrings.GetString(984737549),
            normal.smr.ToString(format, formatProvider),
            normal.sms.ToString(format, formatProvider),
            normal.smt.ToString(format, formatProvider),
            distance.ToString(format, formatProvider));
    }

    /// <summary>
    /// The normal's hash times 397 is combined with the distance's hash by XOR; the multiplication
    /// binds first.
    /// </summary>
    public override int GetHashCode()
    {
        return normal.GetHashCode() * 397 ^ distance.GetHashCode();
    }

    /// <summary>
    /// Float == on distance means a NaN distance leaves a plane unequal even to itself.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsEqualTo(ref Plane other)
    {
        return normal == other.normal && distance == other.distance;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Equals(Plane other)
    {
        return IsEqualTo(ref other);
    }

    /// <summary>
    /// Any object that is not a Plane, null included, gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is Plane))
        {
            return false;
        }
        Plane other = (Plane)obj;
        return IsEqualTo(ref other);
    }
}
