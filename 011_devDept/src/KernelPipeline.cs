/// <summary>
/// Runs a multi-stage kernel on a square matrix of size order, filling the real and imaginary part
/// arrays and, on request, left and right vector sets. RunLayeredKernel checks the arguments,
/// answers workspace queries and rescales a matrix whose norm is very small or very large. It then
/// balances the matrix, passes it through BandSolver, and optionally builds vectors with
/// BandedSolver before solving with BandSolver2. Finally it transforms and normalizes the vectors
/// and undoes the scaling on the result arrays. The work array holds balance data, tau entries and
/// scratch in consecutive regions.
/// </summary>
sealed class KernelPipeline
{
    MatrixTransformer transformer;

    MatrixBalancer balancer;

    BandSolver bandSolver;

    BandSolver2 bandSystemSolver;

    ScaleNormalizer normalizer;

    LayoutConverter layoutConverter;

    SignalRotator rotator;

    Initializer initializer;

    BandedSolver bandedSolver;

    BoundsChecker boundsChecker;

    MatrixColumnScaler columnScaler;

    ResidualChecker residualChecker;

    ErrorLog errorLog;

    StringMatcher stringMatcher;

    PivotFinder pivotFinder;

    BufferPool2 bufferPool;

    AdapterFactory adapterFactory;

    NormCalculator normCalculator;

    MagnitudeCalculator magnitudeCalculator;

    VectorMath4 vectorMath;

    /// <summary>
    /// One-element buffer handed to lyr as its selection argument at offset 0.
    /// </summary>
    bool[] selection = new bool[1];

    /// <summary>
    /// One-element scratch passed to ComputeNorm at offset 0.
    /// </summary>
    double[] normWork = new double[1];

    /// <summary>
    /// Takes every collaborator from the caller, so instances can be shared between pipelines.
    /// </summary>
    public KernelPipeline(MatrixTransformer transformer, MatrixBalancer balancer, BandSolver bandSolver, BandSolver2 bandSystemSolver, ScaleNormalizer normalizer, LayoutConverter layoutConverter, SignalRotator rotator, Initializer initializer, BandedSolver bandedSolver, BoundsChecker boundsChecker, MatrixColumnScaler columnScaler, ResidualChecker residualChecker, ErrorLog errorLog, StringMatcher stringMatcher, PivotFinder pivotFinder, BufferPool2 bufferPool, AdapterFactory adapterFactory, NormCalculator normCalculator, MagnitudeCalculator magnitudeCalculator, VectorMath4 vectorMath)
    {
        this.transformer = transformer;
        this.balancer = balancer;
        this.bandSolver = bandSolver;
        this.bandSystemSolver = bandSystemSolver;
        this.normalizer = normalizer;
        this.layoutConverter = layoutConverter;
        this.rotator = rotator;
        this.initializer = initializer;
        this.bandedSolver = bandedSolver;
        this.boundsChecker = boundsChecker;
        this.columnScaler = columnScaler;
        this.residualChecker = residualChecker;
        this.errorLog = errorLog;
        this.stringMatcher = stringMatcher;
        this.pivotFinder = pivotFinder;
        this.bufferPool = bufferPool;
        this.adapterFactory = adapterFactory;
        this.normCalculator = normCalculator;
        this.magnitudeCalculator = magnitudeCalculator;
        this.vectorMath = vectorMath;
    }

