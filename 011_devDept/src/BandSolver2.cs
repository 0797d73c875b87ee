/*
 * Validates arguments for an order-by-order matrix stored column-major with 1-based row and column
 * indexing, fills realParts and imagParts from the diagonal for rows outside low..high, and sends
 * the low..high range to one of two solvers. Matrices larger than a crossover from bufferPool.jcg
 * (never below 11) go to blockSolver.eks. Smaller ones go to lowerSolver.ComputeSchurForm, and if
 * that returns a positive info the range is retried through eks, padded into a private 49-by-49
 * buffer when order is below 49. work[1] holds at least max(1, order) on every return.
 */
using System;

internal sealed class BandSolver2
{
    private BufferPool2 bufferPool;

    private StringMatcher stringMatcher;

    private LayoutConverter layoutConverter;

    private BandLowerSolver lowerSolver;

    private BlockSolver2 blockSolver;

    private AuxiliaryRoutines auxiliary;

    private ErrorLog errorLog;

    /// <summary>
    /// Scratch 49-by-49 column-major matrix (2401 = 49 * 49) that small matrices are padded into
    /// before the retry through eks; it is reused by every call on the same instance.
    /// </summary>
    private double[] localMatrix = new double[2401];

    /// <summary>
    /// Work array of length 49 passed to eks with localMatrix in place of the caller's work array.
    /// </summary>
    private double[] localWork = new double[49];

    /// <summary>
    /// Takes ready-made collaborators; SolveBandedSystem uses all seven of them.
    /// </summary>
    public BandSolver2(
        BufferPool2 bufferPool,
        StringMatcher stringMatcher,
        LayoutConverter layoutConverter,
        BandLowerSolver lowerSolver,
        BlockSolver2 blockSolver,
        AuxiliaryRoutines auxiliary,
        ErrorLog errorLog)
    {
        this.bufferPool = bufferPool;
        this.stringMatcher = stringMatcher;
        this.layoutConverter = layoutConverter;
        this.lowerSolver = lowerSolver;
        this.blockSolver = blockSolver;
        this.auxiliary = auxiliary;
        this.errorLog = errorLog;
    }

