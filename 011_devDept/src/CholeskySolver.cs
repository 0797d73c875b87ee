/*
 * Computes the values W of a symmetric matrix given by one triangle of A, and on request also
 * writes matching vectors over A. Arguments are validated, and a size query (LWork or LIWork equal
 * to -1) only writes workspace sizes. N of 0 or 1 is handled directly. For larger N, A is scaled
 * into a safe norm range, and the blocked routine fills W plus E and Tau areas in Work. Then
 * either a value-only routine runs, or an analyzer, matrix solver and copy chain puts vectors back
 * in A. Finally W is unscaled and the optimal sizes are written to Work and IWork.
 */
using System;

internal sealed class CholeskySolver
{
    private readonly StringMatcher matcher;
    private readonly AdapterFactory adapter;
    private readonly NormCalculator normCalculator;
    private readonly BufferPool2 bufferPool;
    private readonly LayoutConverter layout;
    private readonly Initializer initializer;
    private readonly MatrixSolver matrixSolver;
    private readonly MatrixColumnScaler columnScaler;
    private readonly SignalAnalyzer analyzer;
    private readonly Filter filter;
    private readonly BlockedSolver2 blockedSolver;
    private readonly ErrorLog errorLog;

    /// <summary>
    /// Takes all twelve collaborators from the caller.
    /// </summary>
    public CholeskySolver(StringMatcher matcher, AdapterFactory adapter, NormCalculator normCalculator, BufferPool2 bufferPool, LayoutConverter layout, Initializer initializer, MatrixSolver matrixSolver, MatrixColumnScaler columnScaler, SignalAnalyzer analyzer, Filter filter, BlockedSolver2 blockedSolver, ErrorLog errorLog)
    {
        this.matcher = matcher;
        this.adapter = adapter;
        this.normCalculator = normCalculator;
        this.bufferPool = bufferPool;
        this.layout = layout;
        this.initializer = initializer;
        this.matrixSolver = matrixSolver;
        this.columnScaler = columnScaler;
        this.analyzer = analyzer;
        this.filter = filter;
        this.blockedSolver = blockedSolver;
        this.errorLog = errorLog;
    }

