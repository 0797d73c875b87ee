using System;
using System.Collections.Generic;

/// <summary>
/// Holds an immutable 3×3 matrix of doubles in row-major order; every operation returns a new
/// instance. Inverse divides the adjugate by the determinant and returns null when the determinant
/// is exactly zero. Equality is exact element by element, and enumeration yields the elements row
/// by row.
/// </summary>
internal sealed class Matrix3x32 : IEnumerable<double>, IEquatable<Matrix3x32>
{
    #region Fields
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly double m11;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly double m12;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly double m13;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly double m21;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly double m22;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly double m23;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly double m31;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly double m32;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly double m33;
    #endregion
    /// <summary>
    /// Arguments are row-major: the first digit is the row and the second is the column.
    /// </summary>
    public Matrix3x32(double m11, double m12, double m13, double m21, double m22, double m23, double m31, double m32, double m33)
    {
        this.m11 = m11;
        this.m12 = m12;
        this.m13 = m13;
        this.m21 = m21;
        this.m22 = m22;
        this.m23 = m23;
        this.m31 = m31;
        this.m32 = m32;
        this.m33 = m33;
    }
    #region Properties
    /// <summary>
    /// A single shared instance is possible because no member modifies the fields after
    /// construction.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    public static readonly Matrix3x32 Identity = new Matrix3x32(1, 0, 0, 0, 1, 0, 0, 0, 1);
    #endregion
    #region Methods
    /// <summary>
    /// Only an exact zero determinant gives null, so a nearly singular matrix produces very large
    /// entries. For example diag(2,4,5) has determinant 40 and inverse diag(0.5,0.25,0.2).
    /// </summary>
    public Matrix3x32 Inverse()
    {
        var determinant = Determinant();
        if (determinant == 0.0)
        {
            return null;
        }

        // Minors of the transpose, signed in a checkerboard pattern, form the adjugate of this
        // matrix.
        var matrix3D = Transpose();
        var minor11 = (matrix3D.m22 * matrix3D.m33) - (matrix3D.m23 * matrix3D.m32);
        var minor12 = ((matrix3D.m21 * matrix3D.m33) - (matrix3D.m23 * matrix3D.m31));
        var minor13 = (matrix3D.m21 * matrix3D.m32) - (matrix3D.m22 * matrix3D.m31);
        var minor21 = (matrix3D.m12 * matrix3D.m33) - (matrix3D.m13 * matrix3D.m32);
        var minor22 = (matrix3D.m11 * matrix3D.m33) - (matrix3D.m13 * matrix3D.m31);
        var minor23 = (matrix3D.m11 * matrix3D.m32) - (matrix3D.m12 * matrix3D.m31);
        var minor31 = (matrix3D.m12 * matrix3D.m23) - (matrix3D.m13 * matrix3D.m22);
        var minor32 = ((matrix3D.m11 * matrix3D.m23) - (matrix3D.m13 * matrix3D.m21));
        var minor33 = (matrix3D.m11 * matrix3D.m22) - (matrix3D.m12 * matrix3D.m21);
        var value = new Matrix3x32(minor11, -minor12, minor13, -minor21, minor22, -minor23, minor31, -minor32, minor33);

        return value.Scale(1.0 / determinant);
    }
        public Matrix3x32 Scale(double factor)
    {
        return new Matrix3x32(m11 * factor, m12 * factor, m13 * factor, m21 * factor, m22 * factor, m23 * factor, m31 * factor, m32 * factor, m33 * factor);
    }
    /// <summary>
    /// Treats the tuple as a column vector and returns M·v, each component being one row dotted
    /// with the vector.
    /// </summary>
    public (double, double, double) Transform((double, double, double) vector)
    {
        return ((m11 * vector.Item1) + (m12 * vector.Item2) + (m13 * vector.Item3), (m21 * vector.Item1) + (m22 * vector.Item2) + (m23 * vector.Item3), (m31 * vector.Item1) + (m32 * vector.Item2) + (m33 * vector.Item3));
    }
    /// <summary>
    /// Computes this·other, so A.Multiply(B).Transform(v) equals A.Transform(B.Transform(v)), with
    /// B applied first.
    /// </summary>
    public Matrix3x32 Multiply(Matrix3x32 other)
    {
        var a2 = (m11 * other.m11) + (m12 * other.m21) + (m13 * other.m31);
        var b = (m11 * other.m12) + (m12 * other.m22) + (m13 * other.m32);
        var c2 = (m11 * other.m13) + (m12 * other.m23) + (m13 * other.m33);
        var d = (m21 * other.m11) + (m22 * other.m21) + (m23 * other.m31);
        var e = (m21 * other.m12) + (m22 * other.m22) + (m23 * other.m32);
        var f = (m21 * other.m13) + (m22 * other.m23) + (m23 * other.m33);
        var g = (m31 * other.m11) + (m32 * other.m21) + (m33 * other.m31);
        var h = (m31 * other.m12) + (m32 * other.m22) + (m33 * other.m32);
        var d2 = (m31 * other.m13) + (m32 * other.m23) + (m33 * other.m33);

        return new Matrix3x32(a2, b, c2, d, e, f, g, h, d2);
    }
    public Matrix3x32 Transpose()
    {
        return new Matrix3x32(m11, m21, m31, m12, m22, m32, m13, m23, m33);
    }
    public override bool Equals(object obj)
    {
        // A non-matrix argument becomes null here and so compares unequal.
        var other = obj as Matrix3x32;
        return Equals(other);
    }
    public bool Equals(Matrix3x32 other)
    {
        if (other == null)
        {
            return false;
        }

        // Uses exact double comparison, so a NaN element makes a matrix unequal to any other
        // instance, even one with the same values.
        return ReferenceEquals(this, other) || m11 == other.m11 && m12 == other.m12 && m13 == other.m13 && m21 == other.m21 && m22 == other.m22 && m23 == other.m23 && m31 == other.m31 && m32 == other.m32 && m33 == other.m33;
    }
    public override int GetHashCode()
    {
        return (m11, m12, m13, m21, m22, m23, m31, (m32, m33)).GetHashCode();
    }
    /// <summary>
    /// Cofactor expansion along the first row.
    /// </summary>
    private double Determinant()
    {
        var minor11 = (m22 * m33) - (m23 * m32);
        var minor12 = (m21 * m33) - (m23 * m31);
        var minor13 = (m21 * m32) - (m22 * m31);
        return (m11 * minor11) - (m12 * minor12) + (m13 * minor13);
    }
    #endregion
    public IEnumerator<double> GetEnumerator()
    {
        yield return m11;
        yield return m12;
        yield return m13;
        yield return m21;
        yield return m22;
        yield return m23;
        yield return m31;
        yield return m32;
        yield return m33;
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
    return GetEnumerator();
        }
}
