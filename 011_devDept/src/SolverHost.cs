/*
 * Sets up and runs a bounded solve over caller-owned arrays using 1-based indexing. Its five
 * collaborators come either from the caller or from the parameterless constructor, which shares
 * one Context, StringMatcher, ErrorLog, WorkspaceBuffer and LayoutConverter among them.
 * SolveSystem validates sizes, carves the double and int work arrays into regions, rescales values
 * and bounds, runs the stepper then the refiner, undoes the scaling and passes the rank split to
 * the writer.
 */
using System;

internal sealed class SolverHost
{
    private ResultWriter writer;

    private Initializer initializer;

    private Stepper stepper;

    private Refiner refiner;

    private ErrorLog errorLog;

    public SolverHost(ResultWriter writer, Initializer initializer, Stepper stepper, Refiner refiner, ErrorLog errorLog)
    {
        this.writer = writer;
        this.initializer = initializer;
        this.stepper = stepper;
        this.refiner = refiner;
        this.errorLog = errorLog;
    }

    /// <summary>
    /// Each object is created before any constructor that takes it, so the pipeline precedes the
    /// factory, and the factory precedes the initializer, stepper and driver.
    /// </summary>
    public SolverHost()
    {
        Context context;
        ErrorLog log;
        AdapterFactory factory;
        ResultWriter resultWriter = new ResultWriter();
        StringMatcher matcher = new StringMatcher();
        context = new Context();
        log = new ErrorLog();
        WorkspaceBuffer workspace;
        Initializer init;
        LayoutConverter converter;
        MagnitudeCalculator magnitude = new MagnitudeCalculator();
        workspace = new WorkspaceBuffer();
        BoundsChecker bounds = new BoundsChecker();
        VectorMath4 vectorMath = new VectorMath4();
        EigenPairSolver eigenSolver = new EigenPairSolver();
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        factory = new AdapterFactory(matcher, pipeline);
        init = new Initializer(matcher, factory, log);
        converter = new LayoutConverter(matcher);
        AuxiliaryRoutines auxiliary = new AuxiliaryRoutines(matcher);
        Stepper step = new Stepper(factory, magnitude, workspace, converter, resultWriter, auxiliary, bounds, log);
        Builder builder = new Builder(matcher, log);
        Driver driver = new Driver(new ChannelSource(factory), eigenSolver, factory);
        Refiner refine = new Refiner(context, vectorMath, workspace, builder, converter, init, driver, log);
        writer = resultWriter;
        initializer = init;
        stepper = step;
        refiner = refine;
        errorLog = log;
    }

