/*
 * Processes a rows-by-columns column-major matrix together with the reflector scalars in tau. The
 * leading part goes through one leastSquaresSolver.Decompose call, and the trailing columns are
 * handled in blocks of blockSize. Arguments are checked first. A workLength of -1 is a size query
 * that only stores the optimal workspace length in work[workOffset]. The block size, minimum block
 * size and crossover point come from bufferPool.ResolveParameter with selectors 1, 2 and 3. Each
 * trailing block goes through columnSolver, then panelAssembler on the columns to its left, then
 * Decompose on the block itself, and the rows below the block are zeroed.
 */
#pragma warning disable

internal sealed class BlockReflector {
    private Assembler2 panelAssembler;
    private ColumnSolver columnSolver;
    private LeastSquaresSolver leastSquaresSolver;
    private ErrorLog errorLog;
    private BufferPool2 bufferPool;

    public BlockReflector (
        Assembler2 panelAssembler,
        ColumnSolver columnSolver,
        LeastSquaresSolver leastSquaresSolver,
        ErrorLog errorLog,
        BufferPool2 bufferPool) {
        this.panelAssembler = panelAssembler;
        this.columnSolver = columnSolver;
        this.leastSquaresSolver = leastSquaresSolver;
        this.errorLog = errorLog;
        this.bufferPool = bufferPool;
    }

    /// <summary>
    /// Builds a private set of helpers. The one StringMatcher and ErrorLog created here are passed
    /// to every helper that takes them, and the same ErrorLog is kept for reporting.
    /// </summary>
    public BlockReflector () {
        StringMatcher matcher = new StringMatcher ();
        WorkspaceBuffer buffer = new WorkspaceBuffer ();
        ErrorLog log = new ErrorLog ();
        MatrixColumnScaler scaler = new MatrixColumnScaler ();
        ArrayPool pool = new ArrayPool ();
        TimerSource timer = new TimerSource ();
        Builder builder = new Builder (matcher, log);
        GradientCalc gradient = new GradientCalc (matcher, log);
        Assembler2 assembler = new Assembler2 (matcher, buffer, builder, gradient);
        MatrixMultiplier multiplier = new MatrixMultiplier (matcher, log);
        TriangularSolver2 triangular = new TriangularSolver2 (matcher, log);
        ColumnSolver solver = new ColumnSolver (multiplier, triangular, matcher);
        BandMatrixMultiplier band = new BandMatrixMultiplier (log);
        LeastSquaresSolver leastSquares = new LeastSquaresSolver (new MatrixUpdater (multiplier, band, matcher), scaler, log);
        BufferPool2 buffers = new BufferPool2 (pool, timer);
        panelAssembler = assembler;
        columnSolver = solver;
        leastSquaresSolver = leastSquares;
        errorLog = log;
        bufferPool = buffers;
    }

