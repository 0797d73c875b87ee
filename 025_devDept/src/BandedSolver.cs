using System;

/// <summary>
/// solves tridiagonal linear systems by gaussian elimination with partial pivoting.
/// </summary>
internal sealed class BandSolveKernel
{
    private ErrorSink errorSink;

    public BandSolveKernel(ErrorSink errorSink)
    {
        this.errorSink = errorSink;
    }

    public BandSolveKernel()
    {
        this.errorSink = new ErrorSink();
    }

    /// <summary>
    /// solves A * X = B, where A is an n by n tridiagonal matrix given by its sub-diagonal,
    /// diagonal and super-diagonal; on exit B holds the solution.
    /// </summary>
    /// <param name="n">the order of the matrix A.</param>
    /// <param name="nrhs">the number of right hand sides.</param>
    /// <param name="dl">the sub-diagonal.</param>
    /// <param name="dlIndex">the starting index at <paramref name="dl"/>.</param>
    /// <param name="d">the diagonal.</param>
    /// <param name="dIndex">the starting index at <paramref name="d"/>.</param>
    /// <param name="du">the super-diagonal.</param>
    /// <param name="duIndex">the starting index at <paramref name="du"/>.</param>
    /// <param name="b">the right hand sides, overwritten by the solution.</param>
    /// <param name="bIndex">the starting index at <paramref name="b"/>.</param>
    /// <param name="ldb">the leading dimension of B.</param>
    /// <param name="info">zero on success, otherwise the index of a zero pivot.</param>
    public void FactorBandedSolve(int n, int nrhs, ref double[] dl, int dlIndex, ref double[] d, int dIndex, ref double[] du, int duIndex, ref double[] b, int bIndex, int ldb, ref int info)
    {
        int i, j, column;
        double fact, temp;

        // Offsets make 1-based indices work: dl(i) is dl[dlIndex + i - 1], and b(i, j) is b[bIndex
        // + (i - 1) + (j - 1) * ldb].
        var dlOffset = -1 + dlIndex;
        var dOffset = -1 + dIndex;
        var duOffset = -1 + duIndex;
        var bOffset = -1 - ldb + bIndex;

        // Argument errors give negative info and reach the error sink as positive numbers. A zero
        // pivot gives positive info and returns with dl, d, du and b partly overwritten.
        info = 0;
        if (n < 0)
        {
            info = -1;
        }
        else if (nrhs < 0)
        {
            info = -2;
        }
        else if (ldb < Math.Max(1, n))
        {
            info = -7;
        }

        if (info != 0)
        {
            this.errorSink.ReportIllegalValue(StringLookup.GetString(1159773255), -info);
            return;
        }

        if (n == 0)
        {
            return;
        }

        // forward elimination.
        for (i = 1; i <= n - 2; i++)
        {
            // The row with the larger entry in column i is kept as the pivot row; only an exact
            // zero pivot stops the solve.
            if (Math.Abs(d[i + dOffset]) >= Math.Abs(dl[i + dlOffset]))
            {
                // no row interchange required.
                if (d[i + dOffset] != 0)
                {
                    fact = dl[i + dlOffset] / d[i + dOffset];
                    d[i + 1 + dOffset] -= fact * du[i + duOffset];
                    for (j = 1; j <= nrhs; j++)
                    {
                        column = j * ldb + bOffset;
                        b[i + 1 + column] -= fact * b[i + column];
                    }
                }
                else
                {
                    info = i;
                    return;
                }

                // Setting zero here removes the dl term from back substitution for this row.
                dl[i + dlOffset] = 0;
            }
            else
            {
                // interchange rows i and i + 1.
                fact = d[i + dOffset] / dl[i + dlOffset];
                d[i + dOffset] = dl[i + dlOffset];
                temp = d[i + 1 + dOffset];
                d[i + 1 + dOffset] = du[i + duOffset] - fact * temp;
                // After the swap, row i has an entry two columns to the right and dl(i) stores it,
                // so on exit dl no longer holds the sub-diagonal.
                dl[i + dlOffset] = du[i + 1 + duOffset];
                du[i + 1 + duOffset] = -fact * dl[i + dlOffset];
                du[i + duOffset] = temp;
                for (j = 1; j <= nrhs; j++)
                {
                    column = j * ldb + bOffset;
                    temp = b[i + column];
                    b[i + column] = b[i + 1 + column];
                    b[i + 1 + column] = temp - fact * b[i + 1 + column];
                }
            }
        }

        // Row n - 1 is eliminated here because it has no du(i + 1) and so no fill-in. For n 2, d
        // [2, 1], dl [4] and du [1], the rows are swapped, giving d [4, 0.5] and du [1].
        if (n > 1)
        {
            i = n - 1;
            if (Math.Abs(d[i + dOffset]) >= Math.Abs(dl[i + dlOffset]))
            {
                if (d[i + dOffset] != 0)
                {
                    fact = dl[i + dlOffset] / d[i + dOffset];
                    d[i + 1 + dOffset] -= fact * du[i + duOffset];
                    for (j = 1; j <= nrhs; j++)
                    {
                        column = j * ldb + bOffset;
                        b[i + 1 + column] -= fact * b[i + column];
                    }
                }
                else
                {
                    info = i;
                    return;
                }
            }
            else
            {
                fact = d[i + dOffset] / dl[i + dlOffset];
                d[i + dOffset] = dl[i + dlOffset];
                temp = d[i + 1 + dOffset];
                d[i + 1 + dOffset] = du[i + duOffset] - fact * temp;
                du[i + duOffset] = temp;
                for (j = 1; j <= nrhs; j++)
                {
                    column = j * ldb + bOffset;
                    temp = b[i + column];
                    b[i + column] = b[i + 1 + column];
                    b[i + 1 + column] = temp - fact * b[i + 1 + column];
                }
            }
        }

        // Checks the last pivot, which the elimination never divides by.
        if (d[n + dOffset] == 0)
        {
            info = n;
            return;
        }

        // back substitution; the first column is always processed.
        j = 1;
        do
        {
            column = j * ldb + bOffset;
            b[n + column] /= d[n + dOffset];
            if (n > 1)
            {
                b[n - 1 + column] = (b[n - 1 + column] - du[n - 1 + duOffset] * b[n + column]) / d[n - 1 + dOffset];
            }

            for (i = n - 2; i >= 1; i--)
            {
                // dl(i) holds either the fill-in from a row swap or zero, so one formula covers
                // both cases.
                b[i + column] = (b[i + column] - du[i + duOffset] * b[i + 1 + column] - dl[i + dlOffset] * b[i + 2 + column]) / d[i + dOffset];
            }

            j++;
        }
        while (j <= nrhs);
    }
}
