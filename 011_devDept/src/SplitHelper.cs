/// <summary>
/// Solves op(A) * X = alpha * B (side L) or X * op(A) = alpha * B (side R) for X, with A triangular
/// (uplo U or L, transposed when trans is T or C, unit diagonal when diag is U); X overwrites B.
/// Arrays are column-major with 1-based offsets. A bad argument is reported to the error log.
/// </summary>
internal sealed class SplitHelper
{
    private StringMatcher matcher;
    private ErrorLog log;

    public SplitHelper(StringMatcher matcher, ErrorLog log)
    {
        this.matcher = matcher;
        this.log = log;
    }

    public void SolveTriangular(string side, string uplo, string trans, string diag, int m, int n, double alpha, double[] a, int aOffset, int lda, ref double[] b, int bOffset, int ldb)
    {
        int aShift = -1 - lda + aOffset;
        int bShift = -1 - ldb + bOffset;
        bool left = matcher.IsSameInitial(side, "L");
        int rowsA = left ? m : n;
        bool nonUnit = matcher.IsSameInitial(diag, "N");
        bool upper = matcher.IsSameInitial(uplo, "U");
        int info = 0;
        if (!left && !matcher.IsSameInitial(side, "R")) info = 1;
        else if (!upper && !matcher.IsSameInitial(uplo, "L")) info = 2;
        else if (!matcher.IsSameInitial(trans, "N") && !matcher.IsSameInitial(trans, "T") && !matcher.IsSameInitial(trans, "C")) info = 3;
        else if (!matcher.IsSameInitial(diag, "U") && !matcher.IsSameInitial(diag, "N")) info = 4;
        else if (m < 0) info = 5;
        else if (n < 0) info = 6;
        else if (lda < System.Math.Max(1, rowsA)) info = 9;
        else if (ldb < System.Math.Max(1, m)) info = 11;
        if (info != 0)
        {
            log.ReportIllegalValue("DTRSM", info);
            return;
        }
        if (m == 0 || n == 0)
        {
            return;
        }
        if (alpha == 0.0)
        {
            for (int j = 1; j <= n; j++)
                for (int i = 1; i <= m; i++)
                    b[i + j * ldb + bShift] = 0.0;
            return;
        }
        bool noTrans = matcher.IsSameInitial(trans, "N");
        if (left)
        {
            if (noTrans)
            {
                // B := alpha * inv(A) * B
                for (int j = 1; j <= n; j++)
                {
                    if (alpha != 1.0)
                        for (int i = 1; i <= m; i++)
                            b[i + j * ldb + bShift] *= alpha;
                    if (upper)
                    {
                        for (int k = m; k >= 1; k--)
                        {
                            if (b[k + j * ldb + bShift] == 0.0) continue;
                            if (nonUnit) b[k + j * ldb + bShift] /= a[k + k * lda + aShift];
                            for (int i = 1; i <= k - 1; i++)
                                b[i + j * ldb + bShift] -= b[k + j * ldb + bShift] * a[i + k * lda + aShift];
                        }
                    }
                    else
                    {
                        for (int k = 1; k <= m; k++)
                        {
                            if (b[k + j * ldb + bShift] == 0.0) continue;
                            if (nonUnit) b[k + j * ldb + bShift] /= a[k + k * lda + aShift];
                            for (int i = k + 1; i <= m; i++)
                                b[i + j * ldb + bShift] -= b[k + j * ldb + bShift] * a[i + k * lda + aShift];
                        }
                    }
                }
            }
            else
            {
                // B := alpha * inv(A') * B
                for (int j = 1; j <= n; j++)
                {
                    if (upper)
                    {
                        for (int i = 1; i <= m; i++)
                        {
                            double temp = alpha * b[i + j * ldb + bShift];
                            for (int k = 1; k <= i - 1; k++)
                                temp -= a[k + i * lda + aShift] * b[k + j * ldb + bShift];
                            if (nonUnit) temp /= a[i + i * lda + aShift];
                            b[i + j * ldb + bShift] = temp;
                        }
                    }
                    else
                    {
                        for (int i = m; i >= 1; i--)
                        {
                            double temp = alpha * b[i + j * ldb + bShift];
                            for (int k = i + 1; k <= m; k++)
                                temp -= a[k + i * lda + aShift] * b[k + j * ldb + bShift];
                            if (nonUnit) temp /= a[i + i * lda + aShift];
                            b[i + j * ldb + bShift] = temp;
                        }
                    }
                }
            }
        }
        else if (noTrans)
        {
            // B := alpha * B * inv(A)
            if (upper)
            {
                for (int j = 1; j <= n; j++)
                    SolveColumnRight(j, 1, j - 1, alpha, nonUnit, m, a, lda, aShift, b, ldb, bShift);
            }
            else
            {
                for (int j = n; j >= 1; j--)
                    SolveColumnRight(j, j + 1, n, alpha, nonUnit, m, a, lda, aShift, b, ldb, bShift);
            }
        }
        else
        {
            // B := alpha * B * inv(A')
            if (upper)
            {
                for (int k = n; k >= 1; k--)
                    SolveColumnRightTransposed(k, 1, k - 1, alpha, nonUnit, m, a, lda, aShift, b, ldb, bShift);
            }
            else
            {
                for (int k = 1; k <= n; k++)
                    SolveColumnRightTransposed(k, k + 1, n, alpha, nonUnit, m, a, lda, aShift, b, ldb, bShift);
            }
        }
    }

    private static void SolveColumnRight(int j, int first, int last, double alpha, bool nonUnit, int m, double[] a, int lda, int aShift, double[] b, int ldb, int bShift)
    {
        if (alpha != 1.0)
            for (int i = 1; i <= m; i++)
                b[i + j * ldb + bShift] *= alpha;
        for (int k = first; k <= last; k++)
        {
            double factor = a[k + j * lda + aShift];
            if (factor == 0.0) continue;
            for (int i = 1; i <= m; i++)
                b[i + j * ldb + bShift] -= factor * b[i + k * ldb + bShift];
        }
        if (nonUnit)
        {
            double temp = 1.0 / a[j + j * lda + aShift];
            for (int i = 1; i <= m; i++)
                b[i + j * ldb + bShift] *= temp;
        }
    }

    private static void SolveColumnRightTransposed(int k, int first, int last, double alpha, bool nonUnit, int m, double[] a, int lda, int aShift, double[] b, int ldb, int bShift)
    {
        if (nonUnit)
        {
            double temp = 1.0 / a[k + k * lda + aShift];
            for (int i = 1; i <= m; i++)
                b[i + k * ldb + bShift] *= temp;
        }
        for (int j = first; j <= last; j++)
        {
            double factor = a[j + k * lda + aShift];
            if (factor == 0.0) continue;
            for (int i = 1; i <= m; i++)
                b[i + j * ldb + bShift] -= factor * b[i + k * ldb + bShift];
        }
        if (alpha != 1.0)
            for (int i = 1; i <= m; i++)
                b[i + k * ldb + bShift] *= alpha;
    }
}