    /// <summary>
    /// Builds one private object graph. The matcher, log, adapters, workspace, buffer pool and
    /// dispatcher are each passed to several collaborators, so they share state within this
    /// pipeline. One Context backs the parameter pipeline behind AdapterFactory.
    /// </summary>
    public KernelPipeline()
    {
        StringMatcher matcher = new();
        MatrixColumnScaler scaler = new();
        VectorSwapper swapper = new();
        ErrorLog log = new();
        PivotFinder pivots = new();
        Context context = new();
        Buffer3 buffer3 = new();
        MagnitudeCalculator magnitude = new();
        VectorMath4 vectors4 = new();
        WorkspaceBuffer workspace = new();
        ArrayPool arrayPool = new();
        TimerSource timer = new();
        ScaleNormalizer scaleNormalizer = new();
        BoundsChecker bounds = new();
        SumOfSquaresHelper sumOfSquares = new();
        HistoryLog history = new();
        VectorMath2 vectors2 = new();
        ComplexMath complexMath = new();
        MatrixTransformer matrixTransformer = new(matcher, scaler, swapper, log);
        MachineParameters machine = new(context);
        ArrayReader reader = new(context);
        LevelEstimator levels = new(context);
        Pipeline pipeline = new(context, machine, reader, levels);
        AdapterFactory adapters = new(matcher, pipeline);
        MatrixBalancer matrixBalancer = new(matcher, pivots, adapters, scaler, swapper, log);
        MatrixMultiplier multiplier = new(matcher, log);
        BandMatrixMultiplier bandMultiplier = new(log);
        MatrixUpdater updater = new(multiplier, bandMultiplier, matcher);
        Dispatcher2 dispatcher = new(adapters, magnitude, vectors4, scaler);
        ReflectorSolver reflector = new(updater, dispatcher, log);
        Builder builder = new(matcher, log);
        LayoutConverter layout = new(matcher);
        GradientCalc gradient = new(matcher, log);
        TriangularSolver2 triangular = new(matcher, log);
        ReflectorSolver2 reflector2 = new(buffer3, workspace, builder, multiplier, layout, dispatcher, scaler, gradient, triangular);
        Assembler2 assembler = new(matcher, workspace, builder, gradient);
        BufferPool2 buffers = new(arrayPool, timer);
        BandSolver banded = new(buffer3, reflector, builder, reflector2, assembler, gradient, log, buffers);
        ColumnIndex columnIndex = new(adapters, magnitude);
        BandLowerSolver lowerSolver = new(adapters, workspace, scaleNormalizer, columnIndex, dispatcher, bounds);
        AuxiliaryRoutines auxiliary = new(matcher);
        ColumnSolver columnSolver = new(multiplier, triangular, matcher);
        QrDecomposer qr = new(updater, scaler, log);
        // BandedSolver gets its own OrderingOptions built from the shared assembler, column
        // solver, log and buffer pool.
        BandedSolver blocked = new(new OrderingOptions(assembler, columnSolver, qr, log, buffers), log, buffers);
        NormCalculator norms = new(sumOfSquares, matcher);
        Applier applier = new(matcher, multiplier, bandMultiplier);
        SignalRotator signalRotator = new(adapters);
        InterpolationSolver interpolation = new(pivots, adapters, workspace, swapper);
        BlockRotationSolver blockRotation = new(adapters, norms, layout, columnIndex, dispatcher, applier, signalRotator, interpolation, bounds);
        PermTable permutations = new(matcher, blockRotation, log);
        SchedulePlanner schedule = new(adapters, workspace, banded, builder, scaleNormalizer, layout, lowerSolver, columnIndex, updater, dispatcher, auxiliary, blocked, permutations);
        ReportWriter report = new(adapters, builder, scaleNormalizer, layout, history, dispatcher, auxiliary, gradient);
        FactorPlanner planner = new(buffers, layout, lowerSolver, columnIndex, schedule, report);
        FactorContext factorContext = new(adapters, buffers, workspace, banded, builder, scaleNormalizer, layout, lowerSolver, columnIndex, planner, updater, dispatcher, auxiliary, blocked, permutations);
        BlockSolver2 blockSolver = new(buffers, layout, lowerSolver, columnIndex, factorContext, planner, report);
        BandSolver2 systemSolver = new(buffers, matcher, layout, lowerSolver, blockSolver, auxiliary, log);
        Initializer init = new(matcher, adapters, log);
        ScratchFactory scratch = new(adapters, complexMath);
        ResidualChecker residuals = new(matcher, pivots, vectors2, adapters, buffer3, workspace, multiplier, scratch, scaler, log, scaleNormalizer);
        transformer = matrixTransformer;
        balancer = matrixBalancer;
        bandSolver = banded;
        bandSystemSolver = systemSolver;
        normalizer = scaleNormalizer;
        layoutConverter = layout;
        rotator = signalRotator;
        initializer = init;
        bandedSolver = blocked;
        boundsChecker = bounds;
        columnScaler = scaler;
        residualChecker = residuals;
        errorLog = log;
        stringMatcher = matcher;
        pivotFinder = pivots;
        bufferPool = buffers;
        adapterFactory = adapters;
        normCalculator = norms;
        magnitudeCalculator = magnitude;
        vectorMath = vectors4;
    }

