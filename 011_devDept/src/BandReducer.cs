/*
 * Factors a column-major matrix row by row with reflectors. For each diagonal position up to
 * min(rows, columns), dispatcher builds a reflector from the rest of that row and stores its
 * scalar in tau, then matrixUpdater applies it to all rows below. Indices are 1-based and shifted
 * by a precomputed base, and work is passed on as scratch space. The parameterless constructor
 * builds the whole helper graph itself, with one ErrorLog, StringMatcher and Context shared among
 * the helpers.
 */
using System;
using System.Data;
using System.Text;

sealed class BandReducer
{
    private MatrixUpdater matrixUpdater;
    private Dispatcher2 dispatcher;
    private ErrorLog errorLog;
    public BandReducer(MatrixUpdater updater, Dispatcher2 dispatch, ErrorLog log)
    {
        matrixUpdater = updater;
        dispatcher = dispatch;
        errorLog = log;
    }

    public BandReducer()
    {
        StringMatcher matcher = new StringMatcher();
        ErrorLog log = new ErrorLog();
        Context context = new Context();
        MagnitudeCalculator magnitude = new MagnitudeCalculator();
        VectorMath4 vectorMath = new VectorMath4();
        MatrixColumnScaler columnScaler = new MatrixColumnScaler();
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
        MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
        MachineParameters machine = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator estimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machine, reader, estimator);
        Dispatcher2 dispatch = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitude, vectorMath, columnScaler);
        matrixUpdater = updater;
        dispatcher = dispatch;
        errorLog = log;
    }

    public void ReduceBand(
        int rows,
        int columns,
        ref double[] matrix,
        int matrixOffset,
        int leadingDimension,
        ref double[] tau,
        int tauOffset,
        ref double[] work,
        int workOffset,
        ref int info)
    {
        int index = 0;
        int count = 0;
        double saved = 0;
        // Maps 1-based (i, j) to i + j * leadingDimension + matrixBase; with leadingDimension 5
        // and matrixOffset 0, element (2, 3) lands at 2 + 15 - 6 = 11.
        int matrixBase = -1 - leadingDimension + matrixOffset;
        int tauBase = -1 + tauOffset;
        info = 0;

        // Codes -1, -2 and -4 name the offending argument by its position; -info is reported and
        // the method returns before matrix is touched.
        if (rows < 0)
        {
            info = -1;
        }
        else if (columns < 0)
        {
            info = -2;
        }
        else if (leadingDimension < Math.Max(1, rows))
        {
            info = -4;
        }

        if (info != 0)
        {
            errorLog.ReportIllegalValue(
                StringResources.GetString(923160401),
                -info);
            return;
        }
        count = Math.Min(rows, columns);
        index = 1;
        while (index <= count)
        {
            // Min(index + 1, columns) keeps the start of the row tail inside the matrix: with
            // columns 3 at index 3 it points back at the diagonal, and the length is 1.
            dispatcher.GenerateReflector(
                columns - index + 1,
                ref matrix[index + index * leadingDimension + matrixBase],
                ref matrix,
                index + Math.Min(index + 1, columns) * leadingDimension + matrixBase,
                leadingDimension,
                ref tau[index + tauBase]);
            // The last row has no rows below it, so only its reflector is built.
            if (index < rows)
            {
                // The diagonal is set to 1 for the update so the vector read from that position
                // starts with 1; its stored value is put back afterwards.
                saved = matrix[index + index * leadingDimension + matrixBase];
                matrix[index + index * leadingDimension + matrixBase] = 1;
                matrixUpdater.ApplyUpdate(
                    StringResources.GetString(923160509),
                    rows - index,
                    columns - index + 1,
                    matrix,
                    index + index * leadingDimension + matrixBase,
                    leadingDimension,
                    tau[index + tauBase],
                    ref matrix,
                    index + 1 + index * leadingDimension + matrixBase,
                    leadingDimension,
                    ref work,
                    workOffset);
                matrix[index + index * leadingDimension + matrixBase] = saved;
            }

            index++;
        }
    }
}
