/*
 * Provides an immutable 3×3 matrix of doubles stored row by row, for linear transforms of
 * 3-component vectors. Every operation returns a new instance, so values can be shared freely.
 * Inverse builds on Transpose, Determinant and Scale. Enumeration, equality and hashing all read
 * the same nine fields in row-major order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Fields are named by row then column, so m23 is row 2, column 3.
/// </summary>
internal sealed class Matrix3x3 : IEnumerable<double>, IEnumerable, IEquatable<Matrix3x3> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m11;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m12;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m13;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m21;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m22;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m23;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m31;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m32;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m33;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly Matrix3x3 Identity = new Matrix3x3(1.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 1.0);

    public Matrix3x3(double m11, double m12, double m13, double m21, double m22, double m23, double m31, double m32, double m33) {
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

    /// <summary>
    /// The order is row-major: m11, m12, m13, then the second row, then the third.
    /// </summary>
    public IEnumerator<double> GetEnumerator() {
        yield return this.m11;
        yield return this.m12;
        yield return this.m13;
        yield return this.m21;
        yield return this.m22;
        yield return this.m23;
        yield return this.m31;
        yield return this.m32;
        yield return this.m33;
    }

    /// <summary>
    /// Computes the inverse as the adjugate divided by the determinant. For example, diag(2,4,5)
    /// has determinant 40, and its cofactors are 20, 10 and 8, which gives diag(0.5,0.25,0.2).
    /// </summary>
    public Matrix3x3 Inverse() {
        double determinant = this.Determinant();
        // The test is an exact comparison with zero, so a nearly singular matrix still gets an
        // inverse, with very large entries. An exactly singular matrix returns null, so callers
        // must check for null.
        if (determinant == 0.0)
            return null;
        // The cofactors are taken from the transposed matrix, so the matrix assembled below is
        // already the adjugate and needs no further transpose.
        Matrix3x3 transposed = this.Transpose();
        double minor11 = transposed.m22 * transposed.m33 - transposed.m23 * transposed.m32;
        double minor12 = transposed.m21 * transposed.m33 - transposed.m23 * transposed.m31;
        double minor13 = transposed.m21 * transposed.m32 - transposed.m22 * transposed.m31;
        double minor21 = transposed.m12 * transposed.m33 - transposed.m13 * transposed.m32;
        double minor22 = transposed.m11 * transposed.m33 - transposed.m13 * transposed.m31;
        double minor23 = transposed.m11 * transposed.m32 - transposed.m12 * transposed.m31;
        double minor31 = transposed.m12 * transposed.m23 - transposed.m13 * transposed.m22;
        double minor32 = transposed.m11 * transposed.m23 - transposed.m13 * transposed.m21;
        double minor33 = transposed.m11 * transposed.m22 - transposed.m12 * transposed.m21;
        // The alternating minus signs turn minors into cofactors by the (-1)^(i+j) checkerboard.
        // The final Scale then divides by the determinant.
        return new Matrix3x3(minor11, -minor12, minor13, -minor21, minor22, -minor23, minor31, -minor32, minor33).Scale(1.0 / determinant);
    }

    public Matrix3x3 Scale(double factor) => new Matrix3x3(this.m11 * factor, this.m12 * factor, this.m13 * factor, this.m21 * factor, this.m22 * factor, this.m23 * factor, this.m31 * factor, this.m32 * factor, this.m33 * factor);

    /// <summary>
    /// Treats the tuple as a column vector and returns M·v. For example, Identity maps (1,2,3) to
    /// (1,2,3).
    /// </summary>
    public (double, double, double) Transform((double, double, double) vector) => (this.m11 * vector.Item1 + this.m12 * vector.Item2 + this.m13 * vector.Item3, this.m21 * vector.Item1 + this.m22 * vector.Item2 + this.m23 * vector.Item3, this.m31 * vector.Item1 + this.m32 * vector.Item2 + this.m33 * vector.Item3);

    /// <summary>
    /// Computes this·other, row by column. So a.Multiply(b).Transform(v) applies b first and a
    /// second, and swapping the operands generally gives a different result.
    /// </summary>
    public Matrix3x3 Multiply(Matrix3x3 other) => new Matrix3x3(this.m11 * other.m11 + this.m12 * other.m21 + this.m13 * other.m31, this.m11 * other.m12 + this.m12 * other.m22 + this.m13 * other.m32, this.m11 * other.m13 + this.m12 * other.m23 + this.m13 * other.m33, this.m21 * other.m11 + this.m22 * other.m21 + this.m23 * other.m31, this.m21 * other.m12 + this.m22 * other.m22 + this.m23 * other.m32, this.m21 * other.m13 + this.m22 * other.m23 + this.m23 * other.m33, this.m31 * other.m11 + this.m32 * other.m21 + this.m33 * other.m31, this.m31 * other.m12 + this.m32 * other.m22 + this.m33 * other.m32, this.m31 * other.m13 + this.m32 * other.m23 + this.m33 * other.m33);

    public Matrix3x3 Transpose() => new Matrix3x3(this.m11, this.m21, this.m31, this.m12, this.m22, this.m32, this.m13, this.m23, this.m33);

    public override bool Equals(object obj) => this.Equals(obj as Matrix3x3);

    /// <summary>
    /// Comparison is exact per element, with no tolerance. Two separate matrices holding NaN are
    /// never equal, but the same instance still equals itself through the reference check.
    /// </summary>
    public bool Equals(Matrix3x3 other) {
        if ((object)other == null)
            return false;
        if ((object)this == (object)other)
            return true;
        return this.m11 == other.m11 && this.m12 == other.m12 && this.m13 == other.m13 && this.m21 == other.m21 && this.m22 == other.m22 && this.m23 == other.m23 && this.m31 == other.m31 && this.m32 == other.m32 && this.m33 == other.m33;
    }

    /// <summary>
    /// A ValueTuple holds at most seven items plus a nested tuple, so the last two entries go into
    /// an inner pair. All nine fields take part, which keeps the hash consistent with Equals for
    /// ordinary values.
    /// </summary>
    public override int GetHashCode() => new ValueTuple<double, double, double, double, double, double, double, ValueTuple<double, double>>(this.m11, this.m12, this.m13, this.m21, this.m22, this.m23, this.m31, new ValueTuple<double, double>(this.m32, this.m33)).GetHashCode();

    /// <summary>
    /// Uses cofactor expansion along the first row, with signs +, -, +. For example, diag(2,4,5)
    /// gives 2·20 − 0 + 0 = 40.
    /// </summary>
    private double Determinant() {
        double minor11 = this.m22 * this.m33 - this.m23 * this.m32;
        double minor12 = this.m21 * this.m33 - this.m23 * this.m31;
        double minor13 = this.m21 * this.m32 - this.m22 * this.m31;
        return this.m11 * minor11 - this.m12 * minor12 + this.m13 * minor13;
    }

    IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
}
