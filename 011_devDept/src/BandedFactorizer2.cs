/*
 * Factors a column-major matrix in place with column pivoting, reading every array through 1-based
 * index arithmetic with offsets. Columns flagged in the pivot array are moved to the front and
 * factored by the block factorizer. The finalizer then applies that result to the columns after
 * them. The remaining columns are factored in blocks by the kernel while enough of them are left,
 * and the tail solver finishes the rest. Each callee writes the workspace length it needs into the
 * first work entry, and the largest of these is returned there at the end.
 */
using System;

internal sealed class BandedFactorizer2
{
    private BandCalc blockFactorizer;
    private TailSolver tailSolver;
    private SolverKernel kernel;
    private Finalizer finalizer;
    private VectorSwapper swapper;
    private ErrorLog errorLog;
    private BufferPool2 parameterPool;
    private VectorMath4 normCalculator;

    public BandedFactorizer2(BandCalc bandCalc, TailSolver tail, SolverKernel solverKernel, Finalizer finalStage, VectorSwapper vectorSwapper, ErrorLog log, BufferPool2 bufferPool, VectorMath4 vectorMath)
    {
        blockFactorizer = bandCalc;
        tailSolver = tail;
        kernel = solverKernel;
        finalizer = finalStage;
        swapper = vectorSwapper;
        errorLog = log;
        parameterPool = bufferPool;
        normCalculator = vectorMath;
    }

    /// <summary>
    /// Builds the whole collaborator graph itself. Single StringMatcher, ErrorLog, Context,
    /// MatrixUpdater, Dispatcher2, BufferPool2, VectorSwapper and VectorMath4 instances are handed
    /// to every object here that takes one, so all stages share them.
    /// </summary>
    public BandedFactorizer2()
    {
        StringMatcher stringMatcher = new StringMatcher();
        ErrorLog log = new ErrorLog();
        Context context = new Context();
        VectorMath4 vectorMath;
        VectorSwapper vectorSwapper;
        MatrixMultiplier multiplier;
        MatrixUpdater updater;
        AdapterFactory adapterFactory;
        Dispatcher2 dispatcher;
        BufferPool2 bufferPool;
        PivotFinder pivotFinder;
        Builder builder;
        Assembler2 assembler;
        ColumnSolver columnSolver;
        MagnitudeCalculator magnitudeCalculator = new MagnitudeCalculator();
        vectorMath = new VectorMath4();
        MatrixColumnScaler columnScaler = new MatrixColumnScaler();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timerSource = new TimerSource();
        vectorSwapper = new VectorSwapper();
        pivotFinder = new PivotFinder();
        multiplier = new MatrixMultiplier(stringMatcher, log);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
        updater = new MatrixUpdater(multiplier, bandMultiplier, stringMatcher);
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        adapterFactory = new AdapterFactory(stringMatcher, pipeline);
        dispatcher = new Dispatcher2(adapterFactory, magnitudeCalculator, vectorMath, columnScaler);
        DecompositionDriver driver = new DecompositionDriver(updater, dispatcher, log);
        builder = new Builder(stringMatcher, log);
        GradientCalc gradientCalc = new GradientCalc(stringMatcher, log);
        assembler = new Assembler2(stringMatcher, workspace, builder, gradientCalc);
        TriangularSolver2 triangularSolver = new TriangularSolver2(stringMatcher, log);
        columnSolver = new ColumnSolver(multiplier, triangularSolver, stringMatcher);
        bufferPool = new BufferPool2(arrayPool, timerSource);
        BandCalc bandCalc = new BandCalc(driver, assembler, columnSolver, log, bufferPool);
        TailSolver tail = new TailSolver(updater, dispatcher, vectorSwapper, pivotFinder, adapterFactory, vectorMath);
        SolverKernel solverKernel = new SolverKernel(builder, multiplier, dispatcher, vectorSwapper, pivotFinder, adapterFactory, vectorMath);
        Balancer balancer = new Balancer(stringMatcher, updater, log);
        Finalizer finalStage = new Finalizer(stringMatcher, bufferPool, assembler, columnSolver, balancer, log);
        blockFactorizer = bandCalc;
        tailSolver = tail;
        kernel = solverKernel;
        finalizer = finalStage;
        swapper = vectorSwapper;
        errorLog = log;
        parameterPool = bufferPool;
        normCalculator = vectorMath;
    }

