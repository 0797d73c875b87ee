using System;

internal sealed class Reducer
{
    private StringMatcher stringMatcher;
    private AdapterFactory adapterFactory;
    private Aggregator aggregator;
    private MagnitudeCalculator magnitude;
    private Counter counter;
    private SymmetricRotationSolver rotationSolver;
    private SignalRotator signalRotator;
    private Initializer initializer;
    private AuxiliaryRoutines auxiliary;
    private SolverHelper helper;
    private Normalizer normalizer;
    private VectorSwapper swapper;
    private ErrorLog errorLog;

    public Reducer(StringMatcher stringMatcher, AdapterFactory adapterFactory, Aggregator aggregator, MagnitudeCalculator magnitude, Counter counter, SymmetricRotationSolver rotationSolver, SignalRotator signalRotator, Initializer initializer, AuxiliaryRoutines auxiliary, SolverHelper helper, Normalizer normalizer, VectorSwapper swapper, ErrorLog errorLog)
    {
        this.stringMatcher = stringMatcher;
        this.adapterFactory = adapterFactory;
        this.aggregator = aggregator;
        this.magnitude = magnitude;
        this.counter = counter;
        this.rotationSolver = rotationSolver;
        this.signalRotator = signalRotator;
        this.initializer = initializer;
        this.auxiliary = auxiliary;
        this.helper = helper;
        this.normalizer = normalizer;
        this.swapper = swapper;
        this.errorLog = errorLog;
    }