    public void SolveSystem(int rowCount, int columnCount, int mode, ref double[] values, int valuesOffset, ref double lowerBound, ref double upperBound, ref double[] matrixA, int matrixAOffset, int matrixALead, ref double[] matrixB, int matrixBOffset, int matrixBLead, ref int[] indices, int indicesOffset, ref int[] intWork, int intWorkOffset, ref double[] work, int workOffset, ref int info)
    {
        int size, workBase;
        double scale;
        int index, intWorkBase;
        int intThird = 0;
        index = 0;
        int intSecond, workSecond, workMatrixA, workMatrixB, workStart, rank, leadA, leadB, extendedSize;
        int intStart = 0;
        intSecond = 0;
        int valuesBase;
        int intFourth = 0;
        int workTail = 0;
        workSecond = 0;
        workMatrixA = 0;
        workMatrixB = 0;
        workStart = 0;
        rank = 0;
        int rankCopy = 0;
        leadA = 0;
        leadB = 0;
        extendedSize = 0;
        size = 0;
        int firstCount = 0;
        int secondCount = 0;
        scale = 0.0;
        // Offsets are shifted down by one so that 1-based indices such as values[1] land at the
        // caller's offset.
        valuesBase = -1 + valuesOffset;
        intWorkBase = intWorkOffset + (-1);
        workBase = workOffset + (-1);
        info = 0;
        // Checks stop at the first bad argument: rowCount below 1 gives -1, columnCount below 1
        // gives -2, a mode other than 0 or 1 gives -3, and the log receives the positive position.
        if (rowCount < 1)
        {
            info = -1;
        }
        else
        {
            if (columnCount < 1)
            {
                info = -2;
            }
            else
            {
                if (mode < 0 || mode > 1)
                {
                    info = -3;
                }
            }
        }
        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923159336), -info);
            return;
        }
        // For rowCount 2, columnCount 3 and mode 1, size is 6 and extendedSize 7, so the work
        // regions start at 1, 8, 14 (a 6-by-6 block), 50 (a 7-by-7 block) and the tail at 99,
        // while the int regions start at 1, 7, 13 and 19.
        size = rowCount + columnCount + 1;
        extendedSize = size + mode;
        leadA = size;
        leadB = extendedSize;
        workStart = 1;
        workSecond = workStart + extendedSize;
        workMatrixA = workSecond + size;
        workMatrixB = workMatrixA + leadA * size;
        workTail = workMatrixB + leadB * extendedSize;
        intStart = 1;
        intSecond = intStart + size;
        intThird = intSecond + size;
        intFourth = intThird + size;
        // The scale is the largest magnitude among both bounds and the first size entries of
        // values, after entry rowCount+1 is zeroed so it cannot raise the maximum.
        scale = Math.Max(Math.Abs(lowerBound), Math.Abs(upperBound));
        values[rowCount + 1 + valuesBase] = 0.0;
        index = 1;
        while (index <= size)
        {
            if (Math.Abs(values[index + valuesBase]) > scale)
            {
                scale = Math.Abs(values[index + valuesBase]);
            }
            index = index + 1;
        }
        // Values and bounds are divided by scale before stepping; the matching call after
        // refinement passes 1.0 and scale the other way round.
        initializer.Scale(StringResources.GetString(923160835), 0, 0, scale, 1.0, size, 1, ref values, valuesOffset, size, ref info);
        lowerBound = lowerBound / scale;
        upperBound = upperBound / scale;
        stepper.xhc(rowCount, columnCount, mode, ref rank, ref values, valuesOffset, ref work, workStart + workBase, lowerBound, upperBound, ref matrixA, matrixAOffset, matrixALead, ref matrixB, matrixBOffset, matrixBLead, ref work, workSecond + workBase, ref work, workMatrixA + workBase, leadA, ref work, workMatrixB + workBase, leadB, ref intWork, intFourth + intWorkBase, ref intWork, intStart + intWorkBase, ref intWork, intSecond + intWorkBase, ref indices, indicesOffset, ref intWork, intThird + intWorkBase, ref info);
        // The stepper's rank reaches the refiner twice, directly and as rankCopy.
        rankCopy = rank;
        refiner.ots(rowCount, columnCount, mode, rank, ref values, valuesOffset, ref work, workTail + workBase, rankCopy, ref work, workSecond + workBase, ref matrixA, matrixAOffset, matrixALead, work, workMatrixA + workBase, leadA, ref matrixB, matrixBOffset, matrixBLead, ref work, workMatrixB + workBase, leadB, intWork, intSecond + intWorkBase, intWork, intThird + intWorkBase, ref work, workStart + workBase, ref info);
        // On a refiner error the method returns with values still scaled and the writer not
        // called.
        if (info != 0)
        {
            return;
        }
        initializer.Scale(StringResources.GetString(923160835), 0, 0, 1.0, scale, size, 1, ref values, valuesOffset, size, ref info);
        // The writer receives rank as the first count and the remaining size minus rank as the
        // second.
        firstCount = rank;
        secondCount = size - rank;
        writer.fqd(firstCount, secondCount, values, valuesOffset, 1, -1, ref indices, indicesOffset);
    }
}
