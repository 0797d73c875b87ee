/*
 * Reduces a column-major matrix, stored 1-based through offset bases, to bidiagonal form in blocks
 * of columns, writing the diagonal and off-diagonal into separate arrays and the scalar factors
 * into tauQ and tauP. The default constructor builds and shares one error log, matcher, context,
 * dispatcher and multiplier across all collaborators. SolveBlocked checks arguments, asks the
 * buffer pool for a block size and crossover point, then alternates panel reduction with two
 * trailing updates per block. It finishes the remaining columns with the unblocked reduction.
 * OptionFlags holds fixed bit values and one combination of them.
 */
using System;

internal sealed class ReaderOptions
{
    public int Limit = 100;
}
internal sealed class SylvesterSolver
{
    private BidiagonalReduction unblockedSolver;

    private Builder builder;

    private PanelSolver panelSolver;

    private ErrorLog errorLog;

    private BufferPool2 bufferPool;

    /// <summary>
    /// Takes every collaborator ready-made, so tests or callers can share instances; no null checks
    /// are made.
    /// </summary>
    public SylvesterSolver(BidiagonalReduction unblockedSolver, Builder builder, PanelSolver panelSolver, ErrorLog errorLog, BufferPool2 bufferPool)
    {
        this.unblockedSolver = unblockedSolver;
        this.builder = builder;
        this.panelSolver = panelSolver;
        this.errorLog = errorLog;
        this.bufferPool = bufferPool;
    }

