/// <summary>
/// Solves A * x = b or A' * x = b (trans N, or T/C) in place for an n x n triangular A (uplo U or L,
/// unit diagonal when diag is U). A is column-major with leading dimension lda and 1-based offset;
/// x is read with stride increment. A bad argument is reported to the error log.
/// </summary>
internal sealed class MixerSource
{
    private StringMatcher matcher;
    private ErrorLog log;

    public MixerSource(StringMatcher matcher, ErrorLog log)
    {
        this.matcher = matcher;
        this.log = log;
    }

    public void SolveTriangular(string uplo, string trans, string diag, int n, double[] a, int aOffset, int lda, ref double[] x, int xOffset, int increment)
    {
        int aShift = -1 - lda + aOffset;
        int xShift = -1 + xOffset;
        bool upper = matcher.IsSameInitial(uplo, "U");
        bool noTrans = matcher.IsSameInitial(trans, "N");
        int info = 0;
        if (!upper && !matcher.IsSameInitial(uplo, "L")) info = 1;
        else if (!noTrans && !matcher.IsSameInitial(trans, "T") && !matcher.IsSameInitial(trans, "C")) info = 2;
        else if (!matcher.IsSameInitial(diag, "U") && !matcher.IsSameInitial(diag, "N")) info = 3;
        else if (n < 0) info = 4;
        else if (lda < System.Math.Max(1, n)) info = 6;
        else if (increment == 0) info = 8;
        if (info != 0)
        {
            log.ReportIllegalValue("DTRSV", info);
            return;
        }
        if (n == 0)
        {
            return;
        }
        bool nonUnit = matcher.IsSameInitial(diag, "N");
        // Position of x(1) and x(n) for either sign of the stride.
        int first = increment > 0 ? 1 : 1 - (n - 1) * increment;
        int last = first + (n - 1) * increment;
        if (noTrans == upper)
        {
            // Back substitution: x := inv(A) * x with A upper, or inv(A') * x with A lower.
            int jx = last;
            for (int j = n; j >= 1; j--)
            {
                if (noTrans)
                {
                    if (x[jx + xShift] != 0.0)
                    {
                        if (nonUnit) x[jx + xShift] /= a[j + j * lda + aShift];
                        double temp = x[jx + xShift];
                        int ix = jx;
                        for (int i = j - 1; i >= 1; i--)
                        {
                            ix -= increment;
                            x[ix + xShift] -= temp * a[i + j * lda + aShift];
                        }
                    }
                }
                else
                {
                    double temp = x[jx + xShift];
                    int ix = last;
                    for (int i = n; i >= j + 1; i--)
                    {
                        temp -= a[i + j * lda + aShift] * x[ix + xShift];
                        ix -= increment;
                    }
                    if (nonUnit) temp /= a[j + j * lda + aShift];
                    x[jx + xShift] = temp;
                }
                jx -= increment;
            }
        }
        else
        {
            // Forward substitution: x := inv(A) * x with A lower, or inv(A') * x with A upper.
            int jx = first;
            for (int j = 1; j <= n; j++)
            {
                if (noTrans)
                {
                    if (x[jx + xShift] != 0.0)
                    {
                        if (nonUnit) x[jx + xShift] /= a[j + j * lda + aShift];
                        double temp = x[jx + xShift];
                        int ix = jx;
                        for (int i = j + 1; i <= n; i++)
                        {
                            ix += increment;
                            x[ix + xShift] -= temp * a[i + j * lda + aShift];
                        }
                    }
                }
                else
                {
                    double temp = x[jx + xShift];
                    int ix = first;
                    for (int i = 1; i <= j - 1; i++)
                    {
                        temp -= a[i + j * lda + aShift] * x[ix + xShift];
                        ix += increment;
                    }
                    if (nonUnit) temp /= a[j + j * lda + aShift];
                    x[jx + xShift] = temp;
                }
                jx += increment;
            }
        }
    }
}
