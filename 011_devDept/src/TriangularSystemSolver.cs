internal sealed class TriangularSystemSolver {
    private BandReducer bandReducer;
    private Assembler2 assembler;
    private ColumnSolver columnSolver;
    private ErrorLog errorLog;
    private BufferPool2 bufferPool;
    public TriangularSystemSolver(BandReducer bandReducer, Assembler2 assembler, ColumnSolver columnSolver, ErrorLog errorLog, BufferPool2 bufferPool) {
        this.bandReducer = bandReducer;
        this.assembler = assembler;
        this.columnSolver = columnSolver;
        this.errorLog = errorLog;
        this.bufferPool = bufferPool;
    }
    public TriangularSystemSolver() {
        StringMatcher matcher = new StringMatcher();
        ErrorLog log = new ErrorLog();
        Context context = new Context();
        MagnitudeCalculator magnitude = new MagnitudeCalculator();
        VectorMath4 vectorMath = new VectorMath4();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timer = new TimerSource();
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
        MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
        MachineParameters machine = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator estimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machine, reader, estimator);
        Dispatcher2 dispatcher = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitude, vectorMath, scaler);
        BandReducer reducer = new BandReducer(updater, dispatcher, log);
        Builder builder = new Builder(matcher, log);
        GradientCalc gradient = new GradientCalc(matcher, log);
        Assembler2 blockAssembler = new Assembler2(matcher, workspace, builder, gradient);
        TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, log);
        ColumnSolver solver = new ColumnSolver(multiplier, triangularSolver, matcher);
        BufferPool2 pool = new BufferPool2(arrayPool, timer);
        bandReducer = reducer;
        assembler = blockAssembler;
        columnSolver = solver;
        errorLog = log;
        bufferPool = pool;
    }
    /// <summary>
    /// Blocked factorisation of a rows x cols matrix, reducing one panel of blockSize rows at a
    /// time and applying its block reflector to the rows below. Pass workLength -1 to only query
    /// the optimal workspace size, which is returned in work's first element.
    /// </summary>
    public void SolveTriangular(int rows, int cols, ref double[] matrix, int matrixOffset, int leadingDim, ref double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info) {
        // Bases are shifted so that one-based indices work: element (i, j) is matrix[i + j *
        // leadingDim + matrixBase], and tau[k] is tau[k + tauBase].
        int matrixBase = -1 - leadingDim + matrixOffset;
        int tauBase = -1 + tauOffset;
        int workBase = -1 + workOffset;
        int innerInfo = 0;
        info = 0;
        int blockSize = bufferPool.ResolveParameter(1, StringResources.GetString(923160388), StringResources.GetString(923160859), rows, cols, -1, -1);
        // The optimal size is written before validation so that a workspace query gets it even
        // though it returns early. For example, rows 100 and blockSize 32 give 3200.
        work[1 + workBase] = rows * blockSize;
        bool workspaceQuery = workLength == -1;
        // Error codes are the negated position of the bad argument: -1 rows, -2 cols, -4
        // leadingDim, -7 workLength. Only the first failing check is reported.
        if (rows < 0) {
            info = -1;
        } else if (cols < 0) {
            info = -2;
        } else if (leadingDim < System.Math.Max(1, rows)) {
            info = -4;
        } else if (workLength < System.Math.Max(1, rows) && !workspaceQuery) {
            info = -7;
        }
        if (info != 0) {
            errorLog.ReportIllegalValue(StringResources.GetString(923160388), -info);
            return;
        }
        if (workspaceQuery) {
            return;
        }
        int minDim = System.Math.Min(rows, cols);
        // An empty matrix needs no work, so only the minimal workspace of 1 is reported.
        if (minDim == 0) {
            work[1 + workBase] = 1d;
            return;
        }
        int minBlock = 2;
        int crossover = 0;
        int optimalWork = rows;
        int workRows = 0;
        // Blocking is only worth it when the block is smaller than the smaller dimension. The
        // crossover is the size below which the trailing part is reduced unblocked.
        if (blockSize > 1 && blockSize < minDim) {
            crossover = System.Math.Max(0, bufferPool.ResolveParameter(3, StringResources.GetString(923160388), StringResources.GetString(923160859), rows, cols, -1, -1));
            if (crossover < minDim) {
                workRows = rows;
                optimalWork = workRows * blockSize;
                // If the workspace is too short for the optimal block, the block shrinks to fit.
                // For example, workLength 1000 with rows 100 gives blockSize 10. If that falls
                // below minBlock, the blocked loop is skipped entirely.
                if (workLength < optimalWork) {
                    blockSize = workLength / workRows;
                    minBlock = System.Math.Max(2, bufferPool.ResolveParameter(2, StringResources.GetString(923160388), StringResources.GetString(923160859), rows, cols, -1, -1));
                }
            }
        }
        int step = 1;
        // If this condition fails, step stays at 1 and the whole matrix is reduced by the single
        // unblocked call below.
        if (blockSize >= minBlock && blockSize < minDim && crossover < minDim) {
            for (; step <= minDim - crossover; step += blockSize) {
                // The last panel may be shorter than blockSize. For example, minDim 70 and
                // blockSize 32 give panels of 32 and 32, with the rest left to the unblocked tail.
                int currentBlock = System.Math.Min(minDim - step + 1, blockSize);
                int diagonal = step + step * leadingDim + matrixBase;
                bandReducer.ReduceBand(currentBlock, cols - step + 1, ref matrix, diagonal, leadingDim, ref tau, step + tauBase, ref work, workOffset, ref innerInfo);
                // The block reflector is only formed and applied when rows remain below the
                // current panel.
                if (step + currentBlock <= rows) {
                    columnSolver.SolveTriangular(StringResources.GetString(923160432), StringResources.GetString(923160375), cols - step + 1, currentBlock, ref matrix, diagonal, leadingDim, tau, step + tauBase, ref work, workOffset, workRows);
                    assembler.ApplyPanelUpdate(StringResources.GetString(923160509), StringResources.GetString(923160699), StringResources.GetString(923160432), StringResources.GetString(923160375), rows - step - currentBlock + 1, cols - step + 1, currentBlock, matrix, diagonal, leadingDim, work, workOffset, workRows, ref matrix, step + currentBlock + step * leadingDim + matrixBase, leadingDim, ref work, currentBlock + 1 + workBase, workRows);
                }
            }
        }
        // This reduces whatever the blocked loop left, or the whole matrix when blocking was
        // skipped.
        if (step <= minDim) {
            bandReducer.ReduceBand(rows - step + 1, cols - step + 1, ref matrix, step + step * leadingDim + matrixBase, leadingDim, ref tau, step + tauBase, ref work, workOffset, ref innerInfo);
        }
        // This reports the workspace size the blocked path actually wanted, not the reduced size
        // that was used.
        work[1 + workBase] = optimalWork;
    }
}