    public Reducer()
    {
        // One Context, StringMatcher and ErrorLog are shared by all helpers. Errors from
        // Initializer, SolverHelper and Normalizer therefore land in the same log this class
        // reports to.
        StringMatcher matcher = new StringMatcher();
        Context context = new Context();
        ErrorLog log;
        AdapterFactory factory;
        SumOfSquaresHelper squares = new SumOfSquaresHelper();
        MagnitudeCalculator magnitudeCalculator = new MagnitudeCalculator();
        Counter pairCounter = new Counter();
        SymmetricRotationSolver solver = new SymmetricRotationSolver();
        log = new ErrorLog();
        VectorSwapper vectorSwapper = new VectorSwapper();
        MachineParameters machine = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator estimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machine, reader, estimator);
        factory = new AdapterFactory(matcher, pipeline);
        Aggregator normAggregator = new Aggregator(matcher, squares);
        SignalRotator rotator = new SignalRotator(factory);
        Initializer scaler = new Initializer(matcher, factory, log);
        AuxiliaryRoutines routines = new AuxiliaryRoutines(matcher);
        SolverHelper solverHelper = new SolverHelper(matcher, log);
        Normalizer sorter = new Normalizer(matcher, log);
        stringMatcher = matcher;
        adapterFactory = factory;
        aggregator = normAggregator;
        magnitude = magnitudeCalculator;
        counter = pairCounter;
        rotationSolver = solver;
        signalRotator = rotator;
        initializer = scaler;
        auxiliary = routines;
        helper = solverHelper;
        normalizer = sorter;
        swapper = vectorSwapper;
        errorLog = log;
    }

    /// <summary>
    /// Computes eigenvalues, and optionally eigenvectors, of a symmetric tridiagonal matrix by
    /// implicit shifted iteration. On return diagonal holds the eigenvalues and offDiagonal is
    /// overwritten.
    /// </summary>
    public void ComputeSymmetricEigen(string job, int order, ref double[] diagonal, int diagonalOffset, ref double[] offDiagonal, int offDiagonalOffset, ref double[] vectors, int vectorsOffset, int leadingDimension, ref double[] work, int workOffset, ref int info)
    {
        int low = 0, high = 0, savedLow = 0, savedHigh = 0;
        int start = 0, split = 0, lastOffIndex = 0, lastIndex = 0;
        int iterations = 0, maxIterations = 0, scaleMode = 0;
        int index = 0, count = 0, mode = 0;
        double norm = 0d, test = 0d, pivot = 0d, g = 0d, radius = 0d;
        double cosine = 0d, sine = 0d, f = 0d, bValue = 0d;
        double root1 = 0d, root2 = 0d;
        double eps = 0d, eps2 = 0d, tiny = 0d, safeMax = 0d, safeMin = 0d;
        bool converged = false;
        // The bases shift every array to 1-based indexing. diagonal[i + dBase] is element i for i
        // in 1..order, and offDiagonal[i + eBase] couples elements i and i + 1.
        int dBase = -1 + diagonalOffset;
        int eBase = -1 + offDiagonalOffset;
        // vectors is column-major with leading dimension leadingDimension. vectors[r + c *
        // leadingDimension + zBase] is entry (r, c), 1-based, so (1, 1) lands on vectorsOffset.
        int zBase = -1 - leadingDimension + vectorsOffset;
        int workBase = -1 + workOffset;
        // job must be non-empty; only its first character selects the mode.
        job = job.Substring(0, 1);
        info = 0;
        if (stringMatcher.IsSameInitial(job, StringResources.GetString(923160896)))
        {
            mode = 0;
        }
        else if (stringMatcher.IsSameInitial(job, StringResources.GetString(923160813)))
        {
            mode = 1;
        }
        else if (stringMatcher.IsSameInitial(job, StringResources.GetString(923160880)))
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
        else if (order < 0)
        {
            info = -2;
        }
        else if (leadingDimension < 1 || mode > 0 && leadingDimension < global::System.Math.Max(1, order))
        {
            info = -6;
        }
        // A negative info names the failing argument check. The log receives it as a positive
        // number, and nothing is computed.
        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923158928), -info);
            return;
        }
        if (order == 0)
        {
            return;
        }
        // A 1x1 matrix is its own eigenvalue; in mode 2 the single vector entry is set to 1.
        if (order == 1)
        {
            if (mode == 2)
            {
                vectors[1 + leadingDimension + zBase] = 1d;
            }
            return;
        }
        eps = adapterFactory.GetParameter(StringResources.GetString(923160749));
        eps2 = global::System.Math.Pow(eps, 2d);
        tiny = adapterFactory.GetParameter(StringResources.GetString(923160720));
        // Example: with tiny = 1e-300 and eps = 1e-16, safeMax is about 3.3e149 and safeMin is
        // 1e-150 / 1e-32 = 1e-118.
        safeMax = global::System.Math.Sqrt(1d / tiny) / 3d;
        safeMin = global::System.Math.Sqrt(tiny) / eps2;
        // Mode 2 resets vectors through FillBand before any rotation is applied. Mode 1
        // accumulates rotations onto whatever the caller passed in.
        if (mode == 2)
        {
            auxiliary.FillBand(StringResources.GetString(923160291), order, order, 0d, 1d, ref vectors, vectorsOffset, leadingDimension);
        }
        // The iteration budget is shared by all blocks and never reset, so 30 steps per row is a
        // total, not a per-block limit. When it runs out, the outer loop stops with converged
        // still false.
        maxIterations = order * 30;
        iterations = 0;
        start = 1;
        lastOffIndex = order - 1;
        while (true)
        {
            if (start > order)
            {
                converged = true;
                break;
            }
            if (start > 1)
            {
                offDiagonal[start - 1 + eBase] = 0d;
            }
            for (split = start; split <= lastOffIndex; split++)
            {
                test = global::System.Math.Abs(offDiagonal[split + eBase]);
                if (test == 0d)
                {
                    break;
                }
                // An off-diagonal entry no larger than eps times the geometric mean of its two
                // neighbours is cut to zero. This splits the matrix into independent blocks.
                if (test <= global::System.Math.Sqrt(global::System.Math.Abs(diagonal[split + dBase])) * global::System.Math.Sqrt(global::System.Math.Abs(diagonal[split + 1 + dBase])) * eps)
                {
                    offDiagonal[split + eBase] = 0d;
                    break;
                }
            }
            // No negligible entry was found, so the block runs to the last row.
            if (split > lastOffIndex)
            {
                split = order;
            }
            low = start;
            // low and high are moved, and possibly swapped, while the block is reduced. The
            // rescale after reduction must therefore use these saved bounds.
            savedLow = low;
            high = split;
            savedHigh = high;
            start = split + 1;
            // A 1x1 block is already an eigenvalue.
            if (high == low)
            {
                continue;
            }
            norm = aggregator.ComputeNorm(StringResources.GetString(923160880), high - low + 1, diagonal, low + dBase, offDiagonal, low + eBase);
            scaleMode = 0;
            // An all-zero block is already diagonal.
            if (norm == 0d)
            {
                continue;
            }
            // Scaling the block into [safeMin, safeMax] keeps the squares and products below from
            // overflowing or underflowing. The same factor is undone once the block is finished,
            // using norm and the saved bounds.
            if (norm > safeMax)
            {
                scaleMode = 1;
                initializer.Scale(StringResources.GetString(923160835), 0, 0, norm, safeMax, high - low + 1, 1, ref diagonal, low + dBase, order, ref info);
                initializer.Scale(StringResources.GetString(923160835), 0, 0, norm, safeMax, high - low, 1, ref offDiagonal, low + eBase, order, ref info);
            }
            else if (norm < safeMin)
            {
                scaleMode = 2;
                initializer.Scale(StringResources.GetString(923160835), 0, 0, norm, safeMin, high - low + 1, 1, ref diagonal, low + dBase, order, ref info);
                initializer.Scale(StringResources.GetString(923160835), 0, 0, norm, safeMin, high - low, 1, ref offDiagonal, low + eBase, order, ref info);
            }
            // Iteration starts at the block end whose diagonal entry is smaller in magnitude.
            // Swapping low and high sends the block to the second branch, which walks indices
            // downward.
            if (global::System.Math.Abs(diagonal[high + dBase]) < global::System.Math.Abs(diagonal[low + dBase]))
            {
                high = savedLow;
                low = savedHigh;
            }
            if (high > low)
            {
                while (true)
                {
                    split = high;
                    if (low != high)
                    {
                        int lowEnd = high - 1;
                        for (split = low; split <= lowEnd; split++)
                        {
                            test = global::System.Math.Pow(global::System.Math.Abs(offDiagonal[split + eBase]), 2d);
                            // This is the squared form of the negligibility test, which avoids a
                            // square root. Adding tiny lets an entry beside zero diagonal entries
                            // still count as negligible; otherwise it would have to be exactly
                            // zero.
                            if (test <= eps2 * global::System.Math.Abs(diagonal[split + dBase]) * global::System.Math.Abs(diagonal[split + 1 + dBase]) + tiny)
                            {
                                break;
                            }
                        }
                        if (split > lowEnd)
                        {
                            split = high;
                        }
                    }
                    if (split < high)
                    {
                        offDiagonal[split + eBase] = 0d;
                    }
                    pivot = diagonal[low + dBase];
                    // split == low means d(low) has converged. It is written back and the active
                    // range shrinks by one.
                    if (split != low)
                    {
                        if (split == low + 1)
                        {
                            // A 2x2 block is solved in closed form, giving both eigenvalues at
                            // once plus the rotation for the vectors when they are wanted.
                            if (mode > 0)
                            {
                                rotationSolver.ComputeGivensRotation(diagonal[low + dBase], offDiagonal[low + eBase], diagonal[low + 1 + dBase], ref root1, ref root2, ref cosine, ref sine);
                                work[low + workBase] = cosine;
                                // Cosines go to work[1..order-1] and sines to the second half,
                                // offset by order - 1. When vectors are wanted, work needs 2 *
                                // (order - 1) entries from workOffset; mode 0 never touches work.
                                work[order - 1 + low + workBase] = sine;
                                helper.ApplyPlaneRotations(StringResources.GetString(923160765), StringResources.GetString(923160813), StringResources.GetString(923160805), order, 2, work, low + workBase, work, order - 1 + low + workBase, ref vectors, 1 + low * leadingDimension + zBase, leadingDimension);
                            }
                            else
                            {
                                counter.SolveEigenPair(diagonal[low + dBase], offDiagonal[low + eBase], diagonal[low + 1 + dBase], ref root1, ref root2);
                            }
                            diagonal[low + dBase] = root1;
                            diagonal[low + 1 + dBase] = root2;
                            offDiagonal[low + eBase] = 0d;
                            low += 2;
                            if (low > high)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // The budget check comes before the step. Breaking here still runs the
                            // rescale below before the outer loop exits.
                            if (iterations == maxIterations)
                            {
                                break;
                            }
                            iterations++;
                            // One implicit shifted step, with the shift taken from the 2x2 at the
                            // low end. offDiagonal at low is nonzero here because it failed the
                            // negligibility test.
                            g = (diagonal[low + 1 + dBase] - pivot) / (2d * offDiagonal[low + eBase]);
                            radius = magnitude.Hypot(g, 1d);
                            // Adding radius with the sign of g keeps the denominator away from
                            // cancellation.
                            g = diagonal[split + dBase] - pivot + offDiagonal[low + eBase] / (g + MathUtil.CopySign(radius, g));
                            sine = 1d;
                            cosine = 1d;
                            pivot = 0d;
                            for (index = split - 1; index >= low; index--)
                            {
                                f = sine * offDiagonal[index + eBase];
                                bValue = cosine * offDiagonal[index + eBase];
                                signalRotator.ComputeScaledRotation(g, f, ref cosine, ref sine, ref radius);
                                // The first rotation starts at the split point, whose off-diagonal
                                // entry is already negligible, so there is no earlier entry to
                                // overwrite.
                                if (index != split - 1)
                                {
                                    offDiagonal[index + 1 + eBase] = radius;
                                }
                                g = diagonal[index + 1 + dBase] - pivot;
                                radius = (diagonal[index + dBase] - g) * sine + 2d * cosine * bValue;
                                pivot = sine * radius;
                                diagonal[index + 1 + dBase] = g + pivot;
                                g = cosine * radius - bValue;
                                if (mode > 0)
                                {
                                    work[index + workBase] = cosine;
                                    // This direction stores the sine negated, while the reverse
                                    // direction stores it as is. The sign and the string passed to
                                    // the vector update belong together and must change as a pair.
                                    work[order - 1 + index + workBase] = -sine;
                                }
                            }
                            if (mode > 0)
                            {
                                count = split - low + 1;
                                helper.ApplyPlaneRotations(StringResources.GetString(923160765), StringResources.GetString(923160813), StringResources.GetString(923160805), order, count, work, low + workBase, work, order - 1 + low + workBase, ref vectors, 1 + low * leadingDimension + zBase, leadingDimension);
                            }
                            diagonal[low + dBase] -= pivot;
                            offDiagonal[low + eBase] = g;
                        }
                    }
                    else
                    {
                        diagonal[low + dBase] = pivot;
                        low++;
                        if (low > high)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                while (true)
                {
                    split = high;
                    if (low != high)
                    {
                        int highEnd = high + 1;
                        for (split = low; split >= highEnd; split--)
                        {
                            test = global::System.Math.Pow(global::System.Math.Abs(offDiagonal[split - 1 + eBase]), 2d);
                            if (test <= eps2 * global::System.Math.Abs(diagonal[split + dBase]) * global::System.Math.Abs(diagonal[split - 1 + dBase]) + tiny)
                            {
                                break;
                            }
                        }
                        if (split < highEnd)
                        {
                            split = high;
                        }
                    }
                    if (split > high)
                    {
                        offDiagonal[split - 1 + eBase] = 0d;
                    }
                    pivot = diagonal[low + dBase];
                    if (split != low)
                    {
                        if (split == low - 1)
                        {
                            if (mode > 0)
                            {
                                rotationSolver.ComputeGivensRotation(diagonal[low - 1 + dBase], offDiagonal[low - 1 + eBase], diagonal[low + dBase], ref root1, ref root2, ref cosine, ref sine);
                                work[split + workBase] = cosine;
                                work[order - 1 + split + workBase] = sine;
                                helper.ApplyPlaneRotations(StringResources.GetString(923160765), StringResources.GetString(923160813), StringResources.GetString(923160757), order, 2, work, split + workBase, work, order - 1 + split + workBase, ref vectors, 1 + (low - 1) * leadingDimension + zBase, leadingDimension);
                            }
                            else
                            {
                                counter.SolveEigenPair(diagonal[low - 1 + dBase], offDiagonal[low - 1 + eBase], diagonal[low + dBase], ref root1, ref root2);
                            }
                            diagonal[low - 1 + dBase] = root1;
                            diagonal[low + dBase] = root2;
                            offDiagonal[low - 1 + eBase] = 0d;
                            low -= 2;
                            if (low < high)
                            {
                                break;
                            }
                        }
                        else
                        {
                            if (iterations == maxIterations)
                            {
                                break;
                            }
                            iterations++;
                            g = (diagonal[low - 1 + dBase] - pivot) / (2d * offDiagonal[low - 1 + eBase]);
                            radius = magnitude.Hypot(g, 1d);
                            g = diagonal[split + dBase] - pivot + offDiagonal[low - 1 + eBase] / (g + MathUtil.CopySign(radius, g));
                            sine = 1d;
                            cosine = 1d;
                            pivot = 0d;
                            lastIndex = low - 1;
                            for (index = split; index <= lastIndex; index++)
                            {
                                f = sine * offDiagonal[index + eBase];
                                bValue = cosine * offDiagonal[index + eBase];
                                signalRotator.ComputeScaledRotation(g, f, ref cosine, ref sine, ref radius);
                                if (index != split)
                                {
                                    offDiagonal[index - 1 + eBase] = radius;
                                }
                                g = diagonal[index + dBase] - pivot;
                                radius = (diagonal[index + 1 + dBase] - g) * sine + 2d * cosine * bValue;
                                pivot = sine * radius;
                                diagonal[index + dBase] = g + pivot;
                                g = cosine * radius - bValue;
                                if (mode > 0)
                                {
                                    work[index + workBase] = cosine;
                                    work[order - 1 + index + workBase] = sine;
                                }
                            }
                            if (mode > 0)
                            {
                                count = low - split + 1;
                                helper.ApplyPlaneRotations(StringResources.GetString(923160765), StringResources.GetString(923160813), StringResources.GetString(923160757), order, count, work, split + workBase, work, order - 1 + split + workBase, ref vectors, 1 + split * leadingDimension + zBase, leadingDimension);
                            }
                            diagonal[low + dBase] -= pivot;
                            offDiagonal[lastIndex + eBase] = g;
                        }
                    }
                    else
                    {
                        diagonal[low + dBase] = pivot;
                        low--;
                        if (low < high)
                        {
                            break;
                        }
                    }
                }
            }
            if (scaleMode == 1)
            {
                initializer.Scale(StringResources.GetString(923160835), 0, 0, safeMax, norm, savedHigh - savedLow + 1, 1, ref diagonal, savedLow + dBase, order, ref info);
                initializer.Scale(StringResources.GetString(923160835), 0, 0, safeMax, norm, savedHigh - savedLow, 1, ref offDiagonal, savedLow + eBase, order, ref info);
            }
            else if (scaleMode == 2)
            {
                initializer.Scale(StringResources.GetString(923160835), 0, 0, safeMin, norm, savedHigh - savedLow + 1, 1, ref diagonal, savedLow + dBase, order, ref info);
                initializer.Scale(StringResources.GetString(923160835), 0, 0, safeMin, norm, savedHigh - savedLow, 1, ref offDiagonal, savedLow + eBase, order, ref info);
            }
            if (iterations >= maxIterations)
            {
                break;
            }
        }
        // On failure, info counts off-diagonal entries that are still nonzero, added to whatever
        // the scaling calls left in it. diagonal then holds partly reduced, unsorted values.
        if (!converged)
        {
            for (index = 1; index <= order - 1; index++)
            {
                if (offDiagonal[index + eBase] != 0d)
                {
                    info = info + 1;
                }
            }
            return;
        }
        if (mode == 0)
        {
            normalizer.SortInPlace(StringResources.GetString(923160880), order, ref diagonal, diagonalOffset, ref info);
            return;
        }
        // This selection sort puts values in ascending order. Each position swaps at most once, so
        // at most order - 1 vector columns are exchanged, and every eigenvalue stays beside its
        // vector.
        for (int outer = 2; outer <= order; outer++)
        {
            index = outer - 1;
            int minIndex = index;
            pivot = diagonal[index + dBase];
            for (int inner = outer; inner <= order; inner++)
            {
                if (diagonal[inner + dBase] < pivot)
                {
                    minIndex = inner;
                    pivot = diagonal[inner + dBase];
                }
            }
            if (minIndex != index)
            {
                diagonal[minIndex + dBase] = diagonal[index + dBase];
                diagonal[index + dBase] = pivot;
                swapper.SwapVectors(order, ref vectors, 1 + index * leadingDimension + zBase, 1, ref vectors, 1 + minIndex * leadingDimension + zBase, 1);
            }
        }
    }
}
