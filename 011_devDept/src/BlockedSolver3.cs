/*
 * Computes an in-place LU factorization with row pivoting of a column-major matrix, processing it
 * in vertical panels of columns. Each panel is factored by the BandedFactorizer, and its local
 * pivot indices are shifted to whole-matrix rows. The same row swaps are then applied to the
 * columns on both sides of the panel. SplitHelper solves a triangular system for the block row to
 * the right of the panel, and Builder subtracts that panel's product from the trailing submatrix
 * before the next panel starts.
 */
using System;

internal sealed class BlockedSolver3
{
    private Builder builder;
    private BandedFactorizer factorizer;
    private DataCache dataCache;
    private SplitHelper splitHelper;
    private ErrorLog errorLog;
    private BufferPool2 bufferPool;

    public BlockedSolver3(Builder builder, BandedFactorizer factorizer, DataCache dataCache, SplitHelper splitHelper, ErrorLog errorLog, BufferPool2 bufferPool)
    {
        this.builder = builder;
        this.factorizer = factorizer;
        this.dataCache = dataCache;
        this.splitHelper = splitHelper;
        this.errorLog = errorLog;
        this.bufferPool = bufferPool;
    }

    /// <summary>
    /// Builds the full dependency graph itself, and the same ErrorLog instance is shared by the
    /// builder, factorizer and split helper.
    /// </summary>
    public BlockedSolver3()
    {
        StringMatcher matcher = new StringMatcher();
        ErrorLog log = new ErrorLog();
        Context context = new Context();
        PivotFinder pivotFinder = new PivotFinder();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        VectorSwapper swapper = new VectorSwapper();
        DataCache cache = new DataCache();
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timer = new TimerSource();

        Builder matrixBuilder = new Builder(matcher, log);
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator estimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, reader, estimator);
        AdapterFactory adapterFactory = new AdapterFactory(matcher, pipeline);
        BandMatrixMultiplier multiplier = new BandMatrixMultiplier(log);
        BandedFactorizer bandedFactorizer = new BandedFactorizer(adapterFactory, pivotFinder, multiplier, scaler, swapper, log);
        SplitHelper helper = new SplitHelper(matcher, log);
        BufferPool2 pool = new BufferPool2(arrayPool, timer);
        builder = matrixBuilder;
        factorizer = bandedFactorizer;
        dataCache = cache;
        splitHelper = helper;
        errorLog = log;
        bufferPool = pool;
    }

    /// <summary>
    /// Validates the sizes, reporting -1 for negative rows, -2 for negative columns and -4 for a
    /// leading dimension below max(1, rows). On return, info holds zero, the negative error code,
    /// or the first zero pivot as a 1-based global column.
    /// </summary>
    public void SolveBlocked(int rows, int columns, ref double[] matrix, int matrixOffset, int leadingDimension, ref int[] pivots, int pivotOffset, ref int info)
    {
        int start, width, offset;
        int row = 0;
        int blockSize, pivotBase;
        int blockInfo = 0;
        start = 0; width = 0; blockSize = 0;
        // Lets 1-based (i, j) map to index i + j*leadingDimension + offset; for example, (1, 1)
        // gives matrixOffset and (2, 3) gives matrixOffset + 1 + 2*leadingDimension.
        offset = -1 - leadingDimension + matrixOffset;
        pivotBase = -1 + pivotOffset;
        info = 0;

        if (rows < 0)
            info = -1;
        else if (columns < 0)
            info = -2;
        else if (leadingDimension < Math.Max(1, rows))
            info = -4;

        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923159959), -info);
            return;
        }

        // An empty matrix is a valid input and leaves info at zero without touching matrix or
        // pivots.
        if (rows == 0 || columns == 0)
            return;

        blockSize = bufferPool.ResolveParameter(1, StringResources.GetString(923159959), StringResources.GetString(923160859), rows, columns, -1, -1);

        // With a block size of 1 or less, or one covering the whole smaller dimension, blocking
        // gains nothing, so one unblocked call factors everything.
        if (blockSize <= 1 || blockSize >= Math.Min(rows, columns))
            factorizer.FactorLu(rows, columns, ref matrix, matrixOffset, leadingDimension, ref pivots, pivotOffset, ref info);
        else
        {
            start = 1;
            // Here blockSize is at least 2, so the loop runs while start <= min(rows, columns);
            // with rows = columns = 10 and blockSize = 4, panels start at 1, 5 and 9 with widths
            // 4, 4 and 2.
            while (blockSize >= 0 ? start <= Math.Min(rows, columns) : start >= Math.Min(rows, columns))
            {
                width = Math.Min(Math.Min(rows, columns) - start + 1, blockSize);
                factorizer.FactorLu(rows - start + 1, width, ref matrix, start + start * leadingDimension + offset, leadingDimension, ref pivots, start + pivotBase, ref blockInfo);

                // blockInfo is relative to the panel, and the check on info keeps only the first
                // singular column found across all panels.
                if (info == 0 && blockInfo > 0)
                    info = blockInfo + start - 1;

                // The panel returns pivots counted from its own first row, so start - 1 is added;
                // at start = 5, a local pivot of 2 becomes row 6.
                for (row = start; row <= Math.Min(rows, start + width - 1); row++)
                    pivots[row + pivotBase] = start - 1 + pivots[row + pivotBase];

                // Applies the panel's swaps to the already factored columns 1 through start - 1 on
                // the left.
                dataCache.SwapRows(start - 1, ref matrix, matrixOffset, leadingDimension, start, start + width - 1, pivots, pivotOffset, 1);
                if (start + width <= columns)
                {
                    // Repeats the swaps on the columns right of the panel, then solves with the
                    // panel's diagonal block to form the block row of the upper factor.
                    dataCache.SwapRows(columns - start - width + 1, ref matrix, 1 + (start + width) * leadingDimension + offset, leadingDimension, start, start + width - 1, pivots, pivotOffset, 1);
                    splitHelper.SolveTriangular(StringResources.GetString(923160654), StringResources.GetString(923160643), StringResources.GetString(923160699), StringResources.GetString(923160631), width, columns - start - width + 1, 1.0, matrix, start + start * leadingDimension + offset, leadingDimension, ref matrix, start + (start + width) * leadingDimension + offset, leadingDimension);
                    if (start + width <= rows)
                    {
                        // Subtracts (alpha -1.0, beta 1.0) the product of the panel below its
                        // diagonal block and the new block row from the trailing submatrix.
                        builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160699), rows - start - width + 1, columns - start - width + 1, width, -1.0, matrix,
                            start + width + start * leadingDimension + offset, leadingDimension, matrix, start + (start + width) * leadingDimension + offset, leadingDimension, 1.0,
                            ref matrix, start + width + (start + width) * leadingDimension + offset, leadingDimension);
                    }
                }
                start += blockSize;
            }
        }
    }
}
