/*
 * Computes eigenvalues, and optionally eigenvectors, of a symmetric band matrix held in band
 * storage. It validates the arguments and workspace sizes and scales the band if its norm lies
 * outside a safe range. It then reduces the band to tridiagonal form and either finds eigenvalues
 * alone through the filter, or solves the tridiagonal problem with the analyzer and multiplies the
 * result by the reduction's matrix. The default constructor builds the whole helper graph and
 * shares one StringMatcher, ErrorLog, workspace and adapter factory among many helpers; the other
 * constructor takes the eleven collaborators directly.
 */
#nullable disable

using System;

internal sealed class SolverPipeline2
{
    private StringMatcher matcher;
    /// <summary>
    /// Supplies the two machine constants that set the scaling thresholds.
    /// </summary>
    private AdapterFactory parameters;
    private Mapper mapper;
    private Builder builder;
    private LayoutConverter layoutConverter;
    private Initializer initializer;
    private Assembler assembler;
    private MatrixColumnScaler columnScaler;
    private SignalAnalyzer analyzer;
    private Filter filter;
    private ErrorLog errorLog;

    /// <summary>
    /// Takes every collaborator ready-made, so callers can share or substitute them.
    /// </summary>
    public SolverPipeline2(StringMatcher matcher, AdapterFactory parameters, Mapper mapper, Builder builder, LayoutConverter layoutConverter, Initializer initializer, Assembler assembler, MatrixColumnScaler columnScaler, SignalAnalyzer analyzer, Filter filter, ErrorLog errorLog)
    {
        this.matcher = matcher;
        this.parameters = parameters;
        this.mapper = mapper;
        this.builder = builder;
        this.layoutConverter = layoutConverter;
        this.initializer = initializer;
        this.assembler = assembler;
        this.columnScaler = columnScaler;
        this.analyzer = analyzer;
        this.filter = filter;
        this.errorLog = errorLog;
    }

