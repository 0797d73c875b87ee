using System;

internal sealed class DecompositionDriver
{

    private MatrixUpdater updater;

    private Dispatcher2 dispatcher;

    private ErrorLog errorLog;

    public DecompositionDriver(MatrixUpdater updater, Dispatcher2 dispatcher, ErrorLog errorLog)
    {
        this.updater = updater;
        this.dispatcher = dispatcher;
        this.errorLog = errorLog;
    }

    /// <summary>
    /// Builds the full collaborator graph itself. Matcher, log and context are shared so the
    /// updater and dispatcher report to the same error log.
    /// </summary>
    public DecompositionDriver()
    {
        StringMatcher matcher = new StringMatcher();
        ErrorLog log = new ErrorLog();
        Context context = new Context();
        MagnitudeCalculator magnitude = new MagnitudeCalculator();
        VectorMath4 vectorMath = new VectorMath4();
        MatrixColumnScaler columnScaler = new MatrixColumnScaler();
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
        MatrixUpdater matrixUpdater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        Dispatcher2 dispatcher2 = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitude, vectorMath, columnScaler);
        this.updater = matrixUpdater;
        this.dispatcher = dispatcher2;
        this.errorLog = log;
    }

    /// <summary>
    /// Unblocked QR step that factors the rows by columns matrix in place using Householder
    /// reflectors. info is 0 on success or the negative position of the first invalid argument.
    /// </summary>
    public void FactorizeBand(int rows, int columns, ref double[] matrix, int matrixOffset, int leadingDimension, ref double[] tau, int tauOffset, ref double[] work, int workOffset, ref int info)
    {
        int k = 0;
        int count = 0;
        double diagonal = 0.0;
        // Offsets turn 1-based column-major indexing into 0-based array positions. Element (i, j)
        // sits at i + j*leadingDimension + matrixBase.
        int matrixBase = -1 - leadingDimension + matrixOffset;
        int tauBase = -1 + tauOffset;
        info = 0;
        bool negativeRows = rows < 0;
        if (negativeRows)
        {
            info = -1;
        }
        else
        {
            bool negativeColumns = columns < 0;
            if (negativeColumns)
            {
                info = -2;
            }
            else
            {
                bool badLeadingDimension = leadingDimension < Math.Max(1, rows);
                if (badLeadingDimension)
                {
                    info = -4;
                }
            }
        }
        bool failed = info != 0;
        if (failed)
        {
            // The error is reported with the positive position of the bad argument: 1 for rows, 2
            // for columns, 4 for the leading dimension.
            this.errorLog.ReportIllegalValue("Xerbla1", -info);
        }
        else
        {
            // min(rows, columns) reflectors are produced. When either dimension is zero, none are
            // made and the matrix is left untouched.
            count = Math.Min(rows, columns);
            k = 1;
            while (k <= count)
            {
                // Builds the reflector that zeroes column k below the diagonal. Its scalar goes to
                // tau[k] and the vector overwrites the subdiagonal part of the column. Math.Min
                // keeps the start index in range when k equals rows.
                this.dispatcher.GenerateReflector(rows - k + 1, ref matrix[k + k * leadingDimension + matrixBase], ref matrix, Math.Min(k + 1, rows) + k * leadingDimension + matrixBase, 1, ref tau[k + tauBase]);
                // The last column has no trailing block to update, so only its reflector is
                // formed.
                bool hasTrailing = k < columns;
                if (hasTrailing)
                {
                    diagonal = matrix[k + k * leadingDimension + matrixBase];
                    // The Householder vector's leading element is implicitly 1. The diagonal is
                    // overwritten with 1 for the update and then restored, because the factored R
                    // value lives in that slot.
                    matrix[k + k * leadingDimension + matrixBase] = 1.0;
                    this.updater.ApplyUpdate("?latrs", rows - k + 1, columns - k, matrix, k + k * leadingDimension + matrixBase, 1, tau[k + tauBase], ref matrix, k + (k + 1) * leadingDimension + matrixBase, leadingDimension, ref work, workOffset);
                    matrix[k + k * leadingDimension + matrixBase] = diagonal;
                }
                k++;
            }
        }
    }
}
