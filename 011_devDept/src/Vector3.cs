/// <summary>
/// A stack-only double vector for the control-polygon tests of the curve and surface tessellators.
/// </summary>
internal ref struct Vector3 {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double X;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double Y;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double Z;
    /// <summary>
    /// All three parameters default to zero, so new Vector3() and new Vector3(x, y) both give valid
    /// vectors with the missing components set to 0.
    /// </summary>
    public Vector3(double x = 0d, double y = 0d, double z = 0d) {
        X = x;
        Y = y;
        Z = z;
    }
    public double LengthSquared() {
        return X * X + Y * Y + Z * Z;
    }
    public double Length() {
        return System.Math.Sqrt(LengthSquared());
    }
    /// <summary>
    /// Scales the vector in place to unit length and returns the length it had before, so one call
    /// gives both the direction and the magnitude.
    /// </summary>
    public double Normalize() {
        double length = Length();
        X /= length;
        Y /= length;
        Z /= length;
        return length;
    }
    /// <summary>
    /// The operands are passed as scoped readonly references, so no copy is made and neither
    /// reference can escape the call.
    /// </summary>
    public static Vector3 operator +(scoped in Vector3 left, scoped in Vector3 right) {
        return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
    }
    public static Vector3 operator -(scoped in Vector3 left, scoped in Vector3 right) {
        return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
    }
    /// <summary>
    /// The ^ operator is the cross product, for example (1,0,0) ^ (0,1,0) = (0,0,1).
    /// </summary>
    public static Vector3 operator ^(scoped in Vector3 left, scoped in Vector3 right) {
        return new Vector3(left.Y * right.Z - left.Z * right.Y, left.Z * right.X - left.X * right.Z, left.X * right.Y - left.Y * right.X);
    }
    /// <summary>
    /// The vector-times-vector * overload is the dot product and returns a scalar, while the
    /// overload below scales by a double.
    /// </summary>
    public static double operator *(scoped in Vector3 left, scoped in Vector3 right) {
        return left.X * right.X + left.Y * right.Y + left.Z * right.Z;
    }
    public static Vector3 operator *(scoped in Vector3 vector, scoped in double factor) {
        return new Vector3(vector.X * factor, vector.Y * factor, vector.Z * factor);
    }
}
