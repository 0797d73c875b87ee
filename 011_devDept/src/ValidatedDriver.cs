/// <summary>
/// Checks the arguments of a square solve and reports the first bad one by its negated position: n
/// 1, rhsCount 2, lda 4, ldb 7, with offsets not counted. Otherwise factorizer.yyy processes the
/// n-by-n A with pivots. solver.usw updates B's rhsCount columns only if info is still 0, so a
/// nonzero info from yyy is returned as it is.
/// </summary>
internal sealed class ValidatedDriver
{
    private bwo factorizer;
    private bft solver;
    private ErrorLog errorLog;
    public ValidatedDriver(bwo factorizerValue, bft solverValue, ErrorLog errorLogValue)
    {
        factorizer = factorizerValue;
        solver = solverValue;
        errorLog = errorLogValue;
    }
    /// <summary>
    /// The factorizer and the solver get the same bcd state, SplitHelper and ErrorLog.
    /// </summary>
    public ValidatedDriver()
    {
        StringMatcher matcher = new StringMatcher();
        ErrorLog log = new ErrorLog();
        Context context = new Context();
        bcd sharedState = new bcd();
        SplitHelper splitHelper = new SplitHelper(matcher, log);
        factorizer = new bwo(new Builder(matcher, log), new BandedFactorizer(new AdapterFactory(matcher, new Pipeline(context, new MachineParameters(context), new ArrayReader(context), new LevelEstimator(context))), new PivotFinder(), new BandMatrixMultiplier(log), new MatrixColumnScaler(), new VectorSwapper(), log), sharedState, splitHelper, log, new BufferPool2(new ArrayPool(), new TimerSource()));
        solver = new bft(matcher, sharedState, splitHelper, log);
        errorLog = log;
    }
    public void ExecuteChecked(int n, int rhsCount, ref double[] a, int aOffset, int lda, ref int[] pivots, int pivotOffset, ref double[] b, int bOffset, int ldb, ref int info)
    {
        info = 0;
        if (n < 0)
        {
            info = -1;
        }
        else
        {
            if (rhsCount < 0)
            {
                info = -2;
            }
            else
            {
                // lda and ldb must be at least max(1, n), so even n 0 needs leading dimensions of
                // 1.
                if (lda < System.Math.Max(1, n))
                {
                    info = -4;
                }
                else
                {
                    if (ldb < System.Math.Max(1, n))
                    {
                        info = -7;
                    }
                }
            }
        }
        if (info != 0)
        {
            this.errorLog.ReportIllegalValue(StringResources.GetString(923160011), -info);
            return;
        }
        this.factorizer.yyy(n, n, ref a, aOffset, lda, ref pivots, pivotOffset, ref info);
        if (info == 0)
        {
            this.solver.usw(StringResources.GetString(923160699), n, rhsCount, a, aOffset, lda, pivots, pivotOffset, ref b, bOffset, ldb, ref info);
        }
    }
}
