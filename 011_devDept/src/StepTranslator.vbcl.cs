using System;

/// <summary>
/// Takes a square matrix held column-wise in d and rebuilds it from its stored factors.
/// BandSweeper.ApplyPairSweep processes the matrix first. Columns are then finished from last to
/// first, either one at a time through MultiplyMatrices-free vector updates or in blocks through
/// MultiplyMatrices and SplitHelper.SolveTriangular. Column swaps driven by the pivot array come
/// last. The workspace qraux holds copied column entries, and its first slot reports the workspace
/// size. Block sizes come from the shared parameter pool.
/// </summary>
internal sealed class BandedFactorizer3
{
    /// <summary>
    /// Supplies parameter 1, the preferred block width, and parameter 2, the smallest block worth
    /// using.
    /// </summary>
    private BufferPool2 parameterPool;
    private Builder matrixBuilder;
    private MatrixMultiplier multiplier;
    private VectorSwapper swapper;
    private SplitHelper splitHelper;
    private BandSweeper sweeper;
    private ErrorLog errorLog;
    public BandedFactorizer3(BufferPool2 ast4AdmHnd, Builder ast4VerHnd, MatrixMultiplier ast4UtiHnd, VectorSwapper ast3maz2, SplitHelper ast4SfaHnd, BandSweeper ast3makHnd, ErrorLog CErrorHndHelper)
    {
        parameterPool = ast4AdmHnd;
        matrixBuilder = ast4VerHnd;
        multiplier = ast4UtiHnd;
        swapper = ast3maz2;
        splitHelper = ast4SfaHnd;
        sweeper = ast3makHnd;
        errorLog = CErrorHndHelper;
    }

    /// <summary>
    /// Builds the whole helper graph, so one StringMatcher and one ErrorLog are shared by every
    /// helper created here.
    /// </summary>
    public BandedFactorizer3()
    {
        ErrorLog chanErrorHndHelper;
        BufferPool2 ast4AdmHnd = new BufferPool2(new ArrayPool(), new TimerSource());
        StringMatcher ast70BlasTranslator = new StringMatcher();
        chanErrorHndHelper = new ErrorLog();
        Builder ast4VerHnd = new Builder(ast70BlasTranslator, chanErrorHndHelper);
        MatrixMultiplier ast4UtiHnd = new MatrixMultiplier(ast70BlasTranslator, chanErrorHndHelper);
        VectorSwapper ast3maz = new VectorSwapper();
        SplitHelper ast4SfaHnd = new SplitHelper(ast70BlasTranslator, chanErrorHndHelper);
        GradientCalc ast4FacHnd = new GradientCalc(ast70BlasTranslator, chanErrorHndHelper);
        TriangularSolver2 ast4SfxHnd = new TriangularSolver2(ast70BlasTranslator, chanErrorHndHelper);
        TriangularInverter ast3maf7 = new TriangularInverter(ast70BlasTranslator, new MatrixColumnScaler(), ast4SfxHnd, chanErrorHndHelper);
        BandSweeper ast3makHnd = new BandSweeper(ast70BlasTranslator, ast4AdmHnd, ast4FacHnd, ast4SfaHnd, ast3maf7, chanErrorHndHelper);
        parameterPool = ast4AdmHnd;
        matrixBuilder = ast4VerHnd;
        multiplier = ast4UtiHnd;
        swapper = ast3maz;
        splitHelper = ast4SfaHnd;
        sweeper = ast3makHnd;
        errorLog = chanErrorHndHelper;
    }

