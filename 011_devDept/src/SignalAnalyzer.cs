/*
 * Computes eigenvalues and, when asked, eigenvectors of the symmetric tridiagonal matrix given by
 * diagonal and offDiagonal, splitting it into independent blocks. Transform takes its mode from
 * the first letter of job, validates its arguments and can answer a workspace-size query. It sends
 * value-only problems to filter, small ones to reducer and large blocks to divideStage. Large
 * blocks are scaled by their norm around the divide stage, and block eigenvectors are merged back
 * into vectors. After a split, the eigenvalues are sorted with matching vector columns swapped.
 * The constructor builds one shared graph of helpers around a single matcher and errorLog.
 */
using System;
using System.Linq;

internal sealed class SignalAnalyzer
{

    private StringMatcher matcher;
    private BufferPool2 bufferPool;
    private AdapterFactory adapterFactory;
    private Aggregator aggregator;
    private Builder builder;
    private LayoutConverter layoutConverter;
    private DivideStage divideStage;
    private Initializer initializer;
    private AuxiliaryRoutines auxiliary;
    private Normalizer normalizer;
    private Reducer reducer;
    private Filter filter;
    private VectorSwapper swapper;
    private ErrorLog errorLog;

    public SignalAnalyzer(StringMatcher matcher, BufferPool2 bufferPool, AdapterFactory adapterFactory, Aggregator aggregator, Builder builder, LayoutConverter layoutConverter, DivideStage divideStage, Initializer initializer, AuxiliaryRoutines auxiliary, Normalizer normalizer, Reducer reducer, Filter filter, VectorSwapper swapper, ErrorLog errorLog)
    {
        this.matcher = matcher;
        this.bufferPool = bufferPool;
        this.adapterFactory = adapterFactory;
        this.aggregator = aggregator;
        this.builder = builder;
        this.layoutConverter = layoutConverter;
        this.divideStage = divideStage;
        this.initializer = initializer;
        this.auxiliary = auxiliary;
        this.normalizer = normalizer;
        this.reducer = reducer;
        this.filter = filter;
        this.swapper = swapper;
        this.errorLog = errorLog;
    }

