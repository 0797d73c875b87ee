/*
 * Holds an immutable 2D affine transform as a 2x2 linear part plus an offset, built from six
 * values, taken from the shared identity, or made by the translation factory. The linear part and
 * the offset are applied by separate methods: TransformVector uses only the matrix, and
 * TransformPoint only adds the offset, so neither method alone applies the whole transform.
 * Translate returns a copy whose offset is replaced, not added to.
 */
using System.Diagnostics;

internal struct AffineTransform
{
    public AffineTransform(double a, double b, double c, double d, double e, double f)
    {
        this.m11 = a;
        this.m12 = b;
        this.m21 = c;
        this.m22 = d;
        this.offsetX = e;
        this.offsetY = f;
    }

    public static AffineTransform GetIdentity()
    {
        return AffineTransform.identity;
    }

    public static AffineTransform CreateTranslation(double a, double b)
    {
        return new AffineTransform(1.0, 0.0, 0.0, 1.0, a, b);
    }

    public AffineTransform Translate(double a, double b)
    {
        // Keeps the linear part and replaces the offset with (a, b); an offset of (2, 3)
        // translated by (1, 1) becomes (1, 1), not (3, 4).
        return new AffineTransform(this.m11, this.m12, this.m21, this.m22, a, b);
    }

    public Point2 TransformVector(Point2 a)
    {
        // Row-vector convention: x' = x*m11 + y*m21 and y' = x*m12 + y*m22; with m21 = 1 and the
        // rest identity, (1, 2) maps to (3, 2).
        double x = a.X * this.m11 + a.Y * this.m21;
        double y = a.X * this.m12 + a.Y * this.m22;
        return new Point2(x, y);
    }

    public Point2 TransformPoint(Point2 a)
    {
        // Adds only the offset; the linear part is ignored here.
        return new Point2(a.X + this.offsetX, a.Y + this.offsetY);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m11;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m12;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m21;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double m22;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double offsetX;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly double offsetY;

    /// <summary>
    /// Shared value returned by GetIdentity; since this is a struct, each caller receives its own
    /// copy.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly AffineTransform identity = new AffineTransform(1.0, 0.0, 0.0, 1.0, 0.0, 0.0);
}
