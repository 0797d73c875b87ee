/*
 * Runs a blocked, in-place update on a column-major matrix a, using the reflector scalars in tau
 * and a caller-supplied workspace. It first validates sizes and answers workspace-size queries.
 * One panelGenerator call handles the trailing part, and then the earlier column blocks are
 * processed from last to first, each through columnSolver, assembler and panelGenerator. The
 * parameterless constructor builds a default object graph in which one StringMatcher and one
 * ErrorLog are shared by the components.
 */
using System;

internal sealed class SolverPipeline
{
    private Assembler2 assembler;
    private ColumnSolver columnSolver;
    private TriangularInverter2 panelGenerator;
    private ErrorLog errorLog;
    private BufferPool2 bufferPool;

    public SolverPipeline(Assembler2 assembler, ColumnSolver columnSolver, TriangularInverter2 panelGenerator, ErrorLog errorLog, BufferPool2 bufferPool)
    {
        this.assembler = assembler;
        this.columnSolver = columnSolver;
        this.panelGenerator = panelGenerator;
        this.errorLog = errorLog;
        this.bufferPool = bufferPool;
    }

    public SolverPipeline()
    {
        StringMatcher matcher = new StringMatcher();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        ErrorLog log = new ErrorLog();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        ArrayPool pool = new ArrayPool();
        TimerSource timer = new TimerSource();
        Builder builder = new Builder(matcher, log);
        GradientCalc gradient = new GradientCalc(matcher, log);
        Assembler2 assembler = new Assembler2(matcher, workspace, builder, gradient);
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
        TriangularSolver2 triangular = new TriangularSolver2(matcher, log);
        ColumnSolver solver = new ColumnSolver(multiplier, triangular, matcher);
        BandMatrixMultiplier band = new BandMatrixMultiplier(log);
        TriangularInverter2 generator = new TriangularInverter2(new MatrixUpdater(multiplier, band, matcher), scaler, log);
        BufferPool2 buffers = new BufferPool2(pool, timer);
        this.assembler = assembler;
        columnSolver = solver;
        panelGenerator = generator;
        errorLog = log;
        bufferPool = buffers;
    }

