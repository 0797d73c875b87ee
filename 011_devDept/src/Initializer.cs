/// <summary>
/// Multiplies a matrix by cto/cfrom without overflow or underflow, in steps when the ratio is out of
/// range. The kind's first letter says which part is stored: G full, L lower, U upper, H upper
/// Hessenberg, B lower half of a symmetric band, Q upper half of a symmetric band, Z full band
/// (kl sub- and ku superdiagonals). info is 0, or minus the position of the first bad argument.
/// </summary>
internal sealed class Initializer
{
    private StringMatcher matcher;
    private AdapterFactory adapterFactory;
    private ErrorLog log;

    public Initializer(StringMatcher matcher, AdapterFactory adapterFactory, ErrorLog log)
    {
        this.matcher = matcher;
        this.adapterFactory = adapterFactory;
        this.log = log;
    }

    public void Scale(string kind, int kl, int ku, double cfrom, double cto, int rows, int cols, ref double[] a, int aOffset, int lda, ref int info)
    {
        int shift = -1 - lda + aOffset;
        int type;
        info = 0;
        if (matcher.IsSameInitial(kind, "G")) type = 0;
        else if (matcher.IsSameInitial(kind, "L")) type = 1;
        else if (matcher.IsSameInitial(kind, "U")) type = 2;
        else if (matcher.IsSameInitial(kind, "H")) type = 3;
        else if (matcher.IsSameInitial(kind, "B")) type = 4;
        else if (matcher.IsSameInitial(kind, "Q")) type = 5;
        else if (matcher.IsSameInitial(kind, "Z")) type = 6;
        else type = -1;

        if (type == -1) info = -1;
        else if (cfrom == 0.0 || double.IsNaN(cfrom)) info = -4;
        else if (double.IsNaN(cto)) info = -5;
        else if (rows < 0) info = -6;
        else if (cols < 0 || (type == 4 && cols != rows) || (type == 5 && cols != rows)) info = -7;
        else if (type <= 3 && lda < System.Math.Max(1, rows)) info = -9;
        else if (type >= 4)
        {
            if (kl < 0 || kl > System.Math.Max(rows - 1, 0)) info = -2;
            else if (ku < 0 || ku > System.Math.Max(cols - 1, 0) || ((type == 4 || type == 5) && kl != ku)) info = -3;
            else if ((type == 4 && lda < kl + 1) || (type == 5 && lda < ku + 1) || (type == 6 && lda < 2 * kl + ku + 1)) info = -9;
        }
        if (info != 0)
        {
            log.ReportIllegalValue("DLASCL", -info);
            return;
        }
        if (cols == 0 || rows == 0)
        {
            return;
        }

        double small = adapterFactory.GetParameter("S");
        double big = 1.0 / small;
        double from = cfrom;
        double to = cto;
        bool done;
        do
        {
            double multiplier;
            double from1 = from * small;
            if (from1 == from)
            {
                // from is infinite: the quotient is a valid finite number or NaN.
                multiplier = to / from;
                done = true;
            }
            else
            {
                double to1 = to / big;
                if (to1 == to)
                {
                    // to is 0 or infinite: multiplying once gives the right result.
                    multiplier = to;
                    done = true;
                    from = 1.0;
                }
                else if (System.Math.Abs(from1) > System.Math.Abs(to) && to != 0.0)
                {
                    multiplier = small;
                    done = false;
                    from = from1;
                }
                else if (System.Math.Abs(to1) > System.Math.Abs(from))
                {
                    multiplier = big;
                    done = false;
                    to = to1;
                }
                else
                {
                    multiplier = to / from;
                    done = true;
                }
            }

            for (int j = 1; j <= cols; j++)
            {
                int first, last;
                switch (type)
                {
                    case 0: first = 1; last = rows; break;
                    case 1: first = j; last = rows; break;
                    case 2: first = 1; last = System.Math.Min(j, rows); break;
                    case 3: first = 1; last = System.Math.Min(j + 1, rows); break;
                    case 4: first = 1; last = System.Math.Min(kl + 1, cols + 1 - j); break;
                    case 5: first = System.Math.Max(ku + 2 - j, 1); last = ku + 1; break;
                    default: first = System.Math.Max(kl + ku + 2 - j, kl + 1); last = System.Math.Min(2 * kl + ku + 1, kl + ku + 1 + rows - j); break;
                }
                for (int i = first; i <= last; i++)
                {
                    a[i + j * lda + shift] *= multiplier;
                }
            }
        }
        while (!done);
    }
}
