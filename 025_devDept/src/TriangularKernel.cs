/*
 * Overwrites B (m by n, column-major, indexed from 1 through offset shifts) with alpha times op(A)
 * times B, or B times op(A), where A is triangular. The option strings are cut to one letter,
 * matched against looked-up codes and validated. A bad argument is reported to the error sink with
 * its position, and nothing is changed. Each side, transpose and triangle case orders its loops so
 * that every entry of B is read before it is overwritten.
 */
using System;

/// <summary>
/// Multiplies a general matrix in place by a triangular matrix,
/// from the left or from the right, optionally transposed.
/// </summary>
internal sealed class TriangularKernel
{
    private FirstLetterComparer comparer;
    private ErrorSink errorSink;

    public TriangularKernel(FirstLetterComparer comparer, ErrorSink errorSink)
    {
        this.comparer = comparer;
        this.errorSink = errorSink;
    }

    public TriangularKernel()
    {
        var defaultComparer = new FirstLetterComparer();
        var defaultErrorSink = new ErrorSink();
        comparer = defaultComparer;
        errorSink = defaultErrorSink;
    }

    public void SolveTriangularBand(string side, string uplo, string transA, string diag, int m, int n, double alpha, double[] a, int aOffset, int lda, ref double[] b, int bOffset, int ldb)
    {
        // A(i,j) is a[aOffset + (i-1) + (j-1)*lda], so with lda 4, A(2,3) is a[aOffset + 9].
        int aShift = -1 - lda + aOffset;
        int bShift = -1 - ldb + bOffset;

        // Only the first character counts, and an empty option string makes Substring throw.
        side = side.Substring(0, 1);
        uplo = uplo.Substring(0, 1);
        transA = transA.Substring(0, 1);
        diag = diag.Substring(0, 1);

        bool leftSide = comparer.CompareFirstLetter(side, StringLookup.GetString(1159766484));
        // A is square, with order m when it multiplies from the left and n from the right; lda is
        // checked against this order.
        int rowsOfA = leftSide ? m : n;
        bool nonUnit = comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766508));
        bool upper = comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766492));

        // Argument validation
        int info = 0;
        // Checks stop at the first failure. The info value is the argument's place in the list
        // counted without the offset parameters, so lda is 9 and ldb is 11. Side and uplo each
        // accept two codes, transA accepts three and diag two.
        if (!leftSide && !comparer.CompareFirstLetter(side, StringLookup.GetString(1159766127)))
        {
            info = 1;
        }
        else if (!upper && !comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766484)))
        {
            info = 2;
        }
        else if (!comparer.CompareFirstLetter(transA, StringLookup.GetString(1159766508)) &&
                 !comparer.CompareFirstLetter(transA, StringLookup.GetString(1159766264)) &&
                 !comparer.CompareFirstLetter(transA, StringLookup.GetString(1159766256)))
        {
            info = 3;
        }
        else if (!comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766492)) &&
                 !comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766508)))
        {
            info = 4;
        }
        else if (m < 0)
        {
            info = 5;
        }
        else if (n < 0)
        {
            info = 6;
        }
        else if (lda < Math.Max(1, rowsOfA))
        {
            info = 9;
        }
        else if (ldb < Math.Max(1, m))
        {
            info = 11;
        }

        // On any error, B is left as it is.
        if (info != 0)
        {
            errorSink.ReportInvalidParameter(StringLookup.GetString(1159772234), info);
            return;
        }

        // Only an n of zero returns early; an m of zero reaches loops that run no times.
        if (n == 0)
            return;

        // Zero scale: the result is all zeros
        if (alpha == 0.0)
        {
            for (int j = 1; j <= n; j++)
            {
                int columnJ = j * ldb + bShift;
                for (int i = 1; i <= m; i++)
                {
                    b[i + columnJ] = 0.0;
                }
            }
            return;
        }

        // Any transA other than the no-transpose code has been validated as one of the two
        // transposing codes, and the code below handles both alike.
        bool noTranspose = comparer.CompareFirstLetter(transA, StringLookup.GetString(1159766508));

        if (leftSide)
        {
            if (noTranspose)
            {
                if (upper)
                {
                    // Left, no transpose, upper: in each column j, rows run from 1 to m. Row k's
                    // original value feeds only rows above it, which are already final, and row k
                    // is untouched until its own turn.
                    for (int j = 1; j <= n; j++)
                    {
                        for (int k = 1; k <= m; k++)
                        {
                            // A zero entry of B contributes nothing, so its work is skipped.
                            if (b[k + j * ldb + bShift] != 0.0)
                            {
                                double temp = alpha * b[k + j * ldb + bShift];
                                int columnJ = j * ldb + bShift;
                                int columnK = k * lda + aShift;
                                for (int i = 1; i <= k - 1; i++)
                                {
                                    b[i + columnJ] += temp * a[i + columnK];
                                }
                                if (nonUnit)
                                {
                                    // With nonUnit, the stored diagonal is used. Otherwise the
                                    // diagonal counts as 1 and its storage is never read.
                                    temp *= a[k + k * lda + aShift];
                                }
                                b[k + j * ldb + bShift] = temp;
                            }
                        }
                    }
                    return;
                }

                for (int j = 1; j <= n; j++)
                {
                    // Rows run from m down because each step adds only into rows below k, which
                    // are already done. Row k therefore stays original until it is reached.
                    for (int k = m; k >= 1; k--)
                    {
                        if (b[k + j * ldb + bShift] != 0.0)
                        {
                            double temp = alpha * b[k + j * ldb + bShift];
                            b[k + j * ldb + bShift] = temp;
                            if (nonUnit)
                            {
                                b[k + j * ldb + bShift] *= a[k + k * lda + aShift];
                            }
                            int columnJ = j * ldb + bShift;
                            int columnK = k * lda + aShift;
                            for (int i = k + 1; i <= m; i++)
                            {
                                b[i + columnJ] += temp * a[i + columnK];
                            }
                        }
                    }
                }
                return;
            }

            // Left, transposed: row i of the result is column i of A dotted with column j of B.
            // The upper case uses rows 1..i, so i runs downward and those rows are still original
            // when read.
            if (upper)
            {
                for (int j = 1; j <= n; j++)
                {
                    int columnJ = j * ldb + bShift;
                    for (int i = m; i >= 1; i--)
                    {
                        double temp = b[i + columnJ];
                        if (nonUnit)
                        {
                            temp *= a[i + i * lda + aShift];
                        }
                        int columnI = i * lda + aShift;
                        for (int k = 1; k <= i - 1; k++)
                        {
                            temp += a[k + columnI] * b[k + columnJ];
                        }
                        b[i + columnJ] = alpha * temp;
                    }
                }
                return;
            }

            // The lower case uses rows i..m, so i runs upward.
            for (int j = 1; j <= n; j++)
            {
                int columnJ = j * ldb + bShift;
                for (int i = 1; i <= m; i++)
                {
                    double temp = b[i + columnJ];
                    if (nonUnit)
                    {
                        temp *= a[i + i * lda + aShift];
                    }
                    int columnI = i * lda + aShift;
                    for (int k = i + 1; k <= m; k++)
                    {
                        temp += a[k + columnI] * b[k + columnJ];
                    }
                    b[i + columnJ] = alpha * temp;
                }
            }
            return;
        }

        // Right side
        if (noTranspose)
        {
            if (upper)
            {
                // Right, no transpose, upper: result column j combines original columns 1..j.
                // Going from n down leaves those columns unwritten until column j is done.
                for (int j = n; j >= 1; j--)
                {
                    // Column j is first scaled by alpha times its diagonal, or alpha alone for a
                    // unit diagonal; alpha 2 with A(j,j) 3 scales by 6. It then gains alpha*A(k,j)
                    // times each column k.
                    double temp = alpha;
                    if (nonUnit)
                    {
                        temp *= a[j + j * lda + aShift];
                    }
                    int columnJ = j * ldb + bShift;
                    for (int i = 1; i <= m; i++)
                    {
                        b[i + columnJ] *= temp;
                    }
                    for (int k = 1; k <= j - 1; k++)
                    {
                        if (a[k + j * lda + aShift] != 0.0)
                        {
                            temp = alpha * a[k + j * lda + aShift];
                            int columnK = k * ldb + bShift;
                            for (int i = 1; i <= m; i++)
                            {
                                b[i + columnJ] += temp * b[i + columnK];
                            }
                        }
                    }
                }
                return;
            }

            // The lower case combines columns j..n, so j runs upward.
            for (int j = 1; j <= n; j++)
            {
                double temp = alpha;
                if (nonUnit)
                {
                    temp *= a[j + j * lda + aShift];
                }
                int columnJ = j * ldb + bShift;
                for (int i = 1; i <= m; i++)
                {
                    b[i + columnJ] *= temp;
                }
                for (int k = j + 1; k <= n; k++)
                {
                    if (a[k + j * lda + aShift] != 0.0)
                    {
                        temp = alpha * a[k + j * lda + aShift];
                        int columnK = k * ldb + bShift;
                        for (int i = 1; i <= m; i++)
                        {
                            b[i + columnJ] += temp * b[i + columnK];
                        }
                    }
                }
            }
            return;
        }

        if (upper)
        {
            // Right, transposed, upper: each original column k is spread into earlier columns j<k
            // with factor alpha*A(j,k) before column k itself is scaled. No column is therefore
            // read after it changes.
            for (int k = 1; k <= n; k++)
            {
                int columnK = k * ldb + bShift;
                for (int j = 1; j <= k - 1; j++)
                {
                    if (a[j + k * lda + aShift] != 0.0)
                    {
                        double factor = alpha * a[j + k * lda + aShift];
                        int columnJ = j * ldb + bShift;
                        for (int i = 1; i <= m; i++)
                        {
                            b[i + columnJ] += factor * b[i + columnK];
                        }
                    }
                }
                double temp = alpha;
                if (nonUnit)
                {
                    temp *= a[k + k * lda + aShift];
                }
                // Scaling by exactly 1.0 is skipped, as with alpha 1 and a unit diagonal.
                if (temp != 1.0)
                {
                    for (int i = 1; i <= m; i++)
                    {
                        b[i + columnK] *= temp;
                    }
                }
            }
            return;
        }

        // The lower case mirrors this from column n down, spreading each column k into later
        // columns j>k before scaling it.
        for (int k = n; k >= 1; k--)
        {
            int columnK = k * ldb + bShift;
            for (int j = k + 1; j <= n; j++)
            {
                if (a[j + k * lda + aShift] != 0.0)
                {
                    double factor = alpha * a[j + k * lda + aShift];
                    int columnJ = j * ldb + bShift;
                    for (int i = 1; i <= m; i++)
                    {
                        b[i + columnJ] += factor * b[i + columnK];
                    }
                }
            }
            double temp = alpha;
            if (nonUnit)
            {
                temp *= a[k + k * lda + aShift];
            }
            if (temp != 1.0)
            {
                for (int i = 1; i <= m; i++)
                {
                    b[i + columnK] *= temp;
                }
            }
        }
    }
}