    /// <summary>
    /// Shared helpers are created first because several constructors below take the same instances;
    /// only eleven of the objects built here are kept in fields.
    /// </summary>
    public SolverPipeline2()
    {
        StringMatcher stringMatcher = new StringMatcher();
        Context context = new Context();
        SumOfSquaresHelper sumOfSquares = new SumOfSquaresHelper();
        ErrorLog log = new ErrorLog();
        Buffer2 buffer = new Buffer2();
        RotationApplier rotationApplier = new RotationApplier();
        Collector collector = new Collector();
        BoundsChecker boundsChecker = new BoundsChecker();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timerSource = new TimerSource();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        PivotFinder pivotFinder = new PivotFinder();
        MagnitudeCalculator magnitude = new MagnitudeCalculator();
        ResultWriter resultWriter = new ResultWriter();
        VectorMath4 vectorMath = new VectorMath4();
        TangentSolver tangentSolver = new TangentSolver();
        Counter counter = new Counter();
        SymmetricRotationSolver rotationSolver = new SymmetricRotationSolver();
        VectorSwapper swapper = new VectorSwapper();
        // One Context is shared by the machine-parameter, reader, estimator and pipeline objects
        // that feed the adapter factory.
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        AdapterFactory adapterFactory = new AdapterFactory(stringMatcher, pipeline);
        Mapper bandMapper = new Mapper(sumOfSquares, stringMatcher);
        Builder matrixBuilder = new Builder(stringMatcher, log);
        LayoutConverter converterOfLayout = new LayoutConverter(stringMatcher);
        Initializer matrixInitializer = new Initializer(stringMatcher, adapterFactory, log);
        SignalRotator signalRotator = new SignalRotator(adapterFactory);
        AuxiliaryRoutines auxiliary = new AuxiliaryRoutines(stringMatcher);
        Assembler matrixAssembler = new Assembler(buffer, rotationApplier, signalRotator, collector, auxiliary, boundsChecker, log, stringMatcher);
        BufferPool2 bufferPool = new BufferPool2(arrayPool, timerSource);
        Aggregator aggregator = new Aggregator(stringMatcher, sumOfSquares);
        TridiagonalEigenSolver tridiagonalSolver = new TridiagonalEigenSolver(pivotFinder, adapterFactory, magnitude, workspace, converterOfLayout, resultWriter, boundsChecker, scaler, log);
        ChannelSource channelSource = new ChannelSource(adapterFactory);
        SplineSolver splineSolver = new SplineSolver(adapterFactory, tangentSolver, channelSource);
        BlockSolver3 blockSolver = new BlockSolver3(context, vectorMath, workspace, matrixBuilder, converterOfLayout, splineSolver, auxiliary, log);
        SweepCoordinator sweepCoordinator = new SweepCoordinator(workspace, tridiagonalSolver, blockSolver, resultWriter, log);
        GivensSolver givensSolver = new GivensSolver(pivotFinder, adapterFactory, magnitude, workspace, converterOfLayout, resultWriter, boundsChecker, scaler, log);
        Converter converter = new Converter(context, vectorMath, workspace, splineSolver, log);
        MatrixMultiplier multiplier = new MatrixMultiplier(stringMatcher, log);
        BSplineEvaluator splineEvaluator = new BSplineEvaluator(workspace, multiplier, boundsChecker, log);
        BandedSolver2 bandedSolver = new BandedSolver2(matrixBuilder, givensSolver, converter, splineEvaluator, resultWriter, log);
        SolverHelper solverHelper = new SolverHelper(stringMatcher, log);
        Normalizer normalizer = new Normalizer(stringMatcher, log);
        Reducer reducer = new Reducer(stringMatcher, adapterFactory, aggregator, magnitude, counter, rotationSolver, signalRotator, matrixInitializer, auxiliary, solverHelper, normalizer, swapper, log);
        SegmentSolver segmentSolver = new SegmentSolver(workspace, matrixBuilder, converterOfLayout, sweepCoordinator, bandedSolver, reducer, log, bufferPool);
        Filter eigenvalueFilter = new Filter(adapterFactory, aggregator, magnitude, counter, matrixInitializer, normalizer, log);
        SignalAnalyzer signalAnalyzer = new SignalAnalyzer(stringMatcher, bufferPool, adapterFactory, aggregator, matrixBuilder, converterOfLayout, segmentSolver, matrixInitializer, auxiliary, normalizer, reducer, eigenvalueFilter, swapper, log);
        matcher = stringMatcher;
        parameters = adapterFactory;
        mapper = bandMapper;
        builder = matrixBuilder;
        layoutConverter = converterOfLayout;
        initializer = matrixInitializer;
        assembler = matrixAssembler;
        // This is the same MatrixColumnScaler instance given to the tridiagonal and Givens
        // solvers; here it undoes the norm scaling of the eigenvalues.
        columnScaler = scaler;
        analyzer = signalAnalyzer;
        filter = eigenvalueFilter;
        errorLog = log;
    }

