/*
 * Checks the sizes of a matrix, a block of right-hand-side columns and a workspace, then runs
 * three stages in a fixed order. FactorBlocks rewrites matrix and tau, ApplyFilter combines them
 * with rhs, and ComputeBlockedUpdate turns rhs into solution. All stages share one work array
 * whose slot work[workOffset] carries a size figure; Solve reads it after each stage and leaves
 * the largest there. The constructors either take the stages ready-made or build them so that they
 * share single instances of the error log, assembler, column solver and buffer pool.
 */
using System;

internal sealed class MeshSolver2
{
    private BandCalc bandCalc;

    private BlockedSolver blockedSolver;

    private Finalizer finalizer;

    private ErrorLog errorLog;

    private BufferPool2 bufferPool;

    public MeshSolver2(BandCalc bandCalc, BlockedSolver blockedSolver, Finalizer finalizer, ErrorLog errorLog, BufferPool2 bufferPool)
    {
        this.bandCalc = bandCalc;
        this.blockedSolver = blockedSolver;
        this.finalizer = finalizer;
        this.errorLog = errorLog;
        this.bufferPool = bufferPool;
    }

    /// <summary>
    /// Each collaborator is created before the objects that take it. One StringMatcher, ErrorLog
    /// and Context serve the whole graph, and the same updater and dispatcher serve both the
    /// decomposition driver and the block solver core.
    /// </summary>
    public MeshSolver2()
    {
        ErrorLog errorLog;
        StringMatcher matcher = new StringMatcher();
        errorLog = new ErrorLog();
        Context context = new Context();
        BufferPool2 bufferPool;
        MatrixUpdater updater;
        Assembler2 assembler;
        ColumnSolver columnSolver;

        MatrixMultiplier multiplier;
        Dispatcher2 dispatcher;

        MagnitudeCalculator magnitude = new MagnitudeCalculator();
        VectorMath4 vectorMath = new VectorMath4();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timer = new TimerSource();
        multiplier = new MatrixMultiplier(matcher, errorLog);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(errorLog);
        updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
        MachineParameters machine = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator estimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machine, reader, estimator);
        dispatcher = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitude, vectorMath, scaler);
        DecompositionDriver driver = new DecompositionDriver(updater, dispatcher, errorLog);
        Builder builder = new Builder(matcher, errorLog);
        GradientCalc gradient = new GradientCalc(matcher, errorLog);
        assembler = new Assembler2(matcher, workspace, builder, gradient);
        TriangularSolver2 triangular = new TriangularSolver2(matcher, errorLog);
        columnSolver = new ColumnSolver(multiplier, triangular, matcher);
        bufferPool = new BufferPool2(arrayPool, timer);
        BandCalc bandCalc = new BandCalc(driver, assembler, columnSolver, errorLog, bufferPool);
        BlockedSolver blockedSolver = new BlockedSolver(new BlockSolverCore(updater, dispatcher, errorLog), assembler, columnSolver, errorLog, bufferPool);
        Balancer balancer = new Balancer(matcher, updater, errorLog);
        Finalizer finalizer = new Finalizer(matcher, bufferPool, assembler, columnSolver, balancer, errorLog);
        this.bandCalc = bandCalc;
        this.blockedSolver = blockedSolver;
        this.finalizer = finalizer;
        this.errorLog = errorLog;
        this.bufferPool = bufferPool;
    }

    /// <summary>
    /// workIndex = workOffset - 1, so work[1 + workIndex] is work[workOffset], the slot where the
    /// size figure is read and written. Passing workLength = -1 asks only for that figure.
    /// </summary>
    public void Solve(int rows, int cols, int rhsCount, ref double[] matrix, int matrixOffset, int matrixStride, ref double[] tau, int tauOffset, ref double[] rhs, int rhsOffset, int rhsStride, ref double[] solution, int solutionOffset, ref double[] work, int workOffset, int workLength, ref int info)
    {
        int workIndex;
        int required;

        bool isQuery;
        int optimalWork;
        isQuery = false;
        optimalWork = 0;
        int blockSize = 0;
        int thirdBlock = 0;
        int firstBlock = 0;
        int secondBlock = 0;
        workIndex = -1 + workOffset;
        info = 0;
        // Three block sizes are resolved, each against a different set of dimensions; -1 fills the
        // dimension slots a query does not use.
        firstBlock = this.bufferPool.ResolveParameter(
            1,
            StringResources.GetString(923160361),
            StringResources.GetString(923160859),
            rows,
            cols,
            -1,
            -1);
        secondBlock = this.bufferPool.ResolveParameter(
            1,
            StringResources.GetString(923160226),
            StringResources.GetString(923160859),
            rows,
            rhsCount,
            -1,
            -1);
        thirdBlock =
            this.bufferPool.ResolveParameter(
                1,
                StringResources.GetString(923160348),
                StringResources.GetString(923160859),
                rows,
                cols,
                rhsCount,
                -1);
        // The largest block size scales the largest dimension: with rows 100, cols 20, rhsCount 3
        // and block sizes 32, 16 and 8, required = 100 * 32 = 3200. The figure is stored before
        // any argument check, so it is written even when the call then fails.
        blockSize = Math.Max(firstBlock, Math.Max(secondBlock, thirdBlock));
        required = Math.Max(rows, Math.Max(cols, rhsCount)) * blockSize;
        work[1 + workIndex] = (double)required;
        isQuery = workLength == -1;
        // Only the first failing check sets info, so several bad arguments yield one code, which
        // is negated when passed to ReportIllegalValue.
        if (rows < 0)
        {
            info =
                -1;
        }
        else if (cols < 0)
        {
            info =
                -2;
        }
        else if (rhsCount < 0)
        {
            info =
                -3;
        }
        else if (matrixStride < Math.Max(1, rows))
        {
            info =
                -5;
        }
        else if (rhsStride < Math.Max(1, rows))
        {
            info =
                -8;
        }
        else
        {
            // The smallest accepted workspace is max(1, rows, cols, rhsCount), 100 in the example
            // above, not the 3200 figure; a query skips this check.
            if (workLength < Math.Max(1, Math.Max(rows, Math.Max(cols, rhsCount))))
            {
                if (!isQuery)
                {
                    info =
                        -11;
                }
            }
        }
        if (info != 0)
        {
            this.errorLog.ReportIllegalValue(
                StringResources.GetString(923159860),
                -info);
            return;
        }

        // A valid query returns here with only the size figure written, before any stage touches
        // matrix, tau, rhs or solution.
        if (isQuery)
        {
            return;
        }

        this.bandCalc.FactorBlocks(
            rows,
            cols,
            ref matrix,
            matrixOffset,
            matrixStride,
            ref tau,
            tauOffset,
            ref work,
            workOffset,
            workLength,
            ref info);
        // The figure each stage leaves in the first work slot is truncated to int and combined
        // with the running maximum, so the final value is the largest of the three.
        optimalWork = (int)work[1 + workIndex];
        // ApplyFilter gets min(rows, cols) as its third size, 20 for a 100 by 20 matrix, and reads
        // tau as FactorBlocks left it, so the stages cannot be reordered.
        this.finalizer.ApplyFilter(
            StringResources.GetString(923160654),
            StringResources.GetString(923160564),
            rows,
            rhsCount,
            Math.Min(rows, cols),
            ref matrix,
            matrixOffset,
            matrixStride,
            tau,
            tauOffset,
            ref rhs,
            rhsOffset,
            rhsStride,
            ref work,
            workOffset,
            workLength,
            ref info);
        optimalWork = Math.Max(optimalWork, Convert.ToInt32(Math.Truncate(work[1 + workIndex])));
        this.blockedSolver.ComputeBlockedUpdate(
            rows,
            rhsCount,
            ref rhs,
            rhsOffset,
            rhsStride,
            ref solution,
            solutionOffset,
            ref work,
            workOffset,
            workLength,
            ref info);
        work[1 + workIndex] = Math.Max(optimalWork, Convert.ToInt32(Math.Truncate(work[1 + workIndex])));
    }

}