    /// <summary>
    /// Builds each helper once and shares it: one StringMatcher, ErrorLog, WorkspaceBuffer,
    /// AdapterFactory and Context feed most of the graph, so messages from all stages reach the
    /// same log. Construction follows dependencies; for example, Context comes before
    /// MachineParameters, and Pipeline before AdapterFactory.
    /// </summary>
    public SignalAnalyzer()
    {
        ErrorLog errorLog;
        StringMatcher matcher = new StringMatcher();
        AdapterFactory adapterFactory;
        WorkspaceBuffer workspace;
        LayoutConverter layoutConverter;
        MagnitudeCalculator magnitude;
        ResultWriter resultWriter;
        Builder builder;
        BoundsChecker boundsChecker;
        Aggregator aggregator;
        AuxiliaryRoutines auxiliary;
        Initializer initializer;
        Normalizer normalizer;
        PivotFinder pivotFinder;
        MatrixColumnScaler columnScaler;
        VectorMath4 vectorMath;
        Counter counter;
        VectorSwapper swapper;
        BufferPool2 bufferPool;
        SecularRootFinder rootFinder;
        Reducer reducer;
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timer = new TimerSource();
        Context context = new Context();
        SumOfSquaresHelper sumOfSquares = new SumOfSquaresHelper();
        errorLog = new ErrorLog();
        workspace = new WorkspaceBuffer();
        pivotFinder = new PivotFinder();
        magnitude = new MagnitudeCalculator();
        resultWriter = new ResultWriter();
        boundsChecker = new BoundsChecker();
        columnScaler = new MatrixColumnScaler();
        vectorMath = new VectorMath4();
        TangentSolver tangentSolver = new TangentSolver();
        counter = new Counter();
        SymmetricRotationSolver rotationSolver = new SymmetricRotationSolver();
        swapper = new VectorSwapper();
        bufferPool = new BufferPool2(arrayPool, timer);
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        adapterFactory = new AdapterFactory(matcher, pipeline);
        aggregator = new Aggregator(matcher, sumOfSquares);
        builder = new Builder(matcher, errorLog);
        layoutConverter = new LayoutConverter(matcher);
        DeflationHelper deflationHelper = new DeflationHelper(pivotFinder, adapterFactory, magnitude, workspace, layoutConverter, resultWriter, boundsChecker, columnScaler, errorLog);
        ChannelSource channelSource = new ChannelSource(adapterFactory);
        rootFinder = new SecularRootFinder(adapterFactory, tangentSolver, channelSource);
        auxiliary = new AuxiliaryRoutines(matcher);
        BlockSolver3 blockSolver = new BlockSolver3(context, vectorMath, workspace, builder, layoutConverter, rootFinder, auxiliary, errorLog);
        MergeStep mergeStep = new MergeStep(workspace, deflationHelper, blockSolver, resultWriter, errorLog);
        DeflationStep deflationStep = new DeflationStep(pivotFinder, adapterFactory, magnitude, workspace, layoutConverter, resultWriter, boundsChecker, columnScaler, errorLog);
        RootUpdater rootUpdater = new RootUpdater(context, vectorMath, workspace, rootFinder, errorLog);
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, errorLog);
        SubproblemHelper subproblemHelper = new SubproblemHelper(workspace, multiplier, boundsChecker, errorLog);
        MergeHelper mergeHelper = new MergeHelper(builder, deflationStep, rootUpdater, subproblemHelper, resultWriter, errorLog);
        SignalRotator rotator = new SignalRotator(adapterFactory);
        initializer = new Initializer(matcher, adapterFactory, errorLog);
        SolverHelper solverHelper = new SolverHelper(matcher, errorLog);
        normalizer = new Normalizer(matcher, errorLog);
        reducer = new Reducer(matcher, adapterFactory, aggregator, magnitude, counter, rotationSolver, rotator, initializer, auxiliary, solverHelper, normalizer, swapper, errorLog);
        DivideStage divideStage = new DivideStage(workspace, builder, layoutConverter, mergeStep, mergeHelper, reducer, errorLog, bufferPool);
        Filter filter = new Filter(adapterFactory, aggregator, magnitude, counter, initializer, normalizer, errorLog);
        this.matcher = matcher;
        this.bufferPool = bufferPool;
        this.adapterFactory = adapterFactory;
        this.aggregator = aggregator;
        this.builder = builder;
        this.layoutConverter = layoutConverter;
        this.divideStage = divideStage;
        this.initializer = initializer;
        this.auxiliary = auxiliary;
        this.normalizer = normalizer;
        this.reducer = reducer;
        this.filter = filter;
        this.swapper = swapper;
        this.errorLog = errorLog;
    }

    public void Transform(string job, int size, ref double[] diagonal, int diagonalOffset, ref double[] offDiagonal, int offDiagonalOffset, ref double[] vectors, int vectorsOffset, int leadingDim, ref double[] work, int workOffset, int workLength, ref int[] intWork, int intWorkOffset, int intWorkLength, ref int info)
    {
        int start;
        int blockSize;
        int mode;
        int diagonalBase;
        int finish;
        int levels;
        int current;
        int candidate;
        int intWorkMin;
        int workMin;
        int offDiagonalBase;
        int vectorsBase;
        int workBase;
        int outer;
        double norm;
        int minIndex;
        int storeOffset;
        bool query = false;
        bool failed = false;
        finish = 0;
        current = 0;
        mode = 0;
        outer = 0;
        candidate = 0;
        minIndex = 0;
        levels = 0;
        intWorkMin = 0;
        workMin = 0;
        blockSize = 0;
        int smallSize = 0;
        start = 0;
        storeOffset = 0;
        double minValue;
        int rowStart = 0;
        double epsilon = 0.0d;
        norm = 0.0d;
        minValue = 0.0d;
        double tiny = 0.0d;
        // Bases turn 1-based indices into array positions; vectors uses column-major addressing as
        // vectors[r + c*leadingDim + vectorsBase].
        diagonalBase = -1 + diagonalOffset;
        offDiagonalBase = -1 + offDiagonalOffset;
        vectorsBase = -1 - leadingDim + vectorsOffset;
        workBase = -1 + workOffset;
        int intWorkBase = -1 + intWorkOffset;
        // Only the first character of job is used; an empty or null job throws here.
        job = job.Substring(0, 1);
        info = 0;
        // A length of -1 in either workspace means a size query: the minimums are written to the
        // first elements and the call returns without computing.
        query = workLength == -1 || intWorkLength == -1;
        if (matcher.IsSameInitial(job, StringResources.GetString(923160896)))
        {
            mode = 0;
        }
        else if (matcher.IsSameInitial(job, StringResources.GetString(923160813)))
        {
            mode = 1;
        }
        else if (matcher.IsSameInitial(job, StringResources.GetString(923160880)))
        {
            mode = 2;
        }
        else
        {
            mode = -1;
        }

        if (mode < 0)
        {
            info = -1;
        }
        else if (size < 0)
        {
            info = -2;
        }
        else if (leadingDim < 1 || mode > 0 && leadingDim < Math.Max(1, size))
        {
            // leadingDim must be at least 1, and at least size when vectors are wanted. Error
            // codes are argument positions, reported through errorLog as -info.
            info = -6;
        }

        if (info == 0)
        {
            // smallSize is the size, from the tuning query, at or below which reducer handles a
            // problem or block directly instead of divideStage.
            smallSize = bufferPool.QueryParameter(9, StringResources.GetString(923158941), StringResources.GetString(923160859), 0, 0, 0, 0);
            if (size <= 1 || mode == 0)
            {
                intWorkMin = 1;
                workMin = 1;
            }
            else if (size <= smallSize)
            {
                intWorkMin = 1;
                workMin = 2 * (size - 1);
            }
            else
            {
                // levels becomes the ceiling of log2(size): truncation gives the floor, and each
                // check adds one while 2^levels is still below size, which also absorbs rounding.
                // For size 100 this gives 6, then 7 since 64 < 100, kept at 7.
                levels = Convert.ToInt32(Math.Truncate(Math.Log(Convert.ToDouble(size)) / Math.Log(2.0d)));
                if (Math.Pow(2.0d, levels) < size)
                {
                    levels++;
                }

                if (Math.Pow(2.0d, levels) < size)
                {
                    levels++;
                }

                if (mode == 1)
                {
                    // For size 100 and levels 7 this asks for 1 + 300 + 1400 + 30000 = 31701
                    // doubles and 6 + 600 + 3500 = 4106 ints.
                    workMin = 1 + 3 * size + 2 * size * levels + 3 * (int)Math.Pow(size, 2.0d);
                    intWorkMin = 6 + 6 * size + 5 * size * levels;
                }
                else if (mode == 2)
                {
                    // For size 100: 1 + 400 + 10000 = 10401 doubles and 3 + 500 = 503 ints.
                    workMin = 1 + 4 * size + (int)Math.Pow(size, 2.0d);
                    intWorkMin = 3 + 5 * size;
                }
            }

            // The minimums are stored before the length checks, so both queries and rejected calls
            // see them.
            work[1 + workBase] = workMin;
            intWork[1 + intWorkBase] = intWorkMin;
            if (workLength < workMin && !query)
            {
                info = -8;
            }
            else if (intWorkLength < intWorkMin && !query)
            {
                info = -10;
            }
        }

        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923158941), -info);
            return;
        }

        if (query)
        {
            return;
        }

        if (size == 0)
        {
            return;
        }

        // A 1 by 1 matrix is already diagonal; its single vector entry is set to 1 when vectors
        // are wanted.
        if (size == 1)
        {
            if (mode != 0)
            {
                vectors[1 + leadingDim + vectorsBase] = 1.0d;
            }

            return;
        }

        // Value-only runs go to filter for the whole matrix, and problems no larger than smallSize
        // go to reducer; neither path splits into blocks or sorts here.
        if (mode == 0)
        {
            filter.ComputeEigenvalues(size, ref diagonal, diagonalOffset, ref offDiagonal, offDiagonalOffset, ref info);
        }
        else if (size <= smallSize)
        {
            reducer.Reduce(job, size, ref diagonal, diagonalOffset, ref offDiagonal, offDiagonalOffset, ref vectors, vectorsOffset, leadingDim, ref work, workOffset, ref info);
        }
        else
        {
            if (mode == 1)
            {
                // In mode 1, the first size*size doubles of work receive block vectors, so the
                // copy area starts after them; mode 2 needs no copy area.
                storeOffset = 1 + size * size;
            }
            else
            {
                storeOffset = 1;
            }

            if (mode == 2)
            {
                // Mode 2 first fills vectors through SetMatrix with 0.0 and 1.0; each block then
                // writes only its own diagonal square of it.
                auxiliary.SetMatrix(StringResources.GetString(923160291), size, size, 0.0d, 1.0d, ref vectors, vectorsOffset, leadingDim);
            }

            norm = aggregator.ComputeNorm(StringResources.GetString(923160843), size, diagonal, diagonalOffset, offDiagonal, offDiagonalOffset);
            // A zero norm leaves diagonal as it is and skips splitting and sorting.
            if (norm != 0.0d)
            {
                epsilon = adapterFactory.GetParameter(StringResources.GetString(923160827));
                start = 1;
                while (true)
                {
                    if (start > size)
                    {
                        break;
                    }

                    finish = start;
                    while (true)
                    {
                        if (finish >= size)
                        {
                            break;
                        }

                        // An off-diagonal entry no larger than
                        // epsilon*sqrt|d(finish)|*sqrt|d(finish+1)| ends the block. With d = 4 and
                        // 9 and epsilon 1e-16, tiny is 6e-16, so an entry of 1e-17 splits there.
                        tiny = epsilon * Math.Sqrt(Math.Abs(diagonal[finish + diagonalBase])) * Math.Sqrt(Math.Abs(diagonal[finish + 1 + diagonalBase]));
                        if (!(Math.Abs(offDiagonal[finish + offDiagonalBase]) > tiny))
                        {
                            break;
                        }

                        finish++;
                    }

                    blockSize = finish - start + 1;
                    // A 1 by 1 block is decoupled from its neighbours and needs no work.
                    if (blockSize == 1)
                    {
                        start = finish + 1;
                    }
                    else
                    {
                        if (blockSize > smallSize)
                        {
                            norm = aggregator.ComputeNorm(StringResources.GetString(923160843), blockSize, diagonal, start + diagonalBase, offDiagonal, start + offDiagonalBase);
                            // The block is scaled with the pair (norm, 1.0) for the divide stage;
                            // afterwards only the diagonal is scaled back with (1.0, norm).
                            initializer.Scale(StringResources.GetString(923160835), 0, 0, norm, 1.0d, blockSize, 1, ref diagonal, start + diagonalBase, blockSize, ref info);
                            initializer.Scale(StringResources.GetString(923160835), 0, 0, norm, 1.0d, blockSize - 1, 1, ref offDiagonal, start + offDiagonalBase, blockSize - 1, ref info);
                            if (mode == 1)
                            {
                                // In mode 1, the block's columns of vectors span all size rows, so
                                // they start at row 1; in mode 2 they start at row start.
                                rowStart = 1;
                            }
                            else
                            {
                                rowStart = start;
                            }

                            divideStage.Solve(mode, size, blockSize, ref diagonal, start + diagonalBase, ref offDiagonal, start + offDiagonalBase, ref vectors, rowStart + start * leadingDim + vectorsBase, leadingDim, ref work, 1 + workBase, size, ref work, storeOffset + workBase, ref intWork, intWorkOffset, ref info);
                            if (info != 0)
                            {
                                // divideStage reports a failure as row*(blockSize+1)+column within
                                // the block; this maps it to the same form over the whole matrix.
                                // For example, blockSize 10, start 21, size 50 and info 25 (2 and
                                // 3) becomes 22*51 + 3 + 20 = 1145.
                                info = (info / (blockSize + 1) + start - 1) * (size + 1) + MathUtil.Modulo(info, blockSize + 1) + start - 1;
                                failed = true;
                                break;
                            }

                            initializer.Scale(StringResources.GetString(923160835), 0, 0, 1.0d, norm, blockSize, 1, ref diagonal, start + diagonalBase, blockSize, ref info);
                        }
                        else
                        {
                            if (mode == 1)
                            {
                                // Mode 1 solves the block into work, copies the block's size by
                                // blockSize columns of vectors to the store area, then multiplies
                                // that copy by the block's vectors back into those columns.
                                reducer.Reduce(StringResources.GetString(923160880), blockSize, ref diagonal, start + diagonalBase, ref offDiagonal, start + offDiagonalBase, ref work, workOffset, blockSize, ref work, blockSize * blockSize + 1 + workBase, ref info);
                                layoutConverter.Copy(StringResources.GetString(923160851), size, blockSize, vectors, 1 + start * leadingDim + vectorsBase, leadingDim, ref work, storeOffset + workBase, size);
                                builder.Multiply(StringResources.GetString(923160896), StringResources.GetString(923160896), size, blockSize, blockSize, 1.0d, work, storeOffset + workBase, size, work, workOffset, blockSize, 0.0d, ref vectors, 1 + start * leadingDim + vectorsBase, leadingDim);
                            }
                            else if (mode == 2)
                            {
                                reducer.Reduce(StringResources.GetString(923160880), blockSize, ref diagonal, start + diagonalBase, ref offDiagonal, start + offDiagonalBase, ref vectors, start + start * leadingDim + vectorsBase, leadingDim, ref work, workOffset, ref info);
                            }
                            else
                            {
                                filter.ComputeEigenvalues(blockSize, ref diagonal, start + diagonalBase, ref offDiagonal, start + offDiagonalBase, ref info);
                            }

                            if (info != 0)
                            {
                                // A small-block failure reports start*(size+1)+finish, naming the
                                // block's first and last index.
                                info = start * (size + 1) + finish;
                                failed = true;
                                break;
                            }
                        }

                        start = finish + 1;
                    }
                }

                // Sorting runs only when the last block is smaller than the matrix, that is, after
                // a split, and only if no block failed.
                if (!failed && blockSize != size)
                {
                    if (mode == 0)
                    {
                        normalizer.SortInPlace(StringResources.GetString(923160880), size, ref diagonal, diagonalOffset, ref info);
                    }
                    else
                    {
                        // Selection sort into ascending order: each pass finds the smallest
                        // remaining eigenvalue and, if it is not already in place, swaps it in
                        // together with its column of vectors. For 3, 1, 2 the first pass gives 1,
                        // 3, 2 and the second gives 1, 2, 3.
                        outer = 2;
                        for (; outer <= size; outer++)
                        {
                            current = outer - 1;
                            minIndex = current;
                            minValue = diagonal[current + diagonalBase];
                            candidate = outer;
                            for (; candidate <= size; candidate++)
                            {
                                if (diagonal[candidate + diagonalBase] < minValue)
                                {
                                    minIndex = candidate;
                                    minValue = diagonal[candidate + diagonalBase];
                                }
                            }

                            if (minIndex != current)
                            {
                                diagonal[minIndex + diagonalBase] = diagonal[current + diagonalBase];
                                diagonal[current + diagonalBase] = minValue;
                                swapper.SwapVectors(size, ref vectors, 1 + current * leadingDim + vectorsBase, 1, ref vectors, 1 + minIndex * leadingDim + vectorsBase, 1);
                            }
                        }
                    }
                }
            }
        }

        // The block solves may overwrite work's first element, so the minimums are written again
        // before returning.
        work[1 + workBase] = workMin;
        intWork[1 + intWorkBase] = intWorkMin;
    }

}