    /// <summary>
    /// On return, info is 0 on success, negative for a rejected argument, or whatever the scaling
    /// and eigenvalue steps set. The first elements of work and integerWork receive the minimum
    /// workspace sizes.
    /// </summary>
    public void SolveBanded(string job, string triangle, int order, int bandwidth, ref double[] band, int bandOffset, int bandStride, ref double[] eigenvalues, int eigenvaluesOffset, ref double[] vectors, int vectorsOffset, int vectorsStride, ref double[] work, int workOffset, int workLength, ref int[] integerWork, int integerWorkOffset, int integerWorkLength, ref int info)
    {
        bool wantVectors = false;
        bool lower = false;
        bool query = false;
        int minIntegerWork;
        int minWork;
        int reduceInfo = 0;
        // Base offsets let the body use 1-based indices. With bandOffset 0 and bandStride 5, band
        // element (1, 1) is 1 + 5 + (-1 - 5 + 0), which is vector index 0.
        int bandBase = -1 - bandStride + bandOffset;
        int eigenvaluesBase = -1 + eigenvaluesOffset;
        int vectorsBase = -1 - vectorsStride + vectorsOffset;
        int workBase = -1 + workOffset;
        int integerWorkBase = -1 + integerWorkOffset;
        // Only the first character of job and triangle is examined, and Substring throws on an
        // empty string.
        job = job.Substring(0, 1);
        triangle = triangle.Substring(0, 1);
        wantVectors = matcher.IsSameInitial(job, StringResources.GetString(923160813));
        lower = matcher.IsSameInitial(triangle, StringResources.GetString(923160904));
        // A length of -1 for either workspace marks a size query: arguments are checked and the
        // minimum sizes are written, but nothing is computed.
        query = workLength == -1 || integerWorkLength == -1;
        info = 0;
        // Minimum sizes: with vectors, order 4 needs 3 + 20 = 23 integers and 1 + 20 + 32 = 53
        // doubles. Eigenvalues alone need 2 * order doubles and one integer, and order 0 or 1
        // needs one of each.
        if (order <= 1)
        {
            minIntegerWork = 1;
            minWork = 1;
        }
        else if (wantVectors)
        {
            minIntegerWork = 3 + 5 * order;
            minWork = 1 + 5 * order + 2 * (int)Math.Pow(order, 2.0);
        }
        else
        {
            minIntegerWork = 1;
            minWork = 2 * order;
        }
        // Checks run in order and only the first failure sets info, each with its own negative
        // code.
        if (!wantVectors && !matcher.IsSameInitial(job, StringResources.GetString(923160896)))
        {
            info = -1;
        }
        else if (!lower && !matcher.IsSameInitial(triangle, StringResources.GetString(923160912)))
        {
            info = -2;
        }
        else if (order < 0)
        {
            info = -3;
        }
        else if (bandwidth < 0)
        {
            info = -4;
        }
        else if (bandStride < bandwidth + 1)
        {
            info = -6;
        }
        else if (vectorsStride < 1 || (wantVectors && vectorsStride < order))
        {
            info = -9;
        }
        if (info == 0)
        {
            // Sizes are written before the length checks, so a query, or a caller whose arrays are
            // too short, can still read them.
            work[1 + workBase] = minWork;
            integerWork[1 + integerWorkBase] = minIntegerWork;
            // Short workspaces count as errors only outside a query.
            if (workLength < minWork && !query)
            {
                info = -11;
            }
            else if (integerWorkLength < minIntegerWork && !query)
            {
                info = -13;
            }
        }
        if (info != 0)
        {
            // The error log receives the code as a positive number, and the method returns before
            // the band is touched.
            errorLog.ReportIllegalValue(StringResources.GetString(923158967), -info);
            return;
        }
        // Queries and empty matrices stop here, after validation.
        if (query || order == 0)
        {
            return;
        }
        // A 1 x 1 matrix is its own eigenvalue: the single band element is copied, and its
        // eigenvector is the unit value.
        if (order == 1)
        {
            eigenvalues[1 + eigenvaluesBase] = band[1 + bandStride + bandBase];
            if (wantVectors)
            {
                vectors[1 + vectorsStride + vectorsBase] = 1.0;
            }
            return;
        }
        // The thresholds are derived from smallNumber = safeMinimum / precision; the norm is kept
        // between sqrt(smallNumber) and sqrt(1 / smallNumber).
        double safeMinimum = parameters.GetParameter(StringResources.GetString(923160784));
        double precision = parameters.GetParameter(StringResources.GetString(923159813));
        double smallNumber = safeMinimum / precision;
        double bigNumber = 1.0 / smallNumber;
        double minNorm = Math.Sqrt(smallNumber);
        double maxNorm = Math.Sqrt(bigNumber);
        // The mapper computes the norm on the band as stored and uses work as scratch.
        double norm = mapper.ComputeNorm(StringResources.GetString(923160843), triangle, order, bandwidth, band, bandOffset, bandStride, ref work, workOffset);
        int scaled = 0;
        double sigma = 0.0;
        // A nonzero norm below minNorm is scaled up and one above maxNorm is scaled down, by sigma
        // = bound / norm; if minNorm were 1e-146 and the norm 1e-200, sigma would be 1e54. A zero
        // norm is left unscaled.
        if (norm > 0.0 && norm < minNorm)
        {
            scaled = 1;
            sigma = minNorm / norm;
        }
        else if (norm > maxNorm)
        {
            scaled = 1;
            sigma = maxNorm / norm;
        }
        if (scaled == 1)
        {
            // The initializer multiplies the stored band by sigma; the storage code passed depends
            // on whether the lower or the upper triangle is held.
            if (lower)
            {
                initializer.Scale(StringResources.GetString(923160805), bandwidth, bandwidth, 1.0, sigma, order, order, ref band, bandOffset, bandStride, ref info);
            }
            else
            {
                initializer.Scale(StringResources.GetString(923160234), bandwidth, bandwidth, 1.0, sigma, order, order, ref band, bandOffset, bandStride, ref info);
            }
        }
        // work is split into 1-based regions: the off-diagonal from 1, an order x order matrix
        // from 1 + order, and the rest from 1 + order + order^2. For order 4 these start at 1, 5
        // and 21, which leaves workLength - 20 entries for the last region.
        int offDiagonal = 1;
        int vectorWork = offDiagonal + order;
        int extraWork = vectorWork + order * order;
        int extraWorkLength = workLength - extraWork + 1;
        // Reduction writes the tridiagonal diagonal into eigenvalues and the off-diagonal into the
        // first work region. It writes its transformation into vectors, with the second region as
        // scratch.
        assembler.ReduceToTridiagonal(job, triangle, order, bandwidth, ref band, bandOffset, bandStride, ref eigenvalues, eigenvaluesOffset, ref work, offDiagonal + workBase, ref vectors, vectorsOffset, vectorsStride, ref work, vectorWork + workBase, ref reduceInfo);
        if (!wantVectors)
        {
            // Eigenvalues only: the filter works in place on the diagonal and off-diagonal.
            filter.ComputeEigenvalues(order, ref eigenvalues, eigenvaluesOffset, ref work, offDiagonal + workBase, ref info);
        }
        else
        {
            // The analyzer leaves the tridiagonal eigenvectors in the order x order region. They
            // are multiplied by the matrix already in vectors into the third region, which is then
            // copied back into vectors.
            analyzer.Transform(StringResources.GetString(923160880), order, ref eigenvalues, eigenvaluesOffset, ref work, offDiagonal + workBase, ref work, vectorWork + workBase, order, ref work, extraWork + workBase, extraWorkLength, ref integerWork, integerWorkOffset, integerWorkLength, ref info);
            builder.MultiplyMatrices(StringResources.GetString(923160896), StringResources.GetString(923160896), order, order, order, 1.0, vectors, vectorsOffset, vectorsStride, work, vectorWork + workBase, order, 0.0, ref work, extraWork + workBase, order);
            layoutConverter.Copy(StringResources.GetString(923160851), order, order, work, extraWork + workBase, order, ref vectors, vectorsOffset, vectorsStride);
        }
        if (scaled == 1)
        {
            // Multiplying the eigenvalues by 1 / sigma undoes the earlier scaling of the band.
            columnScaler.ScaleColumns(order, 1.0 / sigma, ref eigenvalues, eigenvaluesOffset, 1);
        }
        // The minimum sizes are written again because the computation used both workspaces as
        // scratch.
        work[1 + workBase] = minWork;
        integerWork[1 + integerWorkBase] = minIntegerWork;
    }
}
