using System;

#nullable disable
/// <summary>
/// Applies elementary reflectors to the columns in the range ilo through ihi, following the LAPACK
/// argument convention.
/// </summary>
internal sealed class ReflectorSolver
{
    private MatrixUpdater updater;
    private Dispatcher2 dispatcher;
    private ErrorLog errorLog;

    public ReflectorSolver(MatrixUpdater a, Dispatcher2 b, ErrorLog c)
    {
        this.updater = a;
        this.dispatcher = b;
        this.errorLog = c;
    }

    public ReflectorSolver()
    {
        StringMatcher matcher = new StringMatcher();
        ErrorLog log = new ErrorLog();
        Context context = new Context();
        MagnitudeCalculator magnitude = new MagnitudeCalculator();
        VectorMath4 vectorMath = new VectorMath4();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
        BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
        MatrixUpdater matrixUpdater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator estimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, reader, estimator);
        Dispatcher2 dispatch = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitude, vectorMath, scaler);
        this.updater = matrixUpdater;
        this.dispatcher = dispatch;
        this.errorLog = log;
    }

    public void ApplyReflector(
      int n,
      int ilo,
      int ihi,
      ref double[] matrix,
      int matrixOffset,
      int lda,
      ref double[] tau,
      int tauOffset,
      ref double[] work,
      int workOffset,
      ref int info)
    {
        double savedSubdiagonal = 0.0;
        int matrixBase = -1 - lda + matrixOffset;
        int tauBase = -1 + tauOffset;
        info = 0;
        // The error codes are the negated argument position, and argument 4 is not checked. On
        // error it logs and returns without touching matrix.
        if (n < 0)
            info = -1;
        else if (ilo < 1 || ilo > System.Math.Max(1, n))
            info = -2;
        else if (ihi < System.Math.Min(ilo, n) || ihi > n)
            info = -3;
        else if (lda < System.Math.Max(1, n))
            info = -5;
        if (info != 0)
        {
            this.errorLog.ReportIllegalValue(StringResources.GetString(923160445), -info);
        }
        else
        {
            int column;
            for (column = ilo; column <= ihi - 1; ++column)
            {
                // Builds the reflector below the subdiagonal. Min(column+2, n) keeps the start row
                // inside the matrix for the last column.
                this.dispatcher.GenerateReflector(ihi - column, ref matrix[column + 1 + column * lda + matrixBase], ref matrix, System.Math.Min(column + 2, n) + column * lda + matrixBase, 1, ref tau[column + tauBase]);
                savedSubdiagonal = matrix[column + 1 + column * lda + matrixBase];
                // The subdiagonal is set to 1 temporarily so it serves as the reflector head, and
                // restored after both updates.
                matrix[column + 1 + column * lda + matrixBase] = 1.0;
                // One update is applied from the right to rows 1 through ihi and one from the left
                // to the trailing block. work is the shared workspace.
                this.updater.ApplyUpdate(StringResources.GetString(923160509), ihi, ihi - column, matrix, column + 1 + column * lda + matrixBase, 1, tau[column + tauBase], ref matrix, 1 + (column + 1) * lda + matrixBase, lda, ref work, workOffset);
                this.updater.ApplyUpdate(StringResources.GetString(923160654), ihi - column, n - column, matrix, column + 1 + column * lda + matrixBase, 1, tau[column + tauBase], ref matrix, column + 1 + (column + 1) * lda + matrixBase, lda, ref work, workOffset);
                matrix[column + 1 + column * lda + matrixBase] = savedSubdiagonal;
            }
        }
    }
}
