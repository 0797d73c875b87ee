/*
 * Estimates the reciprocal condition number of a size-by-size matrix as one over the product of
 * its norm and a second estimate that StepIterator builds up. Solve validates its letter options
 * and computes the norm through FineStep. It then loops: each nonzero kase from the iterator
 * triggers a scaled solve on the work vector, until kase returns to zero. The parameterless
 * constructor shares one instance of each helper among the objects that need it, and the other
 * constructor takes them from the caller.
 */
using System;

internal sealed class ConstraintSolver2
{
    private StringMatcher stringMatcher;
    private PivotFinder pivotFinder;
    private AdapterFactory adapterFactory;
    private FineStep fineStep;
    private StepIterator stepIterator;
    private LinearSystemSolver linearSystemSolver;
    private Updater updater;
    private ErrorLog errorLog;

    public ConstraintSolver2(StringMatcher stringMatcher, PivotFinder pivotFinder, AdapterFactory adapterFactory, FineStep fineStep, StepIterator stepIterator, LinearSystemSolver linearSystemSolver, Updater updater, ErrorLog errorLog)
    {
        this.stringMatcher = stringMatcher;
        this.pivotFinder = pivotFinder;
        this.adapterFactory = adapterFactory;
        this.fineStep = fineStep;
        this.stepIterator = stepIterator;
        this.linearSystemSolver = linearSystemSolver;
        this.updater = updater;
        this.errorLog = errorLog;
    }

    public ConstraintSolver2()
    {
        StringMatcher matcher = new StringMatcher();
        PivotFinder finder = new PivotFinder();
        Context context = new Context();
        ErrorLog log = new ErrorLog();
        SumOfSquaresHelper sumOfSquares = new SumOfSquaresHelper();
        AbsoluteSumCalculator absoluteSum = new AbsoluteSumCalculator();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        VectorMath2 vectorMath = new VectorMath2();
        Buffer3 buffer = new Buffer3();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        ScaleNormalizer normalizer = new ScaleNormalizer();
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        AdapterFactory factory = new AdapterFactory(matcher, pipeline);
        FineStep step = new FineStep(sumOfSquares, matcher);
        StepIterator iterator = new StepIterator(finder, absoluteSum, workspace);
        MixerSource mixer = new MixerSource(matcher, log);
        LinearSystemSolver solver = new LinearSystemSolver(matcher, finder, absoluteSum, vectorMath, factory, buffer, scaler, mixer, log);
        Updater update = new Updater(factory, scaler, normalizer);
        this.stringMatcher = matcher;
        this.pivotFinder = finder;
        this.adapterFactory = factory;
        this.fineStep = step;
        this.stepIterator = iterator;
        this.linearSystemSolver = solver;
        this.updater = update;
        this.errorLog = log;
    }

