using System;
using System.Collections.Generic;

/// <summary>
/// A PDF transformation matrix [A B C D E F]: a point (x, y) maps to (A*x + C*y + E, B*x + D*y + F).
/// </summary>
internal struct PdfMatrix
{
    public static readonly PdfMatrix Identity = Create(1, 0, 0, 1, 0, 0);

    public double A { get; }
    public double B { get; }
    public double C { get; }
    public double D { get; }
    public double E { get; }
    public double F { get; }

    PdfMatrix(double a, double b, double c, double d, double e, double f)
    {
        A = a; B = b; C = c; D = d; E = e; F = f;
    }

    public static PdfMatrix Create(double a, double b, double c, double d, double e, double f) => new PdfMatrix(a, b, c, d, e, f);

    /// <summary>
    /// Four values are A B C D with no translation; six are the whole matrix.
    /// </summary>
    public static PdfMatrix FromArray(IReadOnlyList<decimal> values)
    {
        if (values == null) throw new ArgumentNullException(nameof(values));
        if (values.Count == 4)
            return Create((double)values[0], (double)values[1], (double)values[2], (double)values[3], 0, 0);
        if (values.Count == 6)
            return Create((double)values[0], (double)values[1], (double)values[2], (double)values[3], (double)values[4], (double)values[5]);
        throw new ArgumentException("A matrix needs 4 or 6 values, not " + values.Count + ".", nameof(values));
    }

    public Point2 Transform(Point2 point) => new Point2(A * point.X + C * point.Y + E, B * point.X + D * point.Y + F);

    public PdfRectangle Transform(PdfRectangle rectangle) =>
        new PdfRectangle(Transform(rectangle.TopLeft), Transform(rectangle.TopRight), Transform(rectangle.BottomLeft), Transform(rectangle.BottomRight));

    /// <summary>
    /// Scales a horizontal length (a glyph width, for one) by the matrix; the translation does not apply.
    /// </summary>
    public double ScaleLength(double length) => A * length;

    public override string ToString() => $"[{A} {B} {C} {D} {E} {F}]";
}