    /// <summary>
    /// rows and cols give the matrix size and leadingDim its column stride. On entry a nonzero
    /// pivots entry marks a column to move to the front; on return pivots[k] holds the original
    /// number of the column now at position k. info is 0 on success or minus the position of the
    /// first bad argument. A workLength of -1 only asks for the workspace size.
    /// </summary>
    public void ComputeBandedFactor(int rows, int cols, ref double[] matrix, int matrixOffset, int leadingDim, ref int[] pivots, int pivotsOffset, ref double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info)
    {
        int col, fixedCount, workBase, minWork, blockSize, remainingCols, pivotsBase, minDim, fixedRank, matrixBase, crossover, remainingRows, remainingMin;
        bool queryOnly = false;
        int blockWidth, optimalWork, requiredWork, minBlock, blockLimit, tauBase;
        int factored = 0;

        minWork = 0;
        col = 0;
        blockWidth = 0;
        optimalWork = 0;
        minDim = 0;
        requiredWork = 0;
        fixedRank = 0;
        blockSize = 0;
        minBlock = 0;
        fixedCount = 0;
        crossover = 0;
        remainingRows = 0;
        remainingMin = 0;
        remainingCols = 0;
        blockLimit = 0;

        // With these bases, 1-based element (i, j) sits at i + j*leadingDim + matrixBase, and
        // entry k of each other array at k plus its base. For matrixOffset 0 and leadingDim 5,
        // element (1,1) maps to 1 + 5 - 1 - 5 = 0.
        matrixBase = -1 - leadingDim + matrixOffset;
        pivotsBase = -1 + pivotsOffset;
        tauBase = -1 + tauOffset;
        workBase = -1 + workOffset;
        info = 0;
        queryOnly = workLength == -1;
        // Only the first failing check sets info, so a negative rows value hides a bad cols value.
        if (rows < 0)
        {
            info = -1;
        }
        else if (cols < 0)
        {
            info = -2;
        }
        else if (leadingDim < System.Math.Max(1, rows))
        {
            info = -4;
        }

        if (info == 0)
        {
            minDim = System.Math.Min(rows, cols);
            if (minDim == 0)
            {
                minWork = 1;
                optimalWork = 1;
            }
            else
            {
                // Example: cols = 10 with a block size of 32 gives minWork 31 and optimalWork 20 +
                // 11*32 = 372.
                minWork = 3 * cols + 1;
                blockSize = parameterPool.ResolveParameter(1, StringResources.GetString(923160361), StringResources.GetString(923160859), rows, cols, -1, -1);
                optimalWork = 2 * cols + (cols + 1) * blockSize;
            }

            // The optimal size is stored before the length check, so both a query and a call
            // rejected for a short workspace still receive it.
            work[1 + workBase] = optimalWork;
            if (workLength < minWork && !queryOnly)
            {
                info = -8;
            }
        }

        if (info != 0)
        {
            // -info is the positive argument position handed to the error log.
            errorLog.ReportIllegalValue(StringResources.GetString(923160161), -info);
            return;
        }
        if (queryOnly)
        {
            return;
        }

        if (minDim == 0)
        {
            return;
        }

        // fixedCount is the next front position to fill. Trace with cols = 3 and pivots 0, 1, 0:
        // column 1 sets its entry to 1. Column 2 is flagged, so it is swapped with column 1, entry
        // 2 takes the old entry 1 (which is 1), and entry 1 becomes 2. Column 3 sets entry 3.
        // Pivots end as 2, 1, 3, and fixedCount as 2.
        fixedCount = 1;
        col = 1;
        for (; col <= cols; col++)
        {
            if (pivots[col + pivotsBase] != 0)
            {
                if (col != fixedCount)
                {
                    swapper.SwapVectors(rows, ref matrix, 1 + col * leadingDim + matrixBase, 1, ref matrix, 1 + fixedCount * leadingDim + matrixBase, 1);
                    pivots[col + pivotsBase] = pivots[fixedCount + pivotsBase];
                    pivots[fixedCount + pivotsBase] = col;
                }
                else
                {
                    pivots[col + pivotsBase] = col;
                }

                fixedCount++;
            }
            else
            {
                pivots[col + pivotsBase] = col;
            }
        }

        // The loop leaves fixedCount one past the last front column, so this turns it into the
        // count of flagged columns.
        fixedCount--;
        if (fixedCount > 0)
        {
            fixedRank = System.Math.Min(rows, fixedCount);
            blockFactorizer.FactorBlocks(rows, fixedRank, ref matrix, matrixOffset, leadingDim, ref tau, tauOffset, ref work, workOffset, workLength, ref info);
            // Each callee reports its workspace need in the first work entry, so it is read back
            // right after the call and kept if it is larger.
            minWork = System.Math.Max(minWork, System.Convert.ToInt32(System.Math.Truncate(work[1 + workBase])));
            if (fixedRank < cols)
            {
                // The matrix array is passed both as the factored part and as the target, whose
                // offset points at column fixedRank + 1. The later cols - fixedRank columns are
                // therefore updated in place from the first fixedRank columns and tau.
                finalizer.ApplyFilter(StringResources.GetString(923160654), StringResources.GetString(923160564), rows, cols - fixedRank, fixedRank, ref matrix, matrixOffset, leadingDim, tau, tauOffset, ref matrix, 1 + (fixedRank + 1) * leadingDim + matrixBase, leadingDim, ref work, workOffset, workLength, ref info);
                minWork = System.Math.Max(minWork, System.Convert.ToInt32(System.Math.Truncate(work[1 + workBase])));
            }
        }

        // The pivoted part runs only while free columns remain within the first minDim positions,
        // and it works on the submatrix starting at row and column fixedCount + 1.
        if (fixedCount < minDim)
        {
            remainingRows = rows - fixedCount;
            remainingCols = cols - fixedCount;
            remainingMin = minDim - fixedCount;
            // ResolveParameter results for selectors 1, 3 and 2 are used as the block size, the
            // crossover point and the smallest accepted block, each sized for the remaining
            // submatrix.
            blockSize = parameterPool.ResolveParameter(1, StringResources.GetString(923160361), StringResources.GetString(923160859), remainingRows, remainingCols, -1, -1);
            minBlock = 2;
            crossover = 0;
            if (blockSize > 1 && blockSize < remainingMin)
            {
                crossover = System.Math.Max(0, parameterPool.ResolveParameter(3, StringResources.GetString(923160361), StringResources.GetString(923160859), remainingRows, remainingCols, -1, -1));
                if (crossover < remainingMin)
                {
                    requiredWork = 2 * remainingCols + (remainingCols + 1) * blockSize;
                    minWork = System.Math.Max(minWork, requiredWork);
                    if (workLength < requiredWork)
                    {
                        // A short workspace shrinks the block to fit: remainingCols = 10 and
                        // workLength = 100 give (100 - 20) / 11 = 7. If that falls below minBlock,
                        // the blocked loop below is skipped.
                        blockSize = (workLength - 2 * remainingCols) / (remainingCols + 1);
                        minBlock = System.Math.Max(2, parameterPool.ResolveParameter(2, StringResources.GetString(923160361), StringResources.GetString(923160859), remainingRows, remainingCols, -1, -1));
                    }
                }
            }

            col = fixedCount + 1;
            for (; col <= cols; col++)
            {
                // work[col] and work[cols + col] both get the norm of column col over rows
                // fixedCount + 1 to rows. The two copies go to the kernel and the tail solver as
                // separate regions.
                work[col + workBase] = normCalculator.ComputeNorm(remainingRows, matrix, fixedCount + 1 + col * leadingDim + matrixBase, 1);
                work[cols + col + workBase] = work[col + workBase];
            }

            if (blockSize >= minBlock && blockSize < remainingMin && crossover < remainingMin)
            {
                col = fixedCount + 1;
                // Blocks stop at column minDim - crossover, which leaves the last crossover
                // columns to the tail solver. Example: with fixedCount 0, minDim 100, crossover 20
                // and block size 32, blocks start at 1, 33 and 65 (the last one 16 wide) if each
                // call completes its width, and col ends at 81.
                blockLimit = minDim - crossover;
                while (true)
                {
                    if (col <= blockLimit)
                    {
                        blockWidth = System.Math.Min(blockSize, blockLimit - col + 1);
                        // The kernel reports in factored how many columns it completed, and col
                        // advances by that count rather than by blockWidth. The work layout is:
                        // norms at col, second copies at cols + col, a blockWidth-long area at
                        // 2*cols + 1, and the rest from 2*cols + blockWidth + 1 with row stride
                        // cols - col + 1.
                        kernel.UpdateDecomposition(rows, cols - col + 1, col - 1, blockWidth, ref factored, ref matrix, 1 + col * leadingDim + matrixBase, leadingDim, ref pivots, col + pivotsBase, ref tau, col + tauBase, ref work, col + workBase, ref work, cols + col + workBase, ref work, 2 * cols + 1 + workBase, ref work, 2 * cols + blockWidth + 1 + workBase, cols - col + 1);
                        col += factored;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                col = fixedCount + 1;
            }

            if (col <= minDim)
            {
                tailSolver.FactorWithPivoting(rows, cols - col + 1, col - 1, ref matrix, 1 + col * leadingDim + matrixBase, leadingDim, ref pivots, col + pivotsBase, ref tau, col + tauBase, ref work, col + workBase, ref work, cols + col + workBase, ref work, 2 * cols + 1 + workBase);
            }
        }

        // The final workspace figure is the largest need seen from any stage, and it replaces
        // whatever the callees left in the first entry.
        work[1 + workBase] = minWork;
    }
}