    /// <summary>
    /// Options are read by their first character only. normType selects the infinity norm (T or I)
    /// or the A case, mode must match L or C, and diag must match N or L. The first failing check
    /// sets info to -1, -2, -3, -4 or -6, and the failure is reported through ErrorLog.
    /// reciprocalCondition becomes 1 for size 0. It stays 0 when the norm is not positive, when the
    /// estimate is zero, or when a solve's scale is too small.
    /// </summary>
    public void Solve(string normType, string mode, string diag, int size, double[] matrix, int matrixOffset, int leadingDimension, ref double reciprocalCondition, ref double[] work, int workOffset, ref int[] integerWork, int integerWorkOffset, ref int info)
    {
        bool isInfinityNorm;
        double scale;
        int kase;
        int kaseTarget;
        double matrixNorm;
        bool isNonUnit = false;
        isInfinityNorm = false;
        bool isLower = false;
        string normIn = new string(' ', 1);
        int pivotIndex = 0;
        scale = 0.0;
        kase = 0;
        kaseTarget = 0;
        matrixNorm = 0.0;
        double inverseNorm = 0.0;
        double smallNumber = 0.0;
        double maxValue = 0.0;
        // workIndex turns the 1-based positions below into array indices. work holds the current
        // vector at positions 1..size, the iterator's second vector from size+1, and solve scratch
        // space from 2*size+1.
        int workIndex = -1 + workOffset;
        normType = normType.Substring(0, 1);
        mode = mode.Substring(0, 1);
        diag = diag.Substring(0, 1);
        info = 0;
        isLower = this.stringMatcher.IsSameInitial(mode, "L");
        isInfinityNorm = (normType == "T") || this.stringMatcher.IsSameInitial(normType, "I");
        isNonUnit = this.stringMatcher.IsSameInitial(diag, "N");
        if (!isInfinityNorm && !this.stringMatcher.IsSameInitial(normType, "A"))
        {
            info = -1;
        }
        else if (!isLower && !this.stringMatcher.IsSameInitial(mode, "C"))
        {
            info = -2;
        }
        else if (!isNonUnit && !this.stringMatcher.IsSameInitial(diag, "L"))
        {
            info = -3;
        }
        else if (size < 0)
        {
            info = -4;
        }
        else if (leadingDimension < Math.Max(1, size))
        {
            info = -6;
        }
        if (info != 0)
        {
            this.errorLog.ReportIllegalValue("GESMCn", -info);
        }
        else if (size == 0)
        {
            reciprocalCondition = 1.0;
        }
        else
        {
            reciprocalCondition = 0.0;
            // smallNumber is the EPSILONET parameter scaled by size; for size 4 it is four times
            // that parameter.
            smallNumber = this.adapterFactory.GetParameter("EPSILONET") * Convert.ToDouble(Math.Max(1, size));
            matrixNorm = this.fineStep.ComputeNorm(normType, mode, diag, size, size, matrix, matrixOffset, leadingDimension, ref work, workOffset);
            if (matrixNorm > 0.0)
            {
                inverseNorm = 0.0;
                MathUtil.SetMid(ref normIn, "N");
                // kaseTarget picks which iterator request gets the Q solve: kase 1 for the
                // infinity norm, kase 2 otherwise. The other request value gets the L solve.
                if (isInfinityNorm)
                {
                    kaseTarget = 1;
                }
                else
                {
                    kaseTarget = 2;
                }
                kase = 0;
                while (true)
                {
                    // The iterator is handed the vector at workOffset and its own area at size+1.
                    // It updates inverseNorm and sets kase nonzero to ask for another solve, or 0
                    // when it is finished.
                    this.stepIterator.Step(size, ref work, size + 1 + workIndex, ref work, workOffset, ref integerWork, integerWorkOffset, ref inverseNorm, ref kase);
                    if (kase == 0)
                    {
                        break;
                    }
                    if (kase == kaseTarget)
                    {
                        this.linearSystemSolver.SolveScaled(mode, "Q", diag, normIn, size, matrix, matrixOffset, leadingDimension, ref work, workOffset, ref scale, ref work, (2 * size) + 1 + workIndex, ref info);
                    }
                    else
                    {
                        this.linearSystemSolver.SolveScaled(mode, "L", diag, normIn, size, matrix, matrixOffset, leadingDimension, ref work, workOffset, ref scale, ref work, (2 * size) + 1 + workIndex, ref info);
                    }
                    // normIn holds N only for the first solve; every later solve sees e.
                    MathUtil.SetMid(ref normIn, "e");
                    if (scale != 1.0)
                    {
                        pivotIndex = this.pivotFinder.FindPivotIndex(size, work, workOffset, 1);
                        maxValue = Math.Abs(work[pivotIndex + workIndex]);
                        // A zero scale, or one below maxValue times smallNumber, returns at once
                        // and leaves reciprocalCondition at 0. With maxValue 10 and smallNumber
                        // 1e-15, any scale under 1e-14 ends the estimate.
                        if ((scale < (maxValue * smallNumber)) || (scale == 0.0))
                        {
                            return;
                        }
                        // Otherwise the vector is rescaled through Updater before the next
                        // iterator step.
                        this.updater.Solve(size, scale, ref work, workOffset, 1);
                    }
                }
                if (inverseNorm != 0.0)
                {
                    // For matrixNorm 4 and inverseNorm 0.5 this gives 1 / 4 / 0.5 = 0.5.
                    reciprocalCondition = 1.0 / matrixNorm / inverseNorm;
                }
            }
        }
    }
}