    /// <summary>
    /// Builds the whole collaborator graph itself. Each object is created after the objects it
    /// receives, and single instances such as stringMatcher, errorLog, workspace and dispatcher are
    /// handed to many consumers. Only seven of the objects end up in fields; the rest are reached
    /// only as dependencies of those seven.
    /// </summary>
    public BandSolver2()
    {
        StringMatcher stringMatcher;
        ErrorLog errorLog;
        AdapterFactory adapterFactory;
        LayoutConverter layoutConverter;
        BufferPool2 bufferPool;
        Dispatcher2 dispatcher;
        WorkspaceBuffer workspace;
        ColumnIndex columnIndex;
        Builder builder;
        BandLowerSolver lowerSolver;
        ScaleNormalizer scaleNormalizer;
        MatrixMultiplier multiplier;
        MatrixUpdater updater;
        GradientCalc gradient;
        AuxiliaryRoutines auxiliary;
        MatrixColumnScaler columnScaler;
        MagnitudeCalculator magnitude;
        BoundsChecker boundsChecker;
        Buffer3 buffer;
        BandMatrixMultiplier bandMultiplier;
        TriangularSolver2 triangularSolver;
        Assembler2 assembler;
        BandSolver bandSolver;
        BandedSolver bandedSolver;
        PermTable permTable;
        ReportWriter reportWriter;
        FactorPlanner factorPlanner;
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timer = new TimerSource();
        stringMatcher = new StringMatcher();
        Context context = new Context();
        workspace = new WorkspaceBuffer();
        scaleNormalizer = new ScaleNormalizer();
        magnitude = new MagnitudeCalculator();
        VectorMath4 vectorMath = new VectorMath4();
        columnScaler = new MatrixColumnScaler();
        boundsChecker = new BoundsChecker();
        buffer = new Buffer3();
        errorLog = new ErrorLog();
        SumOfSquaresHelper sumOfSquares = new SumOfSquaresHelper();
        PivotFinder pivotFinder = new PivotFinder();
        VectorSwapper swapper = new VectorSwapper();
        HistoryLog history = new HistoryLog();
        bufferPool = new BufferPool2(arrayPool, timer);
        layoutConverter = new LayoutConverter(stringMatcher);
        MachineParameters machine = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machine, reader, levelEstimator);
        adapterFactory = new AdapterFactory(stringMatcher, pipeline);
        columnIndex = new ColumnIndex(adapterFactory, magnitude);
        dispatcher = new Dispatcher2(adapterFactory, magnitude, vectorMath, columnScaler);
        lowerSolver = new BandLowerSolver(adapterFactory, workspace, scaleNormalizer, columnIndex, dispatcher, boundsChecker);
        multiplier = new MatrixMultiplier(stringMatcher, errorLog);
        bandMultiplier = new BandMatrixMultiplier(errorLog);
        updater = new MatrixUpdater(multiplier, bandMultiplier, stringMatcher);
        ReflectorSolver reflectorSolver = new ReflectorSolver(updater, dispatcher, errorLog);
        builder = new Builder(stringMatcher, errorLog);
        gradient = new GradientCalc(stringMatcher, errorLog);
        triangularSolver = new TriangularSolver2(stringMatcher, errorLog);
        ReflectorSolver2 reflectorSolver2 = new ReflectorSolver2(buffer, workspace, builder, multiplier, layoutConverter, dispatcher, columnScaler, gradient, triangularSolver);
        assembler = new Assembler2(stringMatcher, workspace, builder, gradient);
        bandSolver = new BandSolver(buffer, reflectorSolver, builder, reflectorSolver2, assembler, gradient, errorLog, bufferPool);
        auxiliary = new AuxiliaryRoutines(stringMatcher);
        ColumnSolver columnSolver = new ColumnSolver(multiplier, triangularSolver, stringMatcher);
        QrDecomposer qrDecomposer = new QrDecomposer(updater, columnScaler, errorLog);
        bandedSolver = new BandedSolver(new OrderingOptions(assembler, columnSolver, qrDecomposer, errorLog, bufferPool), errorLog, bufferPool);
        NormCalculator normCalculator = new NormCalculator(sumOfSquares, stringMatcher);
        Applier applier = new Applier(stringMatcher, multiplier, bandMultiplier);
        SignalRotator rotator = new SignalRotator(adapterFactory);
        InterpolationSolver interpolation = new InterpolationSolver(pivotFinder, adapterFactory, workspace, swapper);
        BlockRotationSolver rotationSolver = new BlockRotationSolver(adapterFactory, normCalculator, layoutConverter, columnIndex, dispatcher, applier, rotator, interpolation, boundsChecker);
        permTable = new PermTable(stringMatcher, rotationSolver, errorLog);
        SchedulePlanner schedulePlanner = new SchedulePlanner(adapterFactory, workspace, bandSolver, builder, scaleNormalizer, layoutConverter, lowerSolver, columnIndex, updater, dispatcher, auxiliary, bandedSolver, permTable);
        reportWriter = new ReportWriter(adapterFactory, builder, scaleNormalizer, layoutConverter, history, dispatcher, auxiliary, gradient);
        factorPlanner = new FactorPlanner(bufferPool, layoutConverter, lowerSolver, columnIndex, schedulePlanner, reportWriter);
        FactorContext factorContext = new FactorContext(adapterFactory, bufferPool, workspace, bandSolver, builder, scaleNormalizer, layoutConverter, lowerSolver, columnIndex, factorPlanner, updater, dispatcher, auxiliary, bandedSolver, permTable);
        // blockSolver comes last because it needs factorContext and factorPlanner, which in turn
        // depend on most of the objects built above.
        BlockSolver2 blockSolver = new BlockSolver2(bufferPool, layoutConverter, lowerSolver, columnIndex, factorContext, factorPlanner, reportWriter);
        this.bufferPool = bufferPool;
        this.stringMatcher = stringMatcher;
        this.layoutConverter = layoutConverter;
        this.lowerSolver = lowerSolver;
        this.blockSolver = blockSolver;
        this.auxiliary = auxiliary;
        this.errorLog = errorLog;
    }

    public void SolveBandedSystem(
        string job,
        string compZ,
        int order,
        int low,
        int high,
        ref double[] matrix,
        int matrixOffset,
        int leadingDim,
        ref double[] realParts,
        int realOffset,
        ref double[] imagParts,
        int imagOffset,
        ref double[] vectors,
        int vectorOffset,
        int vectorLeadingDim,
        ref double[] work,
        int workOffset,
        int workLength,
        ref int info)
    {
        int index ;
        bool wantSchur, wantVectors;
        int workBase, crossover, matrixBase;
        int localOffset = 0;
        int unconverged ;
        bool initVectors, query;
        int realBase, imagBase;
        int localBase = -50;
        int localWorkOffset = 0;
        index = 0;
        unconverged = 0;
        crossover = 0;
        initVectors = false;
        query = false;
        wantSchur = false;
        wantVectors = false;
        // The base offsets turn 1-based (row, column) pairs into flat indexes: matrix[i + j *
        // leadingDim + matrixBase] is element (i, j) in column-major order. So (1, 1) lands on
        // matrixOffset, and with leadingDim 10, (2, 3) lands on matrixOffset + 21.
        matrixBase = -1 - leadingDim + matrixOffset;
        realBase = -1 + realOffset;
        imagBase = -1 + imagOffset;
        workBase = -1 + workOffset;
        // Only the first character of each option string takes part in the comparisons below.
        job = job.Substring(0, 1);
        compZ = compZ.Substring(0, 1);
        // The flags come from comparisons with option letters held as resources; wantVectors is
        // also true for one further compZ option besides the initVectors one.
        wantSchur = stringMatcher.ulv(job, StringResources.GetString(923160720));
        initVectors = stringMatcher.ulv(compZ, StringResources.GetString(923160880));
        wantVectors = initVectors || stringMatcher.ulv(compZ, StringResources.GetString(923160813));
        // work[1] is written before validation, so even a rejected call leaves max(1, order)
        // there.
        work[1 + workBase] = Convert.ToDouble(Math.Max(1, order));
        // A workLength of -1 marks a size query, and it also exempts the call from the work length
        // check that gives -13.
        query = workLength == -1;
        info = 0;
        // The checks run in argument order and stop at the first failure, so info holds one
        // negative code for the earliest bad argument. job and compZ each accept one option beyond
        // the ones that set the flags.
        if (!stringMatcher.ulv(job, StringResources.GetString(923160749)) && !wantSchur)
        {
            info = -1;
        }
        else if (!stringMatcher.ulv(compZ, StringResources.GetString(923160896)) && !wantVectors)
        {
            info = -2;
        }
        else if (order < 0)
        {
            info = -3;
        }
        else if (low < 1 || low > Math.Max(1, order))
        {
            info = -4;
        }
        else if (high < Math.Min(low, order) || high > order)
        {
            info = -5;
        }
        else if (leadingDim < Math.Max(1, order))
        {
            info = -7;
        }
        else if (vectorLeadingDim < 1 || wantVectors && vectorLeadingDim < Math.Max(1, order))
        {
            info = -11;
        }
        else if (workLength < Math.Max(1, order) && !query)
        {
            info = -13;
        }

        // errorLog receives the code as a positive number, and the matrix, vectors and result
        // arrays are left untouched.
        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923159752), -info);
            return;
        }

        // An empty matrix is valid and needs no further work once its arguments pass.
        if (order == 0)
        {
            return;
        }

        // A query hands the call to eks with the caller's work array, then raises work[1] to at
        // least max(1, order) and returns before any result entries are set here.
        if (query)
        {
            blockSolver.eks(wantSchur, wantVectors, order, low, high, ref matrix, matrixOffset, leadingDim, ref realParts, realOffset, ref imagParts, imagOffset, low, high, ref vectors, vectorOffset, vectorLeadingDim, ref work, workOffset, workLength, ref info);
            work[1 + workBase] = Math.Max(Convert.ToDouble(Math.Max(1, order)), work[1 + workBase]);
            return;
        }

        // Rows below low and above high take their values straight from the diagonal, with zero in
        // imagParts. With order 6, low 2 and high 4, rows 1, 5 and 6 are filled this way.
        index = 1;
        while (index <= low - 1)
        {
            realParts[index + realBase] = matrix[index + index * leadingDim + matrixBase];
            imagParts[index + imagBase] = 0d;
            index = (int)Math.Round(index + 1d);
        }

        index = high + 1;
        while (index <= order)
        {
            realParts[index + realBase] = matrix[index + index * leadingDim + matrixBase];
            imagParts[index + imagBase] = 0d;
            index = (int)Math.Round(index + 1d);
        }

        // When initVectors is set, auxiliary.smg is called with 0 and 1 on the order-by-order
        // vectors array before either solver runs.
        if (initVectors)
        {
            auxiliary.smg(StringResources.GetString(923160851), order, order, 0d, 1d, ref vectors, vectorOffset, vectorLeadingDim);
        }

        // A one-row active range needs no solver call: its diagonal entry is the whole result.
        if (low == high)
        {
            realParts[low + realBase] = matrix[low + low * leadingDim + matrixBase];
            imagParts[low + imagBase] = 0d;
            return;
        }

        // The crossover comes from bufferPool.jcg, keyed by the first letters of job and compZ. It
        // is raised to at least 11, so orders up to 11 always take the lowerSolver path.
        crossover =  bufferPool.jcg(12, StringResources.GetString(923159752), MathUtil.fol(job, 1, 1) + MathUtil.fol(compZ, 1, 1), order, low, high, workLength);
        crossover = Math.Max(11, crossover);
        if (order > crossover)
        {
            blockSolver.eks(wantSchur, wantVectors, order, low, high, ref matrix, matrixOffset, leadingDim, ref realParts, realOffset, ref imagParts, imagOffset, low, high, ref vectors, vectorOffset, vectorLeadingDim, ref work, workOffset, workLength, ref info);
        }
        else
        {
            lowerSolver.ComputeSchurForm(wantSchur, wantVectors, order, low, high, ref matrix, matrixOffset, leadingDim, ref realParts, realOffset, ref imagParts, imagOffset, low, high, ref vectors, vectorOffset, vectorLeadingDim, ref info);
            // A positive info from lowerSolver is kept in unconverged and passed to eks as the
            // upper end of the active range. low and high are still passed in the later pair of
            // range arguments.
            if (info > 0)
            {
                unconverged =  info;
                // From order 49 up, eks works on the caller's arrays directly; smaller matrices
                // are first embedded in localMatrix, so eks receives a 49-by-49 problem.
                if (order >= 49)
                {
                    blockSolver.eks(wantSchur, wantVectors, order, low, unconverged, ref matrix, matrixOffset, leadingDim, ref realParts, realOffset, ref imagParts, imagOffset, low, high, ref vectors, vectorOffset, vectorLeadingDim, ref work, workOffset, workLength, ref info);
                }
                else
                {
                    // Example with order 10: the 10-by-10 matrix is copied into the top-left of
                    // localMatrix and entry (11, 10) is zeroed. auxiliary.smg is then given rows
                    // 1..49 of columns 11..49 with 0 and 0, and eks runs with order 49 and
                    // localWork.
                    layoutConverter.Copy(StringResources.GetString(923160851), order, order, matrix, matrixOffset, leadingDim, ref localMatrix, localOffset, 49);
                    localMatrix[order + 1 + order * 49 + localBase] = 0d;
                    auxiliary.smg(StringResources.GetString(923160851), 49, 49 - order, 0d, 0d, ref localMatrix, 1 + (order + 1) * 49 + localBase, 49);
                    blockSolver.eks(wantSchur, wantVectors, 49, low, unconverged, ref localMatrix, localOffset, 49, ref realParts, realOffset, ref imagParts, imagOffset, low, high, ref vectors, vectorOffset, vectorLeadingDim, ref localWork, localWorkOffset, 49, ref info);
                    // The top-left order-by-order block is copied back only when the final matrix
                    // is wanted or eks returned a nonzero info.
                    if (wantSchur || info != 0)
                    {
                        layoutConverter.Copy(StringResources.GetString(923160851), order, order, localMatrix, localOffset, 49, ref matrix, matrixOffset, leadingDim);
                    }
                }
            }
        }

        // auxiliary.smg gets the (order - 2)-square region whose top-left corner is row 3, column
        // 1, with 0 and 0. For order 3 that region is just entry (3, 1); orders of 2 or less skip
        // the call.
        if (wantSchur || info != 0)
        {
            if (order > 2)
            {
                auxiliary.smg(StringResources.GetString(923160904), order - 2, order - 2, 0d, 0d, ref matrix, 3 + leadingDim + matrixBase, leadingDim);
            }
        }

        // The last write keeps any larger value a solver put in work[1], but never lets it drop
        // below max(1, order).
        work[1 + workBase] = Math.Max(Convert.ToDouble(Math.Max(1, order)), work[1 + workBase]);
    }
}
