/*
 * Solves a triangular system for many right-hand sides in place: B (m by n, column-major) is
 * overwritten by X with op(A) X = alpha B when lside holds, or X op(A) = alpha B otherwise, where
 * op(A) is A or its transpose. Option strings are cut to their first letter and matched through
 * the comparer; a bad argument is reported to the error sink with its number, and B is left
 * untouched. Eight branches choose forward or back substitution to fit the side, the triangle and
 * whether A is transposed.
 */
using System;

#pragma warning disable 1591

internal sealed class TriangularSolver
{
    FirstLetterComparer comparer;
    ErrorSink errors;
    public TriangularSolver(FirstLetterComparer comparer, ErrorSink errors)
    {
        this.comparer = comparer;
        this.errors = errors;
    }
    /// <summary>
    /// This form creates its own comparer and error sink instead of taking them from the caller.
    /// </summary>
    public TriangularSolver()
    {
        FirstLetterComparer comparer = new FirstLetterComparer();
        ErrorSink errors = new ErrorSink();
        this.comparer = comparer;
        this.errors = errors;
    }
    public void SolveTriangular(string side, string uplo, string transa, string diag, int m, int n, double alpha, double[] a, int aStart, int lda, ref double[] b, int bStart, int ldb)
    {
        // Folds the start index, the 1-based indexing and the first column into one base, so
        // element (i,j) is a[i + j*lda + aBase]; for example aStart 0 and lda 3 give aBase -4, and
        // (2,1) lands at index 1.
        int aBase = aStart - 1 - lda;
        int bBase = bStart - 1 - ldb;
        // Substring(0,1) throws on an empty option string, and a null one throws as well, before
        // any validation runs.
        side = side.Substring(0, 1);
        uplo = uplo.Substring(0, 1);
        transa = transa.Substring(0, 1);
        diag = diag.Substring(0, 1);

        bool lside = comparer.CompareFirstLetter(side, StringLookup.GetString(1159766484));
        // A is square with as many rows as B has rows on the left side and as B has columns on the
        // right, which is the size lda is checked against.
        int nrowa = lside ? m : n;
        // When nounit is false the diagonal of A is taken as 1 and never read, since every
        // division is guarded by this flag.
        bool nounit = comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766508));
        bool upper = comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766492));

        // info names the first bad argument, counting side as 1 and leaving out aStart and bStart,
        // so lda is the 9th and ldb the 11th.
        int info = 0;
        if (!lside && !comparer.CompareFirstLetter(side, StringLookup.GetString(1159766127)))
            info = 1;
        else if (!upper && !comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766484)))
            info = 2;
        else if (!comparer.CompareFirstLetter(transa, StringLookup.GetString(1159766508)) && !comparer.CompareFirstLetter(transa, StringLookup.GetString(1159766264)) && !comparer.CompareFirstLetter(transa, StringLookup.GetString(1159766256)))
            info = 3;
        else if (!comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766492)) && !comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766508)))
            info = 4;
        else if (m < 0)
            info = 5;
        else if (n < 0)
            info = 6;
        else if (lda < Math.Max(1, nrowa))
            info = 9;
        else if (ldb < Math.Max(1, m))
            info = 11;

        if (info != 0)
        {
            errors.Report(StringLookup.GetString(1159772268), info);
            return;
        }

        // n 0 returns at once; m 0 goes on but every row loop is empty.
        if (n == 0)
            return;

        // With alpha 0 the solution is zero, so B is cleared without A being read.
        if (alpha == 0d)
        {
            for (int j = 1; j <= n; j++)
            {
                int bCol = j * ldb + bBase;
                for (int i = 1; i <= m; i++)
                    b[i + bCol] = 0d;
            }
            return;
        }

        if (lside)
        {
            if (comparer.CompareFirstLetter(transa, StringLookup.GetString(1159766508)))
            {
                if (upper)
                {
                    for (int j = 1; j <= n; j++)
                    {
                        int bCol = j * ldb + bBase;
                        // Scaling the column by alpha first lets the substitution work on alpha B
                        // directly.
                        if (alpha != 1d)
                            for (int i = 1; i <= m; i++)
                                b[i + bCol] *= alpha;
                        // Back substitution from the bottom row: each finished b[k] is removed
                        // from the rows above it, and zero entries are skipped because they change
                        // nothing. For example A rows (2,1) and (0,4) with b (5,8): b2 = 8/4 = 2,
                        // b1 = 5 - 2 = 3, then b1 = 3/2 = 1.5.
                        for (int k = m; k >= 1; k--)
                        {
                            if (b[k + bCol] != 0d)
                            {
                                if (nounit)
                                    b[k + bCol] /= a[k + k * lda + aBase];
                                int aCol = k * lda + aBase;
                                for (int i = 1; i <= k - 1; i++)
                                    b[i + bCol] -= b[k + bCol] * a[i + aCol];
                            }
                        }
                    }
                    return;
                }

                // Lower triangle without transpose: forward substitution from row 1, with each
                // finished b[k] removed from the rows below it.
                for (int j = 1; j <= n; j++)
                {
                    int bCol = j * ldb + bBase;
                    if (alpha != 1d)
                        for (int i = 1; i <= m; i++)
                            b[i + bCol] *= alpha;
                    for (int k = 1; k <= m; k++)
                    {
                        if (b[k + bCol] != 0d)
                        {
                            if (nounit)
                                b[k + bCol] /= a[k + k * lda + aBase];
                            int aCol = k * lda + aBase;
                            for (int i = k + 1; i <= m; i++)
                                b[i + bCol] -= b[k + bCol] * a[i + aCol];
                        }
                    }
                }
                return;
            }

            // Transposed on the left: row i of the transposed system is column i of A, so each
            // entry is alpha b[i] minus a dot product with entries already solved; upper A gives a
            // lower transpose, solved from row 1 down.
            if (upper)
            {
                for (int j = 1; j <= n; j++)
                {
                    int bCol = j * ldb + bBase;
                    for (int i = 1; i <= m; i++)
                    {
                        double temp = alpha * b[i + bCol];
                        int aCol = i * lda + aBase;
                        for (int k = 1; k <= i - 1; k++)
                            temp -= a[k + aCol] * b[k + bCol];
                        if (nounit)
                            temp /= a[i + i * lda + aBase];
                        b[i + bCol] = temp;
                    }
                }
                return;
            }

            // Lower A has an upper transpose, so rows are solved from m upward using column
            // entries below the diagonal.
            for (int j = 1; j <= n; j++)
            {
                int bCol = j * ldb + bBase;
                for (int i = m; i >= 1; i--)
                {
                    double temp = alpha * b[i + bCol];
                    int aCol = i * lda + aBase;
                    for (int k = i + 1; k <= m; k++)
                        temp -= a[k + aCol] * b[k + bCol];
                    if (nounit)
                        temp /= a[i + i * lda + aBase];
                    b[i + bCol] = temp;
                }
            }
            return;
        }

        // Right side without transpose: column j of X is built from columns of X that are already
        // solved.
        if (comparer.CompareFirstLetter(transa, StringLookup.GetString(1159766508)))
        {
            // With upper A, column j needs columns 1 to j-1, so j runs upward; a zero entry of A
            // skips a whole column update.
            if (upper)
            {
                for (int j = 1; j <= n; j++)
                {
                    int bCol = j * ldb + bBase;
                    if (alpha != 1d)
                        for (int i = 1; i <= m; i++)
                            b[i + bCol] *= alpha;
                    for (int k = 1; k <= j - 1; k++)
                    {
                        if (a[k + j * lda + aBase] != 0d)
                        {
                            int bk = k * ldb + bBase;
                            for (int i = 1; i <= m; i++)
                                b[i + bCol] -= a[k + j * lda + aBase] * b[i + bk];
                        }
                    }
                    // Division by the diagonal is done by multiplying with a reciprocal computed
                    // once per column.
                    if (nounit)
                    {
                        double temp = 1d / a[j + j * lda + aBase];
                        for (int i = 1; i <= m; i++)
                            b[i + bCol] *= temp;
                    }
                }
                return;
            }

            // With lower A, column j needs the later columns, so j runs downward from n.
            for (int j = n; j >= 1; j--)
            {
                int bCol = j * ldb + bBase;
                if (alpha != 1d)
                    for (int i = 1; i <= m; i++)
                        b[i + bCol] *= alpha;
                for (int k = j + 1; k <= n; k++)
                {
                    if (a[k + j * lda + aBase] != 0d)
                    {
                        int bk = k * ldb + bBase;
                        for (int i = 1; i <= m; i++)
                            b[i + bCol] -= a[k + j * lda + aBase] * b[i + bk];
                    }
                }
                if (nounit)
                {
                    double temp = 1d / a[j + j * lda + aBase];
                    for (int i = 1; i <= m; i++)
                        b[i + bCol] *= temp;
                }
            }
            return;
        }

        // Right side transposed: each column k is finished first by dividing by the diagonal, then
        // subtracted from the earlier columns, and only then scaled by alpha; because every column
        // gets the same alpha after its unscaled values have been used, the result equals solving
        // with alpha B.
        if (upper)
        {
            for (int k = n; k >= 1; k--)
            {
                int bk = k * ldb + bBase;
                if (nounit)
                {
                    double temp = 1d / a[k + k * lda + aBase];
                    for (int i = 1; i <= m; i++)
                        b[i + bk] *= temp;
                }
                for (int j = 1; j <= k - 1; j++)
                {
                    if (a[j + k * lda + aBase] != 0d)
                    {
                        double temp = a[j + k * lda + aBase];
                        int bCol = j * ldb + bBase;
                        for (int i = 1; i <= m; i++)
                            b[i + bCol] -= temp * b[i + bk];
                    }
                }
                if (alpha != 1d)
                    for (int i = 1; i <= m; i++)
                        b[i + bk] *= alpha;
            }
            return;
        }

        // Lower A reverses the order: k runs upward and each finished column is subtracted from
        // the later columns.
        for (int k = 1; k <= n; k++)
        {
            int bk = k * ldb + bBase;
            if (nounit)
            {
                double temp = 1d / a[k + k * lda + aBase];
                for (int i = 1; i <= m; i++)
                    b[i + bk] *= temp;
            }
            for (int j = k + 1; j <= n; j++)
            {
                if (a[j + k * lda + aBase] != 0d)
                {
                    double temp = a[j + k * lda + aBase];
                    int bCol = j * ldb + bBase;
                    for (int i = 1; i <= m; i++)
                        b[i + bCol] -= temp * b[i + bk];
                }
            }
            if (alpha != 1d)
                for (int i = 1; i <= m; i++)
                    b[i + bk] *= alpha;
        }
    }
}
