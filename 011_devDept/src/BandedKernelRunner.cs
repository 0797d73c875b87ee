/*
 * Applies a run of `reflectors` columns stored in matrix, with their tau entries, to target from
 * the left or right, transposed or not. RunBlockedKernel first checks the arguments and answers
 * workspace queries. It then either hands everything to DenseSolver in one call, or walks the
 * columns in blocks. For each block, ColumnSolver packs the block into the shared panel and
 * Assembler2 applies that panel to the matching part of target. Arrays are addressed with 1-based
 * indices through base offsets, and work[1] reports the workspace size to the caller.
 */
using System;

sealed class BandedKernelRunner
{
    StringMatcher stringMatcher;

    BufferPool2 bufferPool;

    Assembler2 assembler;

    ColumnSolver columnSolver;

    DenseSolver denseSolver;

    ErrorLog errorLog;

    /// <summary>
    /// Scratch panel with leading dimension 65, passed to ColumnSolver and Assembler2; 65 × 64 =
    /// 4160 entries hold a block of up to 64 columns, which is the cap put on blockSize.
    /// </summary>
    double[] panel = new double[4160];

    public BandedKernelRunner(StringMatcher stringMatcher, BufferPool2 bufferPool, Assembler2 assembler, ColumnSolver columnSolver, DenseSolver denseSolver, ErrorLog errorLog)
    {
        this.stringMatcher = stringMatcher;
        this.bufferPool = bufferPool;
        this.assembler = assembler;
        this.columnSolver = columnSolver;
        this.denseSolver = denseSolver;
        this.errorLog = errorLog;
    }

    /// <summary>
    /// Builds its own collaborators; those that take an ErrorLog all get the same instance this
    /// runner reports to, and all share one StringMatcher.
    /// </summary>
    public BandedKernelRunner()
    {
        StringMatcher matcher = new();
        ArrayPool arrayPool = new();
        TimerSource timer = new();
        WorkspaceBuffer workspace = new();
        ErrorLog log = new();
        BufferPool2 buffers = new(arrayPool, timer);
        Builder builder = new(matcher, log);
        GradientCalc gradient = new(matcher, log);
        Assembler2 panelAssembler = new(matcher, workspace, builder, gradient);
        MatrixMultiplier multiplier = new(matcher, log);
        TriangularSolver2 triangular = new(matcher, log);
        ColumnSolver solver = new(multiplier, triangular, matcher);
        BandMatrixMultiplier bandMultiplier = new(log);
        MatrixUpdater updater = new(multiplier, bandMultiplier, matcher);
        DenseSolver dense = new(matcher, updater, log);
        stringMatcher = matcher;
        bufferPool = buffers;
        assembler = panelAssembler;
        columnSolver = solver;
        denseSolver = dense;
        errorLog = log;
    }