    /// <summary>
    /// Options come from the first character of jobLeft and jobRight, and matrix is order by order
    /// with 1-based indexing through base offsets. workLength -1 only stores the optimal size in
    /// work[1]. A negative info is minus the position of the bad argument, counting parameters
    /// without offsets (jobLeft 1 through workLength 13). A positive info comes back from
    /// SolveBandedSystem and limits which entries are processed afterwards.
    /// </summary>
    public void RunLayeredKernel(string jobLeft, string jobRight, int order, ref double[] matrix, int matrixOffset, int matrixStride, ref double[] realParts, int realOffset, ref double[] imagParts, int imagOffset, ref double[] leftVectors, int leftOffset, int leftStride, ref double[] rightVectors, int rightOffset, int rightStride, ref double[] work, int workOffset, int workLength, ref int info)
    {
        int column, row, workBase, workIndex, maxWork, leftBase, rightBase, low;
        double scale, norm;
        bool wantRight;
        int high, tauIndex;
        bool wantLeft;
        double targetNorm, smallNum;
        int hessWork, minWork;
        bool scaled;
        int balanceIndex, imagBase;
        double bigNum; bool query = false;
        scaled = false;
        wantLeft = false;
        wantRight = false;
        double cosine, epsilon, sine;
        // side starts as a single space and is rewritten by MathUtil.SetMid in each branch that
        // builds vectors; it reaches lyr only in those branches.
        string side = new string(' ', 1);
        hessWork = 0;
        column = 0;
        balanceIndex = 0;
        int selectOffset, normOffset, realBase;
        int status = 0;
        high = 0;
        low = 0;
        tauIndex = 0;
        workIndex = 0;
        row = 0;
        maxWork = 0;
        minWork = 0;
        int used = 0;
        norm = 0.0;
        bigNum = 0.0;
        cosine = 0.0;
        targetNorm = 0.0;
        epsilon = 0.0;
        double radius = 0.0;
        scale = 0.0;
        smallNum = 0.0;
        sine = 0.0;
        selectOffset = 0;
        normOffset = 0;
        // Bases allow 1-based (row, column) indices: leftVectors element (i, j) is at i + j *
        // leftStride + leftBase, so (1, 1) is leftOffset.
        realBase = realOffset - 1;
        imagBase = imagOffset - 1;
        leftBase = -1 - leftStride + leftOffset;
        rightBase = -1 - rightStride + rightOffset;
        workBase = workOffset - 1;
        jobLeft = jobLeft.Substring(0, 1);
        jobRight = jobRight.Substring(0, 1);
        info = 0;
        query = workLength == -1;
        wantLeft = stringMatcher.IsSameInitial(jobLeft, StringResources.GetString(923160813));
        wantRight = stringMatcher.IsSameInitial(jobRight, StringResources.GetString(923160813));
        if (!wantLeft && !stringMatcher.IsSameInitial(jobLeft, StringResources.GetString(923160896)))
        {
            info = -1;
        }
        else if (!wantRight && !stringMatcher.IsSameInitial(jobRight, StringResources.GetString(923160896)))
        {
            info = -2;
        }
        else if (order < 0)
        {
            info = -3;
        }
        else if (matrixStride < System.Math.Max(1, order))
        {
            info = -5;
        }
        else if (leftStride < 1 || (wantLeft && leftStride < order))
        {
            info = -9;
        }
        else if (rightStride < 1 || (wantRight && rightStride < order))
        {
            info = -11;
        }
        // Order 0 needs 1 entry. Otherwise the minimum is 4 * order with vectors or 3 * order
        // without, and maxWork takes the largest of the tuned sizes and the nested solver's reply.
        if (info == 0)
        {
            if (order == 0)
            {
                minWork = 1;
                maxWork = 1;
            }
            else
            {
                // Baseline: two order-length regions plus order times the tuned block size, e.g.
                // order 100 with block 32 gives 200 + 3200 = 3400.
                maxWork = 2 * order + order * bufferPool.ResolveParameter(1, StringResources.GetString(923160484), StringResources.GetString(923160859), order, 1, order, 0);
                if (wantLeft)
                {
                    minWork = 4 * order;
                    maxWork = System.Math.Max(maxWork, 2 * order + (order - 1) * bufferPool.ResolveParameter(1, StringResources.GetString(923160471), StringResources.GetString(923160859), order, 1, order, -1));
                    // Nested workspace query: SolveBandedSystem is called with length -1, and its
                    // reply in work[1] becomes hessWork, which is counted after the order entries
                    // that precede its region.
                    bandSystemSolver.SolveBandedSystem(StringResources.GetString(923160720), StringResources.GetString(923160813), order, 1, order, ref matrix, matrixOffset, matrixStride, ref realParts, realOffset, ref imagParts, imagOffset, ref leftVectors, leftOffset, leftStride, ref work, workOffset, -1, ref info);
                    hessWork = (int)work[1 + workBase];
                    maxWork = System.Math.Max(maxWork, System.Math.Max(order + 1, order + hessWork));
                    maxWork = System.Math.Max(maxWork, 4 * order);
                }
                else if (wantRight)
                {
                    minWork = 4 * order;
                    maxWork = System.Math.Max(maxWork, 2 * order + (order - 1) * bufferPool.ResolveParameter(1, StringResources.GetString(923160471), StringResources.GetString(923160859), order, 1, order, -1));
                    bandSystemSolver.SolveBandedSystem(StringResources.GetString(923160720), StringResources.GetString(923160813), order, 1, order, ref matrix, matrixOffset, matrixStride, ref realParts, realOffset, ref imagParts, imagOffset, ref rightVectors, rightOffset, rightStride, ref work, workOffset, -1, ref info);
                    hessWork = (int)work[1 + workBase];
                    maxWork = System.Math.Max(maxWork, System.Math.Max(order + 1, order + hessWork));
                    maxWork = System.Math.Max(maxWork, 4 * order);
                }
                else
                {
                    minWork = 3 * order;
                    bandSystemSolver.SolveBandedSystem(StringResources.GetString(923160749), StringResources.GetString(923160896), order, 1, order, ref matrix, matrixOffset, matrixStride, ref realParts, realOffset, ref imagParts, imagOffset, ref rightVectors, rightOffset, rightStride, ref work, workOffset, -1, ref info);
                    hessWork = (int)work[1 + workBase];
                    maxWork = System.Math.Max(maxWork, System.Math.Max(order + 1, order + hessWork));
                }
                maxWork = System.Math.Max(maxWork, minWork);
            }
            // The size is stored before the length check, so a caller that gets -13 still learns
            // what to allocate.
            work[1 + workBase] = maxWork;
            if (workLength < minWork && !query)
            {
                info = -13;
            }
        }
        // ReportIllegalValue receives the positive argument position, and no computation runs.
        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923160458), -info);
        }
        else if (!query)
        {
            if (order != 0)
            {
                // smallNum becomes the square root of the normalized second parameter divided by
                // the first, and bigNum its reciprocal. A nonzero norm below smallNum is scaled up
                // to it, a norm above bigNum is scaled down to it, and a zero norm is left alone.
                epsilon = adapterFactory.GetParameter(StringResources.GetString(923160888));
                smallNum = adapterFactory.GetParameter(StringResources.GetString(923160720));
                bigNum = 1.0 / smallNum;
                normalizer.Normalize(ref smallNum, ref bigNum);
                smallNum = System.Math.Sqrt(smallNum) / epsilon;
                bigNum = 1.0 / smallNum;
                norm = normCalculator.ComputeNorm(StringResources.GetString(923160843), order, order, matrix, matrixOffset, matrixStride, ref normWork, normOffset);
                scaled = false;
                if (norm > 0.0 && norm < smallNum)
                {
                    scaled = true;
                    targetNorm = smallNum;
                }
                else if (norm > bigNum)
                {
                    scaled = true;
                    targetNorm = bigNum;
                }
                if (scaled)
                {
                    initializer.Scale(StringResources.GetString(923160835), 0, 0, norm, targetNorm, order, order, ref matrix, matrixOffset, matrixStride, ref status);
                }
                // Work layout: balance data from index 1, tau entries from 1 + order, then
                // scratch. Order 5 gives 1 to 5, 6 to 10, and scratch from 11 with workLength - 10
                // entries.
                balanceIndex = 1;
                // low and high come back from BalanceMatrix and are passed to every later solver
                // call and transform.
                balancer.BalanceMatrix(StringResources.GetString(923160805), order, ref matrix, matrixOffset, matrixStride, ref low, ref high, ref work, balanceIndex + workBase, ref status);
                tauIndex = balanceIndex + order;
                workIndex = tauIndex + order;
                bandSolver.SolveBanded(order, low, high, ref matrix, matrixOffset, matrixStride, ref work, tauIndex + workBase, ref work, workIndex + workBase, workLength - workIndex + 1, ref status);
                if (wantLeft)
                {
                    // The vectors start as a copy of the processed matrix and are built by
                    // FactorizeBlock from it and the tau entries; side gets a different resource
                    // letter in each branch for lyr.
                    MathUtil.SetMid(ref side, StringResources.GetString(923160904));
                    layoutConverter.Copy(StringResources.GetString(923160904), order, order, matrix, matrixOffset, matrixStride, ref leftVectors, leftOffset, leftStride);
                    bandedSolver.FactorizeBlock(order, low, high, ref leftVectors, leftOffset, leftStride, work, tauIndex + workBase, ref work, workIndex + workBase, workLength - workIndex + 1, ref status);
                    // The tau region is not read after this point, so scratch restarts there and
                    // the solver gets order more entries.
                    workIndex = tauIndex;
                    bandSystemSolver.SolveBandedSystem(StringResources.GetString(923160720), StringResources.GetString(923160813), order, low, high, ref matrix, matrixOffset, matrixStride, ref realParts, realOffset, ref imagParts, imagOffset, ref leftVectors, leftOffset, leftStride, ref work, workIndex + workBase, workLength - workIndex + 1, ref info);
                    // With both sets wanted, the right vectors are a copy of the left ones before
                    // post-processing.
                    if (wantRight)
                    {
                        MathUtil.SetMid(ref side, StringResources.GetString(923160805));
                        layoutConverter.Copy(StringResources.GetString(923160757), order, order, leftVectors, leftOffset, leftStride, ref rightVectors, rightOffset, rightStride);
                    }
                }
                else if (wantRight)
                {
                    MathUtil.SetMid(ref side, StringResources.GetString(923160765));
                    layoutConverter.Copy(StringResources.GetString(923160904), order, order, matrix, matrixOffset, matrixStride, ref rightVectors, rightOffset, rightStride);
                    bandedSolver.FactorizeBlock(order, low, high, ref rightVectors, rightOffset, rightStride, work, tauIndex + workBase, ref work, workIndex + workBase, workLength - workIndex + 1, ref status);
                    workIndex = tauIndex;
                    bandSystemSolver.SolveBandedSystem(StringResources.GetString(923160720), StringResources.GetString(923160813), order, low, high, ref matrix, matrixOffset, matrixStride, ref realParts, realOffset, ref imagParts, imagOffset, ref rightVectors, rightOffset, rightStride, ref work, workIndex + workBase, workLength - workIndex + 1, ref info);
                }
                else
                {
                    workIndex = tauIndex;
                    bandSystemSolver.SolveBandedSystem(StringResources.GetString(923160749), StringResources.GetString(923160896), order, low, high, ref matrix, matrixOffset, matrixStride, ref realParts, realOffset, ref imagParts, imagOffset, ref rightVectors, rightOffset, rightStride, ref work, workIndex + workBase, workLength - workIndex + 1, ref info);
                }
                // Post-processing runs only when info is not positive; a positive info skips it
                // but still reaches the rescaling below.
                if (info <= 0)
                {
                    if (wantLeft | wantRight)
                    {
                        // lyr works on the wanted vector sets, using work from workIndex as
                        // scratch, and writes its count into used.
                        residualChecker.lyr(side, StringResources.GetString(923160805), ref selection, selectOffset, order, matrix, matrixOffset, matrixStride, ref leftVectors, leftOffset, leftStride, ref rightVectors, rightOffset, rightStride, order, ref used, ref work, workIndex + workBase, ref status);
                    }
                    if (wantLeft)
                    {
                        // ApplyTransform uses the balance data kept at the start of work, with low
                        // and high, on the vector columns.
                        transformer.ApplyTransform(StringResources.GetString(923160805), StringResources.GetString(923160904), order, low, high, work, balanceIndex + workBase, order, ref leftVectors, leftOffset, leftStride, ref status);
                        // Columns are sorted by their imaginary entry. A zero entry means a single
                        // column, scaled by the reciprocal of its ComputeNorm result. A positive
                        // entry means the column and the next one form a pair. A column with a
                        // negative entry is untouched by either branch.
                        for (column = 1; column <= order; column++)
                        {
                            if (imagParts[column + imagBase] == 0.0)
                            {
                                scale = 1.0 / vectorMath.ComputeNorm(order, leftVectors, 1 + column * leftStride + leftBase, 1);
                                columnScaler.ScaleColumns(order, scale, ref leftVectors, 1 + column * leftStride + leftBase, 1);
                            }
                            else if (imagParts[column + imagBase] > 0.0)
                            {
                                // Both columns of a pair share one factor, the reciprocal of Hypot
                                // of their two norms, so the pair is scaled as one.
                                scale = 1.0 / magnitudeCalculator.Hypot(vectorMath.ComputeNorm(order, leftVectors, 1 + column * leftStride + leftBase, 1), vectorMath.ComputeNorm(order, leftVectors, 1 + (column + 1) * leftStride + leftBase, 1));
                                columnScaler.ScaleColumns(order, scale, ref leftVectors, 1 + column * leftStride + leftBase, 1);
                                columnScaler.ScaleColumns(order, scale, ref leftVectors, 1 + (column + 1) * leftStride + leftBase, 1);
                                // work then holds each row's sum of squares over the pair.
                                // FindPivotIndex picks a row from it, and a rotation built from
                                // that row's two entries is applied to both columns. The second
                                // column's entry in that row is then set to exactly 0.
                                for (row = 1; row <= order; row++)
                                {
                                    work[workIndex + row - 1 + workBase] = System.Math.Pow(leftVectors[row + column * leftStride + leftBase], 2.0) + System.Math.Pow(leftVectors[row + (column + 1) * leftStride + leftBase], 2.0);
                                }
                                row = pivotFinder.FindPivotIndex(order, work, workIndex + workBase, 1);
                                rotator.ComputeScaledRotation(leftVectors[row + column * leftStride + leftBase], leftVectors[row + (column + 1) * leftStride + leftBase], ref cosine, ref sine, ref radius);
                                boundsChecker.ApplyRotation(order, ref leftVectors, 1 + column * leftStride + leftBase, 1, ref leftVectors, 1 + (column + 1) * leftStride + leftBase, 1, cosine, sine);
                                leftVectors[row + (column + 1) * leftStride + leftBase] = 0.0;
                            }
                        }
                    }
                    if (wantRight)
                    {
                        // The right vectors get the same treatment, with their own side letter for
                        // ApplyTransform.
                        transformer.ApplyTransform(StringResources.GetString(923160805), StringResources.GetString(923160765), order, low, high, work, balanceIndex + workBase, order, ref rightVectors, rightOffset, rightStride, ref status);
                        for (column = 1; column <= order; column++)
                        {
                            if (imagParts[column + imagBase] == 0.0)
                            {
                                scale = 1.0 / vectorMath.ComputeNorm(order, rightVectors, 1 + column * rightStride + rightBase, 1);
                                columnScaler.ScaleColumns(order, scale, ref rightVectors, 1 + column * rightStride + rightBase, 1);
                            }
                            else if (imagParts[column + imagBase] > 0.0)
                            {
                                scale = 1.0 / magnitudeCalculator.Hypot(vectorMath.ComputeNorm(order, rightVectors, 1 + column * rightStride + rightBase, 1), vectorMath.ComputeNorm(order, rightVectors, 1 + (column + 1) * rightStride + rightBase, 1));
                                columnScaler.ScaleColumns(order, scale, ref rightVectors, 1 + column * rightStride + rightBase, 1);
                                columnScaler.ScaleColumns(order, scale, ref rightVectors, 1 + (column + 1) * rightStride + rightBase, 1);
                                for (row = 1; row <= order; row++)
                                {
                                    work[workIndex + row - 1 + workBase] = System.Math.Pow(rightVectors[row + column * rightStride + rightBase], 2.0) + System.Math.Pow(rightVectors[row + (column + 1) * rightStride + rightBase], 2.0);
                                }
                                row = pivotFinder.FindPivotIndex(order, work, workIndex + workBase, 1);
                                rotator.ComputeScaledRotation(rightVectors[row + column * rightStride + rightBase], rightVectors[row + (column + 1) * rightStride + rightBase], ref cosine, ref sine, ref radius);
                                boundsChecker.ApplyRotation(order, ref rightVectors, 1 + column * rightStride + rightBase, 1, ref rightVectors, 1 + (column + 1) * rightStride + rightBase, 1, cosine, sine);
                                rightVectors[row + (column + 1) * rightStride + rightBase] = 0.0;
                            }
                        }
                    }
                }
                // Undoes the matrix scaling on the result arrays by scaling from targetNorm back
                // to norm; only entries info + 1 to order are covered, e.g. order 8 and info 3
                // give entries 4 to 8.
                if (scaled)
                {
                    initializer.Scale(StringResources.GetString(923160835), 0, 0, targetNorm, norm, order - info, 1, ref realParts, info + 1 + realBase, System.Math.Max(order - info, 1), ref status);
                    initializer.Scale(StringResources.GetString(923160835), 0, 0, targetNorm, norm, order - info, 1, ref imagParts, info + 1 + imagBase, System.Math.Max(order - info, 1), ref status);
                    // When info is positive, the first low - 1 entries are rescaled as well.
                    if (info > 0)
                    {
                        initializer.Scale(StringResources.GetString(923160835), 0, 0, targetNorm, norm, low - 1, 1, ref realParts, realOffset, order, ref status);
                        initializer.Scale(StringResources.GetString(923160835), 0, 0, targetNorm, norm, low - 1, 1, ref imagParts, imagOffset, order, ref status);
                    }
                }
            }
            // Written again because work served as scratch.
            work[1 + workBase] = maxWork;
        }
    }
}