    /// <summary>
    /// Indices are 1-based and shifted by per-array offsets. The matrix starts at e with leading
    /// dimension tau, the pivots start at work, and the workspace starts at jpiv with length
    /// ldwork. ldwork == -1 only asks for the workspace size. Negative info names the first bad
    /// argument, and positive info comes from the sweeper.
    /// </summary>
    public void Factor(int n, ref double[] d, int e, int tau, int[] jpvt, int work, ref double[] qraux, int jpiv, int ldwork, ref int info)
    {
        int jmaxval = 0;
        int kmaxval = 0;
        int num = 0;
        int nb = 0;
        int num4 = 0;
        int maxJ = 0;
        int j3 = 0;
        int num5 = 0;
        int num6 = 0;
        int num7 = 0;
        int num8 = 0;
        int num9 = 0;
        int num10 = 0;
        int num11 = 0;
        int num12 = 0;
        int num13 = 0;
        bool qUICK = false;
        // Element (i,j) is at d[i + j*tau + num7]; with e=1 and tau=3, (1,1) maps to 1+3-4 = 0.
        num7 = -1 - tau + e;
        num10 = -1 + work;
        num9 = -1 + jpiv;
        info = 0;
        // The suggested workspace n*num11 is stored before validation, so a size query still
        // receives it.
        num11 = parameterPool.ResolveParameter(1, StringResources.GetString(923159946), StringResources.GetString(923160859), n, -1, -1, -1);
        num6 = n * num11;
        qraux[1 + num9] = num6;
        qUICK = ldwork == -1;
        if (n < 0)
        {
            info = -1;
        }
        else if (tau < Math.Max(1, n))
        {
            info = -3;
        }
        else if (ldwork < Math.Max(1, n) && !qUICK)
        {
            info = -6;
        }
        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923159946), -info);
            return;
        }
        if (qUICK)
        {
            return;
        }
        if (n == 0)
        {
            return;
        }
        // The columns below are rebuilt only if the sweep succeeds; a positive info returns at
        // once.
        sweeper.ApplyPairSweep(StringResources.GetString(923160591), StringResources.GetString(923160579), n, ref d, e, tau, ref info);
        if (info > 0)
        {
            return;
        }
        num8 = 2;
        num5 = n;
        // Blocking needs n*num11 workspace. If ldwork is smaller, the width shrinks to ldwork/n:
        // with n=100, num11=32 and ldwork=1000, the width becomes 10, and the minimum width comes
        // from parameter 2, at least 2.
        if (num11 > 1 && num11 < n)
        {
            num4 = Math.Max(num5 * num11, 1);
            if (ldwork < num4)
            {
                num11 = ldwork / num5;
                num8 = Math.Max(2, parameterPool.ResolveParameter(2, StringResources.GetString(923159946), StringResources.GetString(923160859), n, -1, -1, -1));
            }
        }
        else
        {
            num4 = n;
        }
        // Unblocked path: each column copies its entries below the diagonal into qraux and zeroes
        // them, then updates from the already finished columns to its right with coefficients -1.0
        // and 1.0. Right-to-left order is needed so those columns are complete.
        if (num11 < num8 || num11 >= n)
        {
            for (kmaxval = n; kmaxval >= 1; kmaxval += -1)
            {
                num12 = kmaxval * tau + num7;
                for (jmaxval = kmaxval + 1; jmaxval <= n; jmaxval++)
                {
                    qraux[jmaxval + num9] = d[jmaxval + num12];
                    d[jmaxval + num12] = 0.0;
                }
                if (kmaxval < n)
                {
                    multiplier.Multiply(StringResources.GetString(923160699), n, n - kmaxval, -1.0, d, 1 + (kmaxval + 1) * tau + num7, tau, qraux, kmaxval + 1 + num9, 1, 1.0, ref d, 1 + kmaxval * tau + num7, 1);
                }
            }
        }
        else
        {
            // Start of the last block. With n=10 and num11=4, blocks start at 9, 5 and 1; num11 is
            // at least 2 here, so the loop runs while nb >= 1.
            nb = (n - 1) / num11 * num11 + 1;
            while (-num11 >= 0 ? nb <= 1 : nb >= 1)
            {
                // The last block may be narrower: with nb=9 and n=10 it is 2 columns wide.
                num = Math.Min(num11, n - nb + 1);
                for (j3 = nb; j3 <= nb + num - 1; j3++)
                {
                    num13 = j3 * tau + num7;
                    for (jmaxval = j3 + 1; jmaxval <= n; jmaxval++)
                    {
                        // The copied entries form a block in qraux with column stride num5 (n),
                        // one column per block column j3 - nb.
                        qraux[jmaxval + (j3 - nb) * num5 + num9] = d[jmaxval + num13];
                        d[jmaxval + num13] = 0.0;
                    }
                }
                // Only blocks with columns to their right take the trailing update, and the update
                // comes before the triangular solve.
                if (nb + num <= n)
                {
                    matrixBuilder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160699), n, num, n - nb - num + 1, -1.0, d, 1 + (nb + num) * tau + num7, tau, qraux, nb + num + num9, num5, 1.0, ref d, 1 + nb * tau + num7, tau);
                }
                splitHelper.SolveTriangular(StringResources.GetString(923160509), StringResources.GetString(923160643), StringResources.GetString(923160699), StringResources.GetString(923160631), n, num, 1.0, qraux, nb + num9, num5, ref d, 1 + nb * tau + num7, tau);
                nb += -num11;
            }
        }
        // The pivot swaps run from n-1 down to 1; running them in another order gives a different
        // column arrangement when swaps share a column.
        kmaxval = n - 1;
        for (; kmaxval >= 1; kmaxval += -1)
        {
            maxJ = jpvt[kmaxval + num10];
            if (maxJ != kmaxval)
            {
                swapper.SwapVectors(n, ref d, 1 + kmaxval * tau + num7, 1, ref d, 1 + maxJ * tau + num7, 1);
            }
        }
        // Reports num4, the size computed from the block width before any shrinking, or n when
        // blocking was not used.
        qraux[1 + num9] = num4;
    }
}