    /// <summary>
    /// Wires the whole collaborator graph by hand. Only one StringMatcher, ErrorLog,
    /// WorkspaceBuffer, BufferPool2 and Context are created, so all parts share them. Only the last
    /// twelve objects built are kept as fields.
    /// </summary>
    public CholeskySolver()
    {
        StringMatcher sm = new StringMatcher();
        Context context = new Context();
        SumOfSquaresHelper sumOfSquares = new SumOfSquaresHelper();
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timer = new TimerSource();
        ErrorLog log = new ErrorLog();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        PivotFinder pivotFinder = new PivotFinder();
        MagnitudeCalculator magnitude = new MagnitudeCalculator();
        ResultWriter resultWriter = new ResultWriter();
        BoundsChecker boundsChecker = new BoundsChecker();
        VectorMath4 vectorMath4 = new VectorMath4();
        TangentSolver tangentSolver = new TangentSolver();
        Counter counter = new Counter();
        SymmetricRotationSolver rotationSolver = new SymmetricRotationSolver();
        VectorSwapper swapper = new VectorSwapper();
        Buffer3 buffer3 = new Buffer3();
        VectorMath2 vectorMath2 = new VectorMath2();
        MachineParameters machine = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machine, reader, levelEstimator);
        AdapterFactory af = new AdapterFactory(sm, pipeline);
        NormCalculator nc = new NormCalculator(sumOfSquares, sm);
        BufferPool2 pool = new BufferPool2(arrayPool, timer);
        LayoutConverter lc = new LayoutConverter(sm);
        Initializer init = new Initializer(sm, af, log);
        Builder builder = new Builder(sm, log);
        GradientCalc gradient = new GradientCalc(sm, log);
        Assembler2 assembler = new Assembler2(sm, workspace, builder, gradient);
        MatrixMultiplier multiplier = new MatrixMultiplier(sm, log);
        TriangularSolver2 triangularSolver = new TriangularSolver2(sm, log);
        ColumnSolver columnSolver = new ColumnSolver(multiplier, triangularSolver, sm);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
        MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, sm);
        DenseSolver denseSolver = new DenseSolver(sm, updater, log);
        BandedKernelRunner kernelRunner = new BandedKernelRunner(sm, pool, assembler, columnSolver, denseSolver, log);
        Balancer balancer = new Balancer(sm, updater, log);
        Finalizer finalizer = new Finalizer(sm, pool, assembler, columnSolver, balancer, log);
        MatrixSolver ms = new MatrixSolver(sm, pool, kernelRunner, finalizer, log);
        Aggregator aggregator = new Aggregator(sm, sumOfSquares);
        TridiagonalEigenSolver eigenSolver = new TridiagonalEigenSolver(pivotFinder, af, magnitude, workspace, lc, resultWriter, boundsChecker, scaler, log);
        ChannelSource channel = new ChannelSource(af);
        SplineSolver splineSolver = new SplineSolver(af, tangentSolver, channel);
        AuxiliaryRoutines auxiliary = new AuxiliaryRoutines(sm);
        BlockSolver3 blockSolver = new BlockSolver3(context, vectorMath4, workspace, builder, lc, splineSolver, auxiliary, log);
        SweepCoordinator sweep = new SweepCoordinator(workspace, eigenSolver, blockSolver, resultWriter, log);
        GivensSolver givens = new GivensSolver(pivotFinder, af, magnitude, workspace, lc, resultWriter, boundsChecker, scaler, log);
        Converter converter = new Converter(context, vectorMath4, workspace, splineSolver, log);
        BSplineEvaluator bspline = new BSplineEvaluator(workspace, multiplier, boundsChecker, log);
        BandedSolver2 bandedSolver = new BandedSolver2(builder, givens, converter, bspline, resultWriter, log);
        SignalRotator rotator = new SignalRotator(af);
        SolverHelper solverHelper = new SolverHelper(sm, log);
        Normalizer normalizer = new Normalizer(sm, log);
        Reducer reducer = new Reducer(sm, af, aggregator, magnitude, counter, rotationSolver, rotator, init, auxiliary, solverHelper, normalizer, swapper, log);
        SegmentSolver segmentSolver = new SegmentSolver(workspace, builder, lc, sweep, bandedSolver, reducer, log, pool);
        Filter fl = new Filter(af, aggregator, magnitude, counter, init, normalizer, log);
        SignalAnalyzer sa = new SignalAnalyzer(sm, pool, af, aggregator, builder, lc, segmentSolver, init, auxiliary, normalizer, reducer, fl, swapper, log);
        Dispatcher2 dispatcher = new Dispatcher2(af, magnitude, vectorMath4, scaler);
        TriangularMultiplier triangularMultiplier = new TriangularMultiplier(sm, log);
        JacobianBuilder jacobian = new JacobianBuilder(buffer3, multiplier, dispatcher, scaler, triangularMultiplier, sm, vectorMath2);
        SymmetricRankUpdater rankUpdater = new SymmetricRankUpdater(sm, log);
        BandMatrixUpdater bandUpdater = new BandMatrixUpdater(sm, log);
        BandReducer2 bandReducer = new BandReducer2(buffer3, dispatcher, triangularMultiplier, bandUpdater, log, sm, vectorMath2);
        BlockedSolver2 bs = new BlockedSolver2(jacobian, rankUpdater, bandReducer, log, sm, pool);
        matcher = sm;
        adapter = af;
        normCalculator = nc;
        bufferPool = pool;
        layout = lc;
        initializer = init;
        matrixSolver = ms;
        columnScaler = scaler;
        analyzer = sa;
        filter = fl;
        blockedSolver = bs;
        errorLog = log;
    }

    public void Factorize(string Jobz, string Uplo, int N, ref double[] A, int OffsetA, int LDA, ref double[] W, int OffsetW, ref double[] Work, int OffsetWork, int LWork, ref int[] IWork, int OffsetIWork, int LIWork, ref int Info)
    {
        int lWorkMin = 0;
        int lWorkOpt = 0;
        int liWorkMin = 0;
        int liWorkOpt = 0;
        int indexE = 0;
        int indexTau = 0;
        int indexWork = 0;
        int indexWork2 = 0;
        int lWorkLeft = 0;
        int lWork2Left = 0;
        int scaled = 0;
        int innerInfo = 0;
        double normA = 0.0;
        double sigma = 0.0;
        // These offsets map 1-based indices to the flat arrays: A(i, j) is A[i + j*LDA + ca], and
        // entry k of Work, W or IWork is at k plus its offset.
        int ca = -1 - LDA + OffsetA;
        int cw = -1 + OffsetW;
        int cwork = -1 + OffsetWork;
        int ciwork = -1 + OffsetIWork;
        // Only the first characters of Jobz and Uplo are compared, and an empty string throws
        // here.
        Jobz = Jobz.Substring(0, 1);
        Uplo = Uplo.Substring(0, 1);
        // wantVectors picks the path that overwrites A with vectors. If Uplo does not match the
        // code for lower, it must match the other accepted code.
        bool wantVectors = matcher.IsSameInitial(Jobz, StringResources.GetString(923160813));
        bool lower = matcher.IsSameInitial(Uplo, StringResources.GetString(923160904));
        // On a size query the minimum-size checks are skipped, and the method returns once the
        // sizes are stored.
        bool query = LWork == -1 || LIWork == -1;
        Info = 0;
        if (!wantVectors && !matcher.IsSameInitial(Jobz, StringResources.GetString(923160896))) {
            Info = -1;
        } else if (!lower && !matcher.IsSameInitial(Uplo, StringResources.GetString(923160912))) {
            Info = -2;
        } else if (N < 0) {
            Info = -3;
        } else if (LDA < Math.Max(1, N)) {
            Info = -5;
        }
        if (Info == 0) {
            // For example, with vectors N = 4 needs 1 + 24 + 32 = 57 doubles and 3 + 20 = 23 ints,
            // while without vectors it needs 9 doubles and 1 int. The optimum adds a block size
            // from the buffer pool to 2N.
            if (N <= 1) {
                liWorkMin = 1;
                lWorkMin = 1;
                lWorkOpt = lWorkMin;
                liWorkOpt = liWorkMin;
            } else {
                if (wantVectors) {
                    liWorkMin = 3 + 5 * N;
                    lWorkMin = 1 + 6 * N + 2 * (int)Math.Pow(N, 2.0);
                } else {
                    liWorkMin = 1;
                    lWorkMin = 2 * N + 1;
                }
                lWorkOpt = Math.Max(lWorkMin, 2 * N + bufferPool.ResolveParameter(1, StringResources.GetString(923158902), Uplo, N, -1, -1, -1));
                liWorkOpt = liWorkMin;
            }
            // Sizes are stored before the LWork and LIWork checks, so they reach the caller on a
            // query and also when the given workspace is too small.
            Work[1 + cwork] = lWorkOpt;
            IWork[1 + ciwork] = liWorkOpt;
            if (LWork < lWorkMin && !query) {
                Info = -8;
            } else if (LIWork < liWorkMin && !query) {
                Info = -10;
            }
        }
        // Errors report the position of the bad argument and leave A and W untouched.
        if (Info != 0) {
            errorLog.ReportIllegalValue(StringResources.GetString(923158876), -Info);
            return;
        }
        if (query) {
            return;
        }
        if (N == 0) {
            return;
        }
        // For N = 1, the single entry is the value, and when vectors are wanted the 1x1 vector is
        // set to 1.
        if (N == 1) {
            W[1 + cw] = A[1 + LDA + ca];
            if (wantVectors) {
                A[1 + LDA + ca] = 1.0;
            }
            return;
        }
        //Scale the matrix when its norm is outside the safe range
        double safeMin = adapter.GetParameter(StringResources.GetString(923160784));
        double precision = adapter.GetParameter(StringResources.GetString(923159813));
        // smallNum is the safe minimum divided by precision. The square roots of smallNum and of
        // its reciprocal bound the norm range that is left unscaled. A norm below rootMin is
        // brought up to rootMin and one above rootMax down to rootMax, while a zero norm is never
        // scaled.
        double smallNum = safeMin / precision;
        double bigNum = 1.0 / smallNum;
        double rootMin = Math.Sqrt(smallNum);
        double rootMax = Math.Sqrt(bigNum);
        normA = normCalculator.ComputeNorm(StringResources.GetString(923160843), Uplo, N, A, OffsetA, LDA, ref Work, OffsetWork);
        scaled = 0;
        if (normA > 0.0 && normA < rootMin) {
            scaled = 1;
            sigma = rootMin / normA;
        } else if (normA > rootMax) {
            scaled = 1;
            sigma = rootMax / normA;
        }
        if (scaled == 1) {
            // W is multiplied by 1/sigma at the end to undo this scaling.
            initializer.Scale(Uplo, 0, 0, 1.0, sigma, N, N, ref A, OffsetA, LDA, ref Info);
        }
        // Work is split 1-based into E (N entries), then Tau (N entries), then the rest, and with
        // vectors an N*N block at indexWork is followed by further scratch. For N = 4: E is 1..4,
        // Tau is 5..8, indexWork = 9 and indexWork2 = 25, so LWork = 57 leaves 49 and 33 entries.
        indexE = 1;
        indexTau = indexE + N;
        indexWork = indexTau + N;
        lWorkLeft = LWork - indexWork + 1;
        indexWork2 = indexWork + N * N;
        lWork2Left = LWork - indexWork2 + 1;
        // The inner status goes into innerInfo and is not passed on to Info.
        blockedSolver.ComputeBlocked(Uplo, N, ref A, OffsetA, LDA, ref W, OffsetW, ref Work, indexE + cwork, ref Work, indexTau + cwork, ref Work, indexWork + cwork, lWorkLeft, ref innerInfo);
        // The blocked call stores its own optimal size at Work[indexWork], and 2N is added to
        // cover E and Tau.
        lWorkOpt = 2 * N + (int)Work[indexWork + cwork];
        // Without vectors only W is computed, from W and E. With vectors, the analyzer fills the N
        // x N block at indexWork, the matrix solver applies A and Tau to that block, and the block
        // is then copied into A.
        if (!wantVectors) {
            filter.ComputeEigenvalues(N, ref W, OffsetW, ref Work, indexE + cwork, ref Info);
        } else {
            analyzer.Transform(StringResources.GetString(923160880), N, ref W, OffsetW, ref Work, indexE + cwork, ref Work, indexWork + cwork, N, ref Work, indexWork2 + cwork, lWork2Left, ref IWork, OffsetIWork, LIWork, ref Info);
            matrixSolver.ComputeTransform(StringResources.GetString(923160904), Uplo, StringResources.GetString(923160896), N, N, ref A, OffsetA, LDA, Work, indexTau + cwork, ref Work, indexWork + cwork, N, ref Work, indexWork2 + cwork, lWork2Left, ref innerInfo);
            layout.Copy(StringResources.GetString(923160851), N, N, Work, indexWork + cwork, N, ref A, OffsetA, LDA);
            lWorkOpt = (int)Math.Max((double)lWorkOpt, 1 + 6 * N + 2.0 * Math.Pow(N, 2.0));
        }
        if (scaled == 1) {
            columnScaler.ScaleColumns(N, 1.0 / sigma, ref W, OffsetW, 1);
        }
        // The final sizes overwrite Work[1], which served as the first entry of E during the run.
        Work[1 + cwork] = lWorkOpt;
        IWork[1 + ciwork] = liWorkOpt;
    }
}
