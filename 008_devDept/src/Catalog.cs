/// <summary>
/// A 3 by 3 affine transformation matrix of a page: rows (row0col0 row0col1 0), (row1col0 row1col1 0), (row2col0 row2col1 1).
/// Points are row vectors, so x' = row0col0 x + row1col0 y + row2col0 and y' = row0col1 x + row1col1 y + row2col1.
/// </summary>
internal struct Catalog
{
    public readonly double row0col0;
    public readonly double row0col1;
    public readonly double row0col2;
    public readonly double row1col0;
    public readonly double row1col1;
    public readonly double row1col2;
    public readonly double row2col0;
    public readonly double row2col1;
    public readonly double row2col2;

    public static readonly Catalog Identity = new Catalog(1, 0, 0, 0, 1, 0, 0, 0, 1);

    /// <summary>The identity matrix.</summary>
    public static readonly Catalog rng = Identity;

    /// <summary>The identity matrix, used where a dictionary gives no matrix.</summary>
    public static readonly Catalog Default = Identity;

    /// <summary>
    /// A matrix from its nine values, row by row.
    /// </summary>
    public Catalog(double a, double b, double c, double d, double e, double f, double g, double h, double i)
    {
        row0col0 = a;
        row0col1 = b;
        row0col2 = c;
        row1col0 = d;
        row1col1 = e;
        row1col2 = f;
        row2col0 = g;
        row2col1 = h;
        row2col2 = i;
    }

    /// <summary>
    /// An affine matrix from the six values a page writes (a b c d e f).
    /// </summary>
    public static Catalog Create(double a, double b, double c, double d, double e, double f)
    {
        return new Catalog(a, b, 0, c, d, 0, e, f, 1);
    }

    public static Catalog FromMatrix(double a, double b, double c, double d, double e, double f)
    {
        return Create(a, b, c, d, e, f);
    }

    public static Catalog rnx(double a, double b, double c, double d, double e, double f)
    {
        return Create(a, b, c, d, e, f);
    }

    /// <summary>
    /// This matrix times another: applying the result is applying this one, then the other.
    /// </summary>
    public Catalog Multiply(Catalog m)
    {
        return new Catalog(
            row0col0 * m.row0col0 + row0col1 * m.row1col0 + row0col2 * m.row2col0,
            row0col0 * m.row0col1 + row0col1 * m.row1col1 + row0col2 * m.row2col1,
            row0col0 * m.row0col2 + row0col1 * m.row1col2 + row0col2 * m.row2col2,
            row1col0 * m.row0col0 + row1col1 * m.row1col0 + row1col2 * m.row2col0,
            row1col0 * m.row0col1 + row1col1 * m.row1col1 + row1col2 * m.row2col1,
            row1col0 * m.row0col2 + row1col1 * m.row1col2 + row1col2 * m.row2col2,
            row2col0 * m.row0col0 + row2col1 * m.row1col0 + row2col2 * m.row2col0,
            row2col0 * m.row0col1 + row2col1 * m.row1col1 + row2col2 * m.row2col1,
            row2col0 * m.row0col2 + row2col1 * m.row1col2 + row2col2 * m.row2col2);
    }

    /// <summary>
    /// A horizontal length (a glyph width) through the matrix's x scale.
    /// </summary>
    public double TransformWidth(double width)
    {
        return width * row0col0;
    }

    public double Scale(double width)
    {
        return TransformWidth(width);
    }

    public override string ToString()
    {
        return row0col0 + " " + row0col1 + " " + row1col0 + " " + row1col1 + " " + row2col0 + " " + row2col1;
    }
}
