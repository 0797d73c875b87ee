/*
 * Applies the transformations stored column by column in matrixA, with their factors in tau, to
 * matrixC from one side, after checking arguments and answering workspace-size queries. The
 * Finalizer either passes the whole job to Balancer.ApplyHouseholder or walks the transformations
 * in blocks. For each block, ColumnSolver builds a small matrix in blockReflector and Assembler2
 * applies it to matrixC. The parameterless constructor wires every collaborator itself and shares
 * one StringMatcher and one ErrorLog among them. SnapshotRecord and LabeledLinkEntry only hold
 * data.
 */
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using devDept.Graphics;
using devDept.Serialization;
using System;
using System.Collections.Generic;

internal sealed class Finalizer
{
    private StringMatcher stringMatcher;
    private BufferPool2 bufferPool;
    private Assembler2 assembler;
    private ColumnSolver columnSolver;
    private Balancer balancer;
    private ErrorLog errorLog;
    /// <summary>
    /// The size is 65 × 64: blocks are capped at 64 and both block calls use 65 as the leading
    /// dimension, so one block's matrix always fits. Each block overwrites it, so its contents
    /// never carry over between iterations or calls.
    /// </summary>
    private double[] blockReflector = new double[4160];

    public Finalizer(StringMatcher matcher, BufferPool2 pool, Assembler2 panelAssembler, ColumnSolver solver, Balancer unblockedBalancer, ErrorLog log)
    {
        this.stringMatcher = matcher;
        this.bufferPool = pool;
        this.assembler = panelAssembler;
        this.columnSolver = solver;
        this.balancer = unblockedBalancer;
        this.errorLog = log;
    }