    public SylvesterSolver()
    {
        ErrorLog errorLog;
        StringMatcher matcher = new StringMatcher();
        errorLog = new ErrorLog();
        Context context = new Context();
        MatrixColumnScaler scaler;
        Dispatcher2 dispatcher;
        MagnitudeCalculator magnitude = new MagnitudeCalculator();
        VectorMath4 vectorMath = new VectorMath4();
        scaler = new MatrixColumnScaler();
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timer = new TimerSource();
        // Both multipliers report through the same error log that SolveBlocked uses for argument
        // errors.
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, errorLog);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(errorLog);
        MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        dispatcher = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitude, vectorMath, scaler);
        BidiagonalReduction unblocked = new BidiagonalReduction(updater, dispatcher, errorLog);
        Builder builder = new Builder(matcher, errorLog);
        PanelSolver panel = new PanelSolver(multiplier, dispatcher, scaler);
        BufferPool2 bufferPool = new BufferPool2(arrayPool, timer);
        this.unblockedSolver = unblocked;
        this.builder = builder;
        this.panelSolver = panel;
        this.errorLog = errorLog;
        this.bufferPool = bufferPool;
    }

    public void SolveBlocked(int rows, int cols, ref double[] matrix, int matrixOffset, int leadingDim, ref double[] diagonal, int diagonalOffset, ref double[] offDiagonal, int offDiagonalOffset, ref double[] tauQ, int tauQOffset, ref double[] tauP, int tauPOffset, ref double[] work, int workOffset, int workLength, ref int info)
    {
        int innerInfo = 0;
        // Subtracting 1 and leadingDim lets 1-based (r,c) map to r + c*leadingDim + matrixBase, so
        // (1,1) lands on matrixOffset.
        int matrixBase = -1 - leadingDim + matrixOffset;
        int diagonalBase = -1 + diagonalOffset;
        int offDiagonalBase = -1 + offDiagonalOffset;
        int tauQBase = -1 + tauQOffset;
        int tauPBase = -1 + tauPOffset;
        int workBase = -1 + workOffset;
        info = 0;
        // Parameter 1 is read as the preferred block size and clamped to at least 1.
        int blockSize = Math.Max(1, this.bufferPool.ResolveParameter(1, StringResources.GetString(923160497), StringResources.GetString(923160859), rows, cols, -1, -1));
        int optimalWork = (rows + cols) * blockSize;
        // The optimal size is stored before validation, so a workLength of -1 query gets it back
        // in work[1].
        work[1 + workBase] = Convert.ToDouble(optimalWork);
        bool isQuery = workLength == -1;
        // Each error code is the negated position of the offending argument, and the positive
        // value is passed to ReportIllegalValue.
        if (rows < 0)
        {
            info = -1;
        }
        else if (cols < 0)
        {
            info = -2;
        }
        else if (leadingDim < Math.Max(1, rows))
        {
            info = -4;
        }
        else if (workLength < Math.Max(1, Math.Max(rows, cols)) && !isQuery)
        {
            info = -10;
        }
        if (info < 0)
        {
            this.errorLog.ReportIllegalValue(StringResources.GetString(923160497), -info);
            return;
        }
        if (isQuery)
        {
            return;
        }
        int minDim = Math.Min(rows, cols);
        // An empty matrix needs no work, so the minimum workspace of 1 is reported.
        if (minDim == 0)
        {
            work[1 + workBase] = 1.0D;
            return;
        }
        double workspace = Math.Max(rows, cols);
        int rowsX = rows;
        int rowsY = cols;
        int crossover;
        // Blocking only pays when blocks are narrower than minDim; otherwise crossover equals
        // minDim and the loop below never runs.
        if (blockSize > 1 && blockSize < minDim)
        {
            crossover = Math.Max(blockSize, this.bufferPool.ResolveParameter(3, StringResources.GetString(923160497), StringResources.GetString(923160859), rows, cols, -1, -1));
            if (crossover < minDim)
            {
                workspace = (rows + cols) * blockSize;
                if (workLength < workspace)
                {
                    int minBlockSize = this.bufferPool.ResolveParameter(2, StringResources.GetString(923160497), StringResources.GetString(923160859), rows, cols, -1, -1);
                    // Shrinks the block to fit the given workspace when it still meets the minimum
                    // from parameter 2. Example: rows 100, cols 80 and workLength 3000 give
                    // blockSize 3000 / 180 = 16.
                    if (workLength >= (rows + cols) * minBlockSize)
                    {
                        blockSize = workLength / (rows + cols);
                    }
                    else
                    {
                        // Too little workspace for any useful block, so everything goes to the
                        // unblocked reduction.
                        blockSize = 1;
                        crossover = minDim;
                    }
                }
            }
        }
        else
        {
            crossover = minDim;
        }
        int i = 1;
        // blockSize is at least 1 here, so the loop steps forward. Example: minDim 80, crossover
        // 32, blockSize 32 runs panels at i = 1 and 33, then stops at 65.
        while (blockSize >= 0 ? i <= minDim - crossover : i >= minDim - crossover)
        {
            // The work array holds two panels: X, rowsX by blockSize from workOffset, then Y,
            // rowsY by blockSize right after it.
            this.panelSolver.SolvePanel(rows - i + 1, cols - i + 1, blockSize,
                ref matrix, i + i * leadingDim + matrixBase, leadingDim,
                ref diagonal, i + diagonalBase,
                ref offDiagonal, i + offDiagonalBase,
                ref tauQ, i + tauQBase,
                ref tauP, i + tauPBase,
                ref work, workOffset, rowsX,
                ref work, rowsX * blockSize + 1 + workBase, rowsY);
            // First update subtracts the panel's lower columns times the matching rows of Y from
            // the trailing submatrix.
            this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160564), rows - i - blockSize + 1, cols - i - blockSize + 1, blockSize, -1.0D, matrix, i + blockSize + i * leadingDim + matrixBase, leadingDim, work, rowsX * blockSize + blockSize + 1 + workBase, rowsY, 1.0D, ref matrix, i + blockSize + (i + blockSize) * leadingDim + matrixBase, leadingDim);
            // Second update subtracts rows of X times the panel's right-hand rows from the same
            // trailing block; both must follow SolvePanel.
            this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160699), rows - i - blockSize + 1, cols - i - blockSize + 1, blockSize, -1.0D, work, blockSize + 1 + workBase, rowsX, matrix, i + (i + blockSize) * leadingDim + matrixBase, leadingDim, 1.0D, ref matrix, i + blockSize + (i + blockSize) * leadingDim + matrixBase, leadingDim);
            // The off-diagonal sits above the diagonal when rows >= cols and below it otherwise,
            // so the values are written back in the matching position.
            if (rows >= cols)
            {
                for (int k = i; k <= i + blockSize - 1; k++)
                {
                    matrix[k + k * leadingDim + matrixBase] = diagonal[k + diagonalBase];
                    matrix[k + (k + 1) * leadingDim + matrixBase] = offDiagonal[k + offDiagonalBase];
                }
            }
            else
            {
                for (int k = i; k <= i + blockSize - 1; k++)
                {
                    matrix[k + k * leadingDim + matrixBase] = diagonal[k + diagonalBase];
                    matrix[k + 1 + k * leadingDim + matrixBase] = offDiagonal[k + offDiagonalBase];
                }
            }
            i += blockSize;
        }
        // Reduces whatever lies past the last full block, or the whole matrix when no blocking was
        // done.
        this.unblockedSolver.Reduce(rows - i + 1, cols - i + 1, ref matrix, i + i * leadingDim + matrixBase, leadingDim, ref diagonal, i + diagonalBase, ref offDiagonal, i + offDiagonalBase, ref tauQ, i + tauQBase, ref tauP, i + tauPBase, ref work, workOffset, ref innerInfo);
        work[1 + workBase] = workspace;
    }
}
internal static class OptionFlags
{
    public static readonly int Low4Mask = 15;

    public static readonly int Value16 = 16;

    public static readonly int Bit32 = 32;

    public static readonly int Bit32Alias = 32;

    public static readonly int Bit64 = 64;

    public static readonly int Bit128 = 128;

    /// <summary>
    /// Returns 64 | 128, which is 192.
    /// </summary>
    public static int CombinedBits()
    {
        return OptionFlags.Bit64 | OptionFlags.Bit128;
    }
}
