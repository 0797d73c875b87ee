/// <summary>
/// Applies a run of elementary reflectors, each stored as a column of a with its scalar in tau, to
/// matrix c from the left or right, plain or transposed. ApplyHouseholder validates the arguments,
/// chooses the order of the reflectors and passes each one to MatrixUpdater.ApplyUpdate, which
/// updates the affected block of c using work as scratch.
/// </summary>
internal sealed class Balancer
{
    private StringMatcher matcher;
    private MatrixUpdater updater;
    private ErrorLog errorLog;
    public Balancer(StringMatcher matcher, MatrixUpdater updater, ErrorLog errorLog)
    {
        this.matcher = matcher;
        this.updater = updater;
        this.errorLog = errorLog;
    }
    public Balancer()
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
    public void ApplyHouseholder(string side, string trans, int rows, int cols, int count, ref double[] a, int aStart, int lda, double[] tau, int tauStart, ref double[] c, int cStart, int ldc, ref double[] work, int workStart, ref int info)
    {
        bool left = false;
        bool transFlag = false;
        int q;
        q = 0;
        int last = 0;
        int order = 0;
        int first = 0;
        int mi = 0;
        int step = 0;
        int ni = 0;
        int ic = 0;
        int jc = 0;
        double saved = 0.0;
        // These offsets give 1-based column-major access: a(i, j) is a[i + j*lda + aOffset], which
        // comes to aStart for i = j = 1, and c is addressed the same way with ldc.
        int aOffset = -1 - lda + aStart;
        int tauOffset = -1 + tauStart;
        int cOffset = -1 - ldc + cStart;
        side = side.Substring(0, 1);
        trans = trans.Substring(0, 1);
        info = 0;
        left = this.matcher.IsSameInitial(side, StringResources.GetString(923160904));
        transFlag = this.matcher.IsSameInitial(trans, StringResources.GetString(923160896));
        if (left)
        {
            order = rows;
        }
        else
        {
            order = cols;
        }
        if (!left && !this.matcher.IsSameInitial(side, StringResources.GetString(923160765)))
        {
            info = -1;
        }
        else if (!transFlag && !this.matcher.IsSameInitial(trans, StringResources.GetString(923160620)))
        {
            info = -2;
        }
        else if (rows < 0)
        {
            info = -3;
        }
        else if (cols < 0)
        {
            info = -4;
        }
        else if (count < 0 || count > order)
        {
            info = -5;
        }
        else if (lda < global::System.Math.Max(1, order))
        {
            info = -7;
        }
        else if (ldc < global::System.Math.Max(1, rows))
        {
            info = -10;
        }
        // A nonzero info is the negated position of the first bad argument; the log receives it as
        // a positive number and c is left untouched.
        if (info != 0)
        {
            this.errorLog.ReportIllegalValue(StringResources.GetString(923159071), -info);
            return;
        }
        if (rows == 0 || cols == 0 || count == 0)
        {
            return;
        }
        // Reflectors are taken first to last when applying from the left untransposed or from the
        // right transposed, and last to first in the other two cases.
        if ((left && !transFlag) || (!left && transFlag))
        {
            first = 1;
            last = count;
            step = 1;
        }
        else
        {
            first = count;
            last = 1;
            step = -1;
        }
        if (left)
        {
            ni = cols;
            jc = 1;
        }
        else
        {
            mi = rows;
            ic = 1;
        }
        q = first;
        while ((step >= 0) ? (q <= last) : (q >= last))
        {
            // From the left, reflector q acts on rows q through rows of c across all columns; for
            // rows = 5 and q = 2 that is 4 rows starting at row 2. From the right it acts on
            // columns q through cols instead.
            if (left)
            {
                mi = rows - q + 1;
                ic = q;
            }
            else
            {
                ni = cols - q + 1;
                jc = q;
            }
            // The reflector's leading entry must read as 1, but that diagonal slot of a holds
            // other data, so it is swapped out for the call and restored right after.
            saved = a[q + q * lda + aOffset];
            a[q + q * lda + aOffset] = 1.0;
            this.updater.ApplyUpdate(side, mi, ni, a, q + q * lda + aOffset, 1, tau[q + tauOffset], ref c, ic + jc * ldc + cOffset, ldc, ref work, workStart);
            a[q + q * lda + aOffset] = saved;
            q += step;
        }
    }
}
