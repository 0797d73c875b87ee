/// <summary>
/// A 3 by 3 affine transformation matrix of a page: rows (rnk rnl 0), (rnm rnn 0), (rno rnp 1).
/// Points are row vectors, so x' = rnk x + rnm y + rno and y' = rnl x + rnn y + rnp.
/// </summary>
internal struct Catalog
{
    public readonly double rnk;
    public readonly double rnl;
    public readonly double row0col2;
    public readonly double rnm;
    public readonly double rnn;
    public readonly double row1col2;
    public readonly double rno;
    public readonly double rnp;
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
        rnk = a;
        rnl = b;
        row0col2 = c;
        rnm = d;
        rnn = e;
        row1col2 = f;
        rno = g;
        rnp = h;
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
            rnk * m.rnk + rnl * m.rnm + row0col2 * m.rno,
            rnk * m.rnl + rnl * m.rnn + row0col2 * m.rnp,
            rnk * m.row0col2 + rnl * m.row1col2 + row0col2 * m.row2col2,
            rnm * m.rnk + rnn * m.rnm + row1col2 * m.rno,
            rnm * m.rnl + rnn * m.rnn + row1col2 * m.rnp,
            rnm * m.row0col2 + rnn * m.row1col2 + row1col2 * m.row2col2,
            rno * m.rnk + rnp * m.rnm + row2col2 * m.rno,
            rno * m.rnl + rnp * m.rnn + row2col2 * m.rnp,
            rno * m.row0col2 + rnp * m.row1col2 + row2col2 * m.row2col2);
    }

    /// <summary>
    /// A horizontal length (a glyph width) through the matrix's x scale.
    /// </summary>
    public double TransformWidth(double width)
    {
        return width * rnk;
    }

    public double Scale(double width)
    {
        return TransformWidth(width);
    }

    public override string ToString()
    {
        return rnk + " " + rnl + " " + rnm + " " + rnn + " " + rno + " " + rnp;
    }
}