    /// <summary>
    /// Requires rows &gt;= 0, 0 &lt;= columns &lt;= rows, 0 &lt;= reflectors &lt;= columns, stride
    /// &gt;= max(1, rows), and workLength &gt;= max(1, columns) unless it is -1. These failures set
    /// info to -1, -2, -3, -5 and -8 and report the argument position -info. On a normal return
    /// work[workOffset] holds workNeeded.
    /// </summary>
    public void ApplyBlockReflectors (int rows, int columns, int reflectors, ref double[] matrix, int matrixOffset, int stride, double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info) {
        int row;
        int column;
        int start;
        int width;
        int done;
        int columnBase;
        int status = 0;
        int optimal = 0;
        int blockSize = 0;
        int minBlock = 0;
        int crossover = 0;
        int workNeeded = 0;
        int workStride = 0;
        // The bases allow 1-based (row, column) addressing. Element (r, c) is matrix[r + c*stride
        // + matrixBase] = matrixOffset + (r-1) + (c-1)*stride, so (1,1) is matrixOffset and (2,3)
        // with stride 10 is matrixOffset + 21.
        int matrixBase = -1 - stride + matrixOffset;
        int tauBase = -1 + tauOffset;
        int workBase = -1 + workOffset;
        info = 0;
        bool query = workLength == -1;
        if (rows < 0) {
            info = -1;
        } else if (columns < 0 || columns > rows) {
            info = -2;
        } else if (reflectors < 0 || reflectors > columns) {
            info = -3;
        } else if (stride < System.Math.Max (1, rows)) {
            info = -5;
        }
        if (info == 0) {
            if (columns == 0) {
                optimal = 1;
            } else {
                blockSize = bufferPool.ResolveParameter (1, StringResources.Resolve (923159110), StringResources.Resolve (923160859), rows, columns, reflectors, -1);
                optimal = columns * blockSize;
            }
            // The optimal size is stored before the -8 check, so a caller with too little
            // workspace still gets it back along with the error.
            work[1 + workBase] = optimal;
            if (workLength < System.Math.Max (1, columns) && !query) {
                info = -8;
            }
        }
        if (info != 0) {
            errorLog.ReportIllegalValue (StringResources.Resolve (923159110), -info);
            return;
        }
        if (query) {
            return;
        }
        // With no columns there is nothing to process, and work already holds 1 from the check
        // above.
        if (columns <= 0) {
            return;
        }
        // The defaults select the unblocked path, which needs only columns entries of workspace.
        minBlock = 2;
        crossover = 0;
        workNeeded = columns;
        // Blocking is tried only when a block is smaller than the reflector count. The crossover
        // from selector 3 is clamped to at least 0. If workLength cannot hold columns*blockSize,
        // blockSize shrinks to what fits, and minBlock from selector 2 decides below whether
        // blocking is still used.
        if (blockSize > 1 && blockSize < reflectors) {
            crossover = System.Math.Max (0, bufferPool.ResolveParameter (3, StringResources.Resolve (923159110), StringResources.Resolve (923160859), rows, columns, reflectors, -1));
            if (crossover < reflectors) {
                workStride = columns;
                workNeeded = workStride * blockSize;
                if (workLength < workNeeded) {
                    blockSize = workLength / workStride;
                    minBlock = System.Math.Max (2, bufferPool.ResolveParameter (2, StringResources.Resolve (923159110), StringResources.Resolve (923160859), rows, columns, reflectors, -1));
                }
            }
        }
        if (blockSize >= minBlock && blockSize < reflectors && crossover < reflectors) {
            // done is reflectors - crossover rounded up to a multiple of blockSize, capped at
            // reflectors. For example, reflectors 100, crossover 10 and blockSize 32 give
            // (90+31)/32 = 3, so done = 96. Decompose then gets 4 reflectors, and the blocks start
            // at 5, 37 and 69.
            done = System.Math.Min (reflectors, (reflectors - crossover + blockSize - 1) / blockSize * blockSize);
            // Zeroes the last done rows of the leading columns - done columns, which lie outside
            // the rows - done rows handed to the Decompose call below.
            for (column = 1; column <= columns - done; column++) {
                columnBase = column * stride + matrixBase;
                for (row = rows - done + 1; row <= rows; row++) {
                    matrix[row + columnBase] = 0d;
                }
            }
        } else {
            done = 0;
        }
        // Handles the leading columns - done columns in one call. When done is 0 this call covers
        // the whole matrix.
        leastSquaresSolver.Decompose (rows - done, columns - done, reflectors - done, ref matrix, matrixOffset, stride, tau, tauOffset, ref work, workOffset, ref status);
        if (done > 0) {
            start = reflectors - done + 1;
            // blockSize is at least minBlock (2) here, so only the ascending branch applies and
            // start steps by blockSize up to reflectors.
            while (blockSize >= 0 ? start <= reflectors : start >= reflectors) {
                // The last block may be narrower. In the 100/10/32 example every block is 32 wide.
                width = System.Math.Min (blockSize, reflectors - start + 1);
                // Runs only when there are columns left of the block. columnSolver writes into
                // work with row stride workStride, and panelAssembler reads that result and uses
                // the space from width entries further in as extra scratch.
                if (columns - reflectors + start > 1) {
                    columnSolver.SolveTriangular (StringResources.Resolve (923160085), StringResources.Resolve (923160418), rows - reflectors + start + width - 1, width, ref matrix, 1 + (columns - reflectors + start) * stride + matrixBase, stride, tau, start + tauBase, ref work, workOffset, workStride);
                    panelAssembler.ApplyPanelUpdate (StringResources.Resolve (923160654), StringResources.Resolve (923160699), StringResources.Resolve (923160085), StringResources.Resolve (923160418), rows - reflectors + start + width - 1, columns - reflectors + start - 1, width, matrix, 1 + (columns - reflectors + start) * stride + matrixBase, stride, work, workOffset, workStride, ref matrix, matrixOffset, stride, ref work, width + 1 + workBase, workStride);
                }
                // Works on the block's own columns, down to row rows - reflectors + start + width
                // - 1.
                leastSquaresSolver.Decompose (rows - reflectors + start + width - 1, width, width, ref matrix, 1 + (columns - reflectors + start) * stride + matrixBase, stride, tau, start + tauBase, ref work, workOffset, ref status);
                // Zeroes the block's columns below the rows that Decompose just handled.
                for (column = columns - reflectors + start; column <= columns - reflectors + start + width - 1; column++) {
                    columnBase = column * stride + matrixBase;
                    for (row = rows - reflectors + start + width; row <= rows; row++) {
                        matrix[row + columnBase] = 0d;
                    }
                }
                start += blockSize;
            }
        }
        // Reports workNeeded, which was computed from blockSize before any shrinking to fit
        // workLength.
        work[1 + workBase] = workNeeded;
    }
}