    /// <summary>
    /// The same matcher and log instances are passed into several components, so their state is
    /// shared across the whole graph.
    /// </summary>
    public Finalizer()
    {
        StringMatcher matcher = new StringMatcher();
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timer = new TimerSource();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        ErrorLog log = new ErrorLog();
        BufferPool2 pool = new BufferPool2(arrayPool, timer);
        Builder builder = new Builder(matcher, log);
        GradientCalc gradient = new GradientCalc(matcher, log);
        Assembler2 panelAssembler = new Assembler2(matcher, workspace, builder, gradient);
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
        TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, log);
        ColumnSolver solver = new ColumnSolver(multiplier, triangularSolver, matcher);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
        MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
        Balancer unblockedBalancer = new Balancer(matcher, updater, log);
        this.stringMatcher = matcher;
        this.bufferPool = pool;
        this.assembler = panelAssembler;
        this.columnSolver = solver;
        this.balancer = unblockedBalancer;
        this.errorLog = log;
    }

    /// <summary>
    /// Results come back through info: 0 on success, or a negative code from the first check that
    /// fails. A workLength of -1 is a query, which only writes the optimal work size to
    /// work[workOffset].
    /// </summary>
    public void ApplyFilter(string side, string trans, int rows, int cols, int reflectorCount, ref double[] matrixA, int aOffset, int lda, double[] tau, int tauOffset, ref double[] matrixC, int cOffset, int ldc, ref double[] work, int workOffset, int workLength, ref int info)
    {
        int index;
        int blockSize;
        bool left = false;
        int workColumns;
        int reflectorOrder;
        bool noTranspose;
        int loopEnd;
        int loopStep;
        bool query = false;
        noTranspose = false;
        index = 0;
        int loopStart = 0;
        loopEnd = 0;
        loopStep = 0;
        int currentBlock = 0;
        int rowStart = 0;

        int requiredWork;
        int colStart;
        int ldWork;
        int optimalWork;
        int rowCount;

        int minBlockSize;
        int colCount;
        int workBase;
        int tOffset;
        int aBase;
        int tauBase;
        int cBase;

        int innerInfo = 0;

        requiredWork = 0;
        colStart = 0;
        ldWork = 0;
        optimalWork = 0;
        rowCount = 0;
        blockSize = 0;
        minBlockSize = 0;
        colCount = 0;
        reflectorOrder = 0;
        workColumns = 0;
        tOffset = 0;
        // These bases allow one-based indexing: element (i, j) of A sits at i + j*lda + aBase, so
        // (1, 1) maps to aOffset. C and the vectors follow the same pattern.
        aBase = -1 - lda + aOffset;
        tauBase = -1 + tauOffset;
        cBase = -1 - ldc + cOffset;
        workBase = -1 + workOffset;
        // Only the first character of each flag is compared, and an empty string throws here.
        side = side.Substring(0, 1);
        trans = trans.Substring(0, 1);
        info = 0;
        left = this.stringMatcher.IsSameInitial(side, StringResources.GetString(923160904));
        noTranspose = this.stringMatcher.IsSameInitial(trans, StringResources.GetString(923160896));
        query = workLength == -1;
        // reflectorOrder is the dimension of C that the transformations act on. workColumns is the
        // other dimension, which also sets the work leading dimension.
        if (left)
        {
            reflectorOrder = rows;
            workColumns = cols;
        }
        else
        {
            reflectorOrder = cols;
            workColumns = rows;
        }
        // Only the first failing check sets info. The codes -6, -8, -9 and -11 are never produced.
        if (!left && !this.stringMatcher.IsSameInitial(side, StringResources.GetString(923160765)))
        {
            info = -1;
        }
        else if (!noTranspose && !this.stringMatcher.IsSameInitial(trans, StringResources.GetString(923160620)))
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
        else if (reflectorCount < 0 || reflectorCount > reflectorOrder)
        {
            info = -5;
        }
        else if (lda < Math.Max(1, reflectorOrder))
        {
            info = -7;
        }
        else if (ldc < Math.Max(1, rows))
        {
            info = -10;
        }
        else if (workLength < Math.Max(1, workColumns) && !query)
        {
            info = -12;
        }
        if (info == 0)
        {
            // blockSize is capped at 64 so that blockReflector fits. With 100 work columns and a
            // block of 32, optimalWork is 100 × 32 = 3200.
            blockSize = Math.Min(64, this.bufferPool.ResolveParameter(1, StringResources.GetString(923160348), side + trans, rows, cols, reflectorCount, -1));
            optimalWork = Math.Max(1, workColumns) * blockSize;
            work[1 + workBase] = (double)optimalWork;
        }
        if (info != 0)
        {
            // The code is negated, so the log receives a positive number.
            this.errorLog.ReportIllegalValue(StringResources.GetString(923160348), -info);
            return;
        }
        if (query)
        {
            return;
        }

        // With any dimension zero there is nothing to apply, and a work size of 1 is reported.
        if (rows == 0 || cols == 0 || reflectorCount == 0)
        {
            work[1 + workBase] = 1d;
            return;
        }
        minBlockSize = 2;
        ldWork = workColumns;
        if (blockSize > 1 && blockSize < reflectorCount)
        {
            requiredWork = workColumns * blockSize;
            if (workLength < requiredWork)
            {
                // When workspace is short, the block shrinks to what fits. For example, with 100
                // work columns, a block of 32 and workLength 1000, the new block size is 10.
                blockSize = workLength / ldWork;
                minBlockSize = Math.Max(2, this.bufferPool.ResolveParameter(2, StringResources.GetString(923160348), side + trans, rows, cols, reflectorCount, -1));
            }
        }
        else
        {
            requiredWork = workColumns;
        }
        // This is the unblocked path, taken when the block would be too small or would cover every
        // transformation at once.
        if (blockSize < minBlockSize || blockSize >= reflectorCount)
        {
            this.balancer.ApplyHouseholder(side, trans, rows, cols, reflectorCount, ref matrixA, aOffset, lda, tau, tauOffset, ref matrixC, cOffset, ldc, ref work, workOffset, ref innerInfo);
        }
        else
        {
            // The blocks run forward for one side/trans combination and backward otherwise. With
            // 10 transformations and a block of 4, a backward run starts at (9/4)*4+1 = 9 and
            // visits 9, 5, 1, while a forward run visits 1, 5, 9.
            if ((left && !noTranspose) || ((!left) & noTranspose))
            {
                loopStart = 1;
                loopEnd = reflectorCount;
                loopStep = blockSize;
            }
            else
            {
                loopStart = ((reflectorCount - 1) / blockSize) * blockSize + 1;
                loopEnd = 1;
                loopStep = -blockSize;
            }
            if (left)
            {
                colCount = cols;
                colStart = 1;
            }
            else
            {
                rowCount = rows;
                rowStart = 1;
            }
            // The condition follows the sign of loopStep, so the same loop serves both directions.
            for (index = loopStart; loopStep >= 0 ? index <= loopEnd : index >= loopEnd; index += loopStep)
            {
                {
                    // The last block may be short: at index 9 with 10 transformations,
                    // currentBlock is min(4, 2) = 2.
                    currentBlock = Math.Min(blockSize, reflectorCount - index + 1);
                    // This builds the block matrix from columns index onward, which span
                    // reflectorOrder - index + 1 rows of A.
                    this.columnSolver.SolveTriangular(StringResources.GetString(923160432), StringResources.GetString(923160418), reflectorOrder - index + 1, currentBlock, ref matrixA, index + index * lda + aBase, lda, tau, index + tauBase, ref this.blockReflector, tOffset, 65);
                    // Only rows (or columns) of C from index onward are touched by this block, so
                    // the update window shrinks as index grows.
                    if (left)
                    {
                        rowCount = rows - index + 1;
                        rowStart = index;
                    }
                    else
                    {
                        colCount = cols - index + 1;
                        colStart = index;
                    }
                    this.assembler.ApplyPanelUpdate(side, trans, StringResources.GetString(923160432), StringResources.GetString(923160418), rowCount, colCount, currentBlock, matrixA, index + index * lda + aBase, lda, this.blockReflector, tOffset, 65, ref matrixC, rowStart + colStart * ldc + cBase, ldc, ref work, workOffset, ldWork);
                }
            }
        }
        // The optimal size is reported even if the block was shrunk to fit the given workspace.
        work[1 + workBase] = (double)optimalWork;
    }
}
/// <summary>
/// Pairs a stamp with a contour. The default Coordinates is an empty Contour, so it is not null
/// after default construction.
/// </summary>
internal sealed class SnapshotRecord
{
    public uint Stamp;
    public Contour Coordinates = new Contour();

    public SnapshotRecord()
    {
    }

    public SnapshotRecord(uint stamp, Contour coordinates)
    {
        this.Stamp = stamp;
        // A new Contour is built from the source's closed flag and vertices, instead of storing
        // the passed reference.
        this.Coordinates = new Contour(coordinates.IsClosed(), coordinates.VerticesCopy());
    }
}
/// <summary>
/// Holds a link, a label and a frame. Every field stays null until it is assigned.
/// </summary>
internal sealed class LabeledLinkEntry
{
    public LinkRecord Source;
    public string Label;
    public Frame2 Descriptor;

    public LabeledLinkEntry()
    {
    }
}
