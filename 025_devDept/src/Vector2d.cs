using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal ref partial struct Vector2d {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double X;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double Y;
    public Vector2d(double x = 0d, double y = 0d) {
        X = x;
        Y = y;
    }
    public double LengthSquared() {
        return X * X + Y * Y;
    }
    public double Length() {
        return Math.Sqrt(LengthSquared());
    }
    /// <summary>
    /// A zero vector gives length 0, and X and Y then become NaN. The length is returned so callers
    /// can check it.
    /// </summary>
    public double Normalize() {
        double length = Length();
        X /= length;
        Y /= length;
        return length;
    }
    public static Vector2d operator +(in Vector2d left, in Vector2d right) {
        return new Vector2d(left.X + right.X, left.Y + right.Y);
    }
    public static Vector2d operator -(in Vector2d left, in Vector2d right) {
        return new Vector2d(left.X - right.X, left.Y - right.Y);
    }
    public static double operator *(in Vector2d left, in Vector2d right) {
        return left.X * right.X + left.Y * right.Y;
    }
    public static Vector2d operator *(in Vector2d left, in double factor) {
        return new Vector2d(left.X * factor, left.Y * factor);
    }
    public bool IsZero() {
        // Anything shorter than 1e-9 counts as zero. That makes this a tolerance test, not an
        // exact comparison.
        return Length() < 1e-09;
    }
    public static bool AreEqual(Vector2d first, Vector2d second) {
        return AreEqual(first, second, devDept.Geometry.Utility.CosineTolerance);
    }
}