    /// <summary>
    /// A negative info is minus the position of the bad argument, counting parameters without the
    /// offset ones (side 1 through workLength 12); workLength -1 only asks for the optimal size in
    /// work[1].
    /// </summary>
    public void RunBlockedKernel(string side, string transpose, int rows, int columns, int reflectors, ref double[] matrix, int matrixOffset, int matrixStride, double[] tau, int tauOffset, ref double[] target, int targetOffset, int targetStride, ref double[] work, int workOffset, int workLength, ref int info)
    {
        bool left, noTranspose, query;
        int blockSize = 0, minBlock, workStride, optimalWork = 0;
        int order, workRows;
        int start, end, step, block;
        int subRows = 0, subColumns = 0, innerInfo = 0;
        int panelOffset = 0;
        // Shifts offsets so 1-based indices work: element (i, j) of matrix sits at i + j *
        // matrixStride + matrixBase, so (1, 1) lands on matrixOffset.
        int matrixBase = matrixOffset - matrixStride - 1;
        int tauBase = tauOffset - 1;
        int workBase = workOffset - 1;

        // Only the first character of each option string is compared.
        side = side.Substring(0, 1);
        transpose = transpose.Substring(0, 1);
        info = 0;
        left = stringMatcher.IsSameInitial(side, StringResources.GetString(923160904));
        noTranspose = stringMatcher.IsSameInitial(transpose, StringResources.GetString(923160896));
        query = workLength == -1;

        // order is the dimension of target the columns act on, and workRows is the other
        // dimension, at least 1; work needs workRows entries per block column.
        if (left)
        {
            order = rows;
            workRows = Math.Max(1, columns);
        }
        else
        {
            order = columns;
            workRows = Math.Max(1, rows);
        }

        if (!left && !stringMatcher.IsSameInitial(side, StringResources.GetString(923160765)))
            info = -1;
        else if (!noTranspose && !stringMatcher.IsSameInitial(transpose, StringResources.GetString(923160620)))
            info = -2;
        else if (rows < 0)
            info = -3;
        else if (columns < 0)
            info = -4;
        else if (reflectors < 0 || reflectors > order)
            info = -5;
        else if (matrixStride < Math.Max(1, order))
            info = -7;
        else if (targetStride < Math.Max(1, rows))
            info = -10;

        if (info == 0)
        {
            // An empty target needs one work entry and no computation.
            if (rows == 0 || columns == 0)
            {
                optimalWork = 1;
            }
            else
            {
                // The tuned block size is capped at 64 to fit the panel; the reported size is
                // workRows * blockSize, e.g. 100 × 32 = 3200.
                blockSize = Math.Min(64, bufferPool.ResolveParameter(1, StringResources.GetString(923159045), side + transpose, rows, columns, reflectors, -1));
                optimalWork = workRows * blockSize;
            }
            work[1 + workBase] = optimalWork;
            // A short buffer is an error only for a real call, and the size has already been
            // written for the caller.
            if (workLength < workRows && !query)
                info = -12;
        }

        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923159045), -info);
            return;
        }
        if (query || rows == 0 || columns == 0)
            return;

        minBlock = 2;
        workStride = workRows;
        // With less workspace than a full block needs, the block shrinks to what fits, e.g.
        // workLength 1000 with workRows 100 gives 10, and minBlock comes from a second tuning
        // query.
        if (blockSize > 1 && blockSize < reflectors)
        {
            int blockedWork = workRows * blockSize;
            if (workLength < blockedWork)
            {
                blockSize = workLength / workStride;
                minBlock = Math.Max(2, bufferPool.ResolveParameter(2, StringResources.GetString(923159045), side + transpose, rows, columns, reflectors, -1));
            }
        }

        // Blocks below minBlock, or covering every column at once, go to the unblocked
        // DenseSolver.
        if (blockSize < minBlock || blockSize >= reflectors)
        {
            denseSolver.Compute(side, transpose, rows, columns, reflectors, ref matrix, matrixOffset, matrixStride, tau, tauOffset, ref target, targetOffset, targetStride, ref work, workOffset, ref innerInfo);
        }
        else
        {
            // Runs forward when left and noTranspose agree, otherwise backward from the last block
            // start; 10 columns with blockSize 4 visit 1, 5, 9 or 9, 5, 1.
            if (left == noTranspose)
            {
                start = 1;
                end = reflectors;
                step = blockSize;
            }
            else
            {
                start = (reflectors - 1) / blockSize * blockSize + 1;
                end = 1;
                step = -blockSize;
            }

            // The dimension on the other side keeps its full size for every block.
            if (left)
                subColumns = columns;
            else
                subRows = rows;

            for (int index = start; step >= 0 ? index <= end : index >= end; index += step)
            {
                // The last block may be short: index 9 of 10 gives a block of 2.
                block = Math.Min(blockSize, reflectors - index + 1);
                int column = 1 + index * matrixStride + matrixBase;
                // Packs this block, starting at column index, with its tau entries into panel
                // before it is applied.
                columnSolver.SolveTriangular(StringResources.GetString(923160085), StringResources.GetString(923160418), order - reflectors + index + block - 1, block, ref matrix, column, matrixStride, tau, index + tauBase, ref panel, panelOffset, 65);

                // Only the leading part up to this block's last column is updated, e.g. rows 10,
                // reflectors 10, index 5, block 4 gives 8 rows.
                if (left)
                    subRows = rows - reflectors + index + block - 1;
                else
                    subColumns = columns - reflectors + index + block - 1;

                assembler.ApplyPanelUpdate(side, transpose, StringResources.GetString(923160085), StringResources.GetString(923160418), subRows, subColumns, block, matrix, column, matrixStride, panel, panelOffset, 65, ref target, targetOffset, targetStride, ref work, workOffset, workStride);
            }
        }
        // Written again because work served as scratch for the solvers.
        work[1 + workBase] = optimalWork;
    }
}