    public void RunBlockedUpdate(int rows, int columns, int reflectorCount, ref double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info)
    {
        // These bases make the code's 1-based (row, column) indexing land on the caller's offsets:
        // element (1,1) is a[1 + 1*lda + aBase], which is a[aOffset]. tau[1 + tauBase] and work[1
        // + workBase] likewise start at tauOffset and workOffset.
        int aBase = -1 - lda + aOffset;
        int tauBase = -1 + tauOffset;
        int workBase = -1 + workOffset;
        int innerInfo = 0;
        int ldWork = 0;
        info = 0;

        int blockSize = bufferPool.ResolveParameter(1, StringResources.GetString(923160037), StringResources.GetString(923160859), rows, columns, reflectorCount, -1);
        // Written before validation so that a query call (workLength == -1) receives the suggested
        // size in work[workOffset]. For example, rows 100 and blockSize 32 give 3200.
        int optimalWork = Math.Max(1, rows) * blockSize;
        work[1 + workBase] = optimalWork;
        bool query = workLength == -1;

        // A failing check sets info to the negated number of the parameter at fault, and
        // ReportIllegalValue receives that number as a positive value. Only the first failing
        // check counts.
        if (rows < 0)
            info = -1;
        else if (columns < rows)
            info = -2;
        else if (reflectorCount < 0 || reflectorCount > rows)
            info = -3;
        else if (lda < Math.Max(1, rows))
            info = -5;
        else if (workLength < Math.Max(1, rows) && !query)
            info = -8;

        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923160037), -info);
            return;
        }
        if (query)
            return;
        // rows can only be zero here, since negative values were rejected; the size reported is 1.
        if (rows <= 0)
        {
            work[1 + workBase] = 1d;
            return;
        }

        int minBlock = 2;
        int crossover = 0;
        int requiredWork = rows;
        // Blocking is considered only when blockSize is above 1 and below reflectorCount, and the
        // crossover from parameter 3 is below reflectorCount. A short workspace shrinks the block
        // to what fits: rows 100, blockSize 32 and workLength 1000 give blockSize 10. minBlock
        // from parameter 2 then decides whether blocking still applies.
        if (blockSize > 1 && blockSize < reflectorCount)
        {
            crossover = Math.Max(0, bufferPool.ResolveParameter(3, StringResources.GetString(923160037), StringResources.GetString(923160859), rows, columns, reflectorCount, -1));
            if (crossover < reflectorCount)
            {
                ldWork = rows;
                requiredWork = ldWork * blockSize;
                if (workLength < requiredWork)
                {
                    blockSize = workLength / ldWork;
                    minBlock = Math.Max(2, bufferPool.ResolveParameter(2, StringResources.GetString(923160037), StringResources.GetString(923160859), rows, columns, reflectorCount, -1));
                }
            }
        }

        int lastBlockStart = 0;
        int done;
        if (blockSize >= minBlock && blockSize < reflectorCount && crossover < reflectorCount)
        {
            // Example: reflectorCount 50, crossover 10 and blockSize 16 give lastBlockStart (39 /
            // 16) * 16 = 32 and done = min(50, 48) = 48. The first done columns are then zeroed
            // below row done.
            lastBlockStart = (reflectorCount - crossover - 1) / blockSize * blockSize;
            done = Math.Min(reflectorCount, lastBlockStart + blockSize);
            for (int col = 1; col <= done; col++)
            {
                int colBase = col * lda + aBase;
                for (int row = done + 1; row <= rows; row++)
                    a[row + colBase] = 0d;
            }
        }
        else
        {
            // On the unblocked path, the single panelGenerator call below covers the whole matrix
            // from (1,1).
            done = 0;
        }

        // Handles the trailing part, starting at row and column done + 1 with the remaining sizes,
        // before any block is processed.
        if (done < rows)
            panelGenerator.InvertTriangular(rows - done, columns - done, reflectorCount - done, ref a, done + 1 + (done + 1) * lda + aBase, lda, tau, done + 1 + tauBase, ref work, workOffset, ref innerInfo);

        if (done > 0)
        {
            int step = -blockSize;
            // step is negative because blockSize is at least minBlock here, so start counts down
            // to 1. In the example above, the starts are 33, 17 and 1, each with width 16.
            for (int start = lastBlockStart + 1; step >= 0 ? start <= 1 : start >= 1; start += step)
            {
                int width = Math.Min(blockSize, reflectorCount - start + 1);
                // These two calls run only when rows remain below the block. They use work with
                // leading dimension ldWork, which the blocked path set to rows, and update a from
                // row start + width down.
                if (start + width <= rows)
                {
                    columnSolver.SolveTriangular(StringResources.GetString(923160432), StringResources.GetString(923160375), columns - start + 1, width, ref a, start + start * lda + aBase, lda, tau, start + tauBase, ref work, workOffset, ldWork);
                    assembler.ApplyPanelUpdate(StringResources.GetString(923160509), StringResources.GetString(923160564), StringResources.GetString(923160432), StringResources.GetString(923160375), rows - start - width + 1, columns - start + 1, width, a, start + start * lda + aBase, lda, work, workOffset, ldWork, ref a, start + width + start * lda + aBase, lda, ref work, width + 1 + workBase, ldWork);
                }
                panelGenerator.InvertTriangular(width, columns - start + 1, width, ref a, start + start * lda + aBase, lda, tau, start + tauBase, ref work, workOffset, ref innerInfo);
                // After the block is processed, columns 1 to start - 1 of the block's rows are
                // zeroed.
                for (int col = 1; col <= start - 1; col++)
                {
                    int colBase = col * lda + aBase;
                    for (int row = start; row <= start + width - 1; row++)
                        a[row + colBase] = 0d;
                }
            }
        }

        // requiredWork is rows, unless the blocking check above replaced it with rows times the
        // block size computed before any shrinking.
        work[1 + workBase] = requiredWork;
    }
}
