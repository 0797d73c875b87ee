/// <summary>
/// Runs a three-stage sequence on column-major arrays that are addressed through base offsets and
/// 1-based indices. Compute first records the optimal workspace size and checks its arguments, and
/// it stops there for a workspace query. Otherwise it calls ComputeBlockedUpdate on A and tau,
/// MultiplyBlocked on part of A and C, and FactorBlocks on C and T. All three stages share one work
/// array.
/// </summary>
internal sealed class SolverDriver
{
    private BandCalc bandCalc;
    private BlockedSolver blockedSolver;
    private FinishStep finishStep;
    private ErrorLog errorLog;
    private BufferPool2 bufferPool;
    public SolverDriver(BandCalc bandCalcValue, BlockedSolver blockedSolverValue, FinishStep finishStepValue, ErrorLog errorLogValue, BufferPool2 bufferPoolValue)
    {
        this.bandCalc = bandCalcValue;
        this.blockedSolver = blockedSolverValue;
        this.finishStep = finishStepValue;
        this.errorLog = errorLogValue;
        this.bufferPool = bufferPoolValue;
    }
    /// <summary>
    /// One ErrorLog, BufferPool2, assembler and column solver are handed to all three stages, so
    /// every stage reports to the same log.
    /// </summary>
    public SolverDriver()
    {
        StringMatcher matcher = new StringMatcher();
        ErrorLog log = new ErrorLog();
        Context context = new Context();
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
        MatrixUpdater updater = new MatrixUpdater(multiplier, new BandMatrixMultiplier(log), matcher);
        Pipeline pipeline = new Pipeline(context, new MachineParameters(context), new ArrayReader(context), new LevelEstimator(context));
        Dispatcher2 dispatcher = new Dispatcher2(new AdapterFactory(matcher, pipeline), new MagnitudeCalculator(), new VectorMath4(), new MatrixColumnScaler());
        DecompositionDriver decomposition = new DecompositionDriver(updater, dispatcher, log);
        Assembler2 assembler = new Assembler2(matcher, new WorkspaceBuffer(), new Builder(matcher, log), new GradientCalc(matcher, log));
        ColumnSolver columnSolver = new ColumnSolver(multiplier, new TriangularSolver2(matcher, log), matcher);
        BufferPool2 pool = new BufferPool2(new ArrayPool(), new TimerSource());
        this.bandCalc = new BandCalc(decomposition, assembler, columnSolver, log, pool);
        this.blockedSolver = new BlockedSolver(new BlockSolverCore(updater, dispatcher, log), assembler, columnSolver, log, pool);
        this.finishStep = new FinishStep(matcher, pool, assembler, columnSolver, new TriangularSolverDriver(matcher, updater, log), log);
        this.errorLog = log;
        this.bufferPool = pool;
    }
    public void Compute(int m, int n, int k, ref double[] a, int aOffset, int lda, ref double[] tau, int tauOffset, ref double[] c, int cOffset, int ldc, ref double[] t, int tOffset, ref double[] work, int workOffset, int lwork, ref int info)
    {
        int workBase;
        int maxWork;
        bool isQuery = false;
        maxWork = 0;
        int optimalSize = 0;
        int blockSize = 0;
        int blockSizeN = 0;
        int blockSizeMN = 0;
        // Element (i, j) of A sits at i + j*lda + aBase, which equals aOffset + (i-1) + (j-1)*lda;
        // likewise work[1 + workBase] is work[workOffset].
        int aBase = -1 - lda + aOffset;
        workBase = -1 + workOffset;
        info = 0;
        // The block size is the largest of three values the pool resolves for these dimensions.
        // The optimal workspace is that block size times the largest of m, n and k, so block 32
        // with m 100 gives 3200. This value is stored before validation, so a query still reports
        // it.
        int blockSizeM = this.bufferPool.ResolveParameter(1, StringResources.GetString(923160226), StringResources.GetString(923160859), m, k, -1, -1);
        blockSizeN = this.bufferPool.ResolveParameter(1, StringResources.GetString(923160361), StringResources.GetString(923160859), n, k, -1, -1);
        blockSizeMN = this.bufferPool.ResolveParameter(1, StringResources.GetString(923160213), StringResources.GetString(923160859), m, k, n, -1);
        blockSize = System.Math.Max(blockSizeM, System.Math.Max(blockSizeN, blockSizeMN));
        optimalSize = System.Math.Max(k, System.Math.Max(m, n)) * blockSize;
        work[1 + workBase] = optimalSize;
        isQuery = lwork == -1;
        // Codes are the negated position of the first bad argument, counting only m, n, k, a, lda,
        // tau, c, ldc, t, work and lwork, so -5 means lda; the lwork minimum does not apply when
        // lwork is -1.
        if (m < 0)
        {
            info = -1;
        }
        else
        {
            if (n < 0)
            {
                info = -2;
            }
            else
            {
                if (k < 0)
                {
                    info = -3;
                }
                else
                {
                    if (lda < System.Math.Max(1, m))
                    {
                        info = -5;
                    }
                    else
                    {
                        if (ldc < System.Math.Max(1, n))
                        {
                            info = -8;
                        }
                        else
                        {
                            if (lwork < System.Math.Max(1, System.Math.Max(m, System.Math.Max(n, k))) && (!isQuery))
                            {
                                info = -11;
                            }
                        }
                    }
                }
            }
        }
        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923159847), -info);
            return;
        }

        if (isQuery)
        {
            return;
        }

        this.blockedSolver.ComputeBlockedUpdate(m, k, ref a, aOffset, lda, ref tau, tauOffset, ref work, workOffset, lwork, ref info);
        // Each stage overwrites work's first element with its own figure, so the driver keeps the
        // running maximum and writes it back at the end.
        maxWork = (int)work[1 + workBase];
        // The offset points MultiplyBlocked at row max(1, m-k+1), column 1 of A: with m 5 and k 3
        // that is row 3, flat index aOffset + 2.
        this.finishStep.MultiplyBlocked(StringResources.GetString(923160509), StringResources.GetString(923160564), n, k, System.Math.Min(m, k), ref a, System.Math.Max(1, m - k + 1) + lda + aBase, lda, tau, tauOffset, ref c, cOffset, ldc, ref work, workOffset, lwork, ref info);
        maxWork = System.Math.Max(maxWork, System.Convert.ToInt32(System.Math.Truncate(work[1 + workBase])));
        this.bandCalc.FactorBlocks(n, k, ref c, cOffset, ldc, ref t, tOffset, ref work, workOffset, lwork, ref info);
        work[1 + workBase] = System.Math.Max(maxWork, System.Convert.ToInt32(System.Math.Truncate(work[1 + workBase])));
    }
}
