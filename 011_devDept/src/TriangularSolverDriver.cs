/*
 * Applies k reflectors, each stored in a row of A with its scalar in tau, to C from the left or
 * the right, one at a time through MatrixUpdater. Arguments are checked first, and a bad one is
 * reported with its position; zero sizes return without any work. The loop direction depends on
 * side and trans together.
 */
using System;

internal sealed class TriangularSolverDriver
{
    private StringMatcher matcher;
    private MatrixUpdater updater;
    private ErrorLog errorLog;

    public TriangularSolverDriver(StringMatcher matcher, MatrixUpdater updater, ErrorLog errorLog)
    {
        this.matcher = matcher;
        this.updater = updater;
        this.errorLog = errorLog;
    }

    public TriangularSolverDriver()
    {
        StringMatcher matcher = new StringMatcher();
        ErrorLog errorLog = new ErrorLog();
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, errorLog);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(errorLog);
        MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
        this.matcher = matcher;
        this.updater = updater;
        this.errorLog = errorLog;
    }

    public void SolveTriangularSystem(string side, string trans, int m, int n, int k, ref double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] c, int cOffset, int ldc, ref double[] work, int workOffset, ref int info)
    {
        int start = 0;
        bool left = false;
        int order = 0;
        bool noTranspose = false;
        int i;
        int end = 0;
        int step = 0;
        int rows = 0;
        int columns = 0;
        double saved = 0.0;
        int aShift = -1 - lda + aOffset;
        int tauShift = -1 + tauOffset;
        // Only the first character of side and trans counts; an empty string makes Substring
        // throw.
        side = side.Substring(0, 1);
        trans = trans.Substring(0, 1);
        // info holds the negative position of the first bad argument, from -1 for side to -10 for
        // ldc, and ReportIllegalValue receives its positive value.
        info = 0;
        left = this.matcher.IsSameInitial(side, StringResources.GetString(923160904));
        noTranspose = this.matcher.IsSameInitial(trans, StringResources.GetString(923160896));
        if (left)
        {
            order = m;
        }
        else
        {
            order = n;
        }
        if (!left && !this.matcher.IsSameInitial(side, StringResources.GetString(923160765)))
        {
            info = -1;
        }
        else if (!noTranspose && !this.matcher.IsSameInitial(trans, StringResources.GetString(923160620)))
        {
            info = -2;
        }
        else if (m < 0)
        {
            info = -3;
        }
        else if (n < 0)
        {
            info = -4;
        }
        else if (k < 0 || k > order)
        {
            info = -5;
        }
        else if (lda < Math.Max(1, k))
        {
            info = -7;
        }
        else if (ldc < Math.Max(1, m))
        {
            info = -10;
        }
        if (info != 0)
        {
            this.errorLog.ReportIllegalValue(StringResources.GetString(923159032), -info);
            return;
        }
        // A zero dimension means there is nothing to apply, so C is left untouched.
        if (m == 0 || n == 0 || k == 0)
        {
            return;
        }
        // Left with transpose, or right without it, runs i from 1 to k; the other two cases run
        // from k down to 1.
        if ((left && !noTranspose) || (!left && noTranspose))
        {
            start = 1;
            end = k;
            step = 1;
        }
        else
        {
            start = k;
            end = 1;
            step = -1;
        }
        if (left)
        {
            columns = n;
        }
        else
        {
            rows = m;
        }
        i = start;
        while ((step >= 0) ? (i <= end) : (i >= end))
        {
            if (left)
            {
                // Reflector i touches the first m-k+i rows of C, e.g. m 5 and k 3 give 3, 4 and 5
                // rows for i = 1, 2, 3; the right side does the same with columns.
                rows = m - k + i;
            }
            else
            {
                columns = n - k + i;
            }
            // Entry (i, order-k+i) is set to 1.0 so row i of A, read from column 1 with stride
            // lda, acts as the reflector vector; it is restored after the update.
            saved = a[i + (order - k + i) * lda + aShift];
            a[i + (order - k + i) * lda + aShift] = 1.0;
            this.updater.ApplyUpdate(side, rows, columns, a, i + lda + aShift, lda, tau[i + tauShift], ref c, cOffset, ldc, ref work, workOffset);
            a[i + (order - k + i) * lda + aShift] = saved;
            i = i + step;
        }
    }
}
