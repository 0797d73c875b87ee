using System;

#nullable disable
/// <summary>
/// Applies elementary reflectors to the columns in the range b through c, following the LAPACK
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
      int a,
      int b,
      int c,
      ref double[] d,
      int e,
      int f,
      ref double[] g,
      int h,
      ref double[] i,
      int j,
      ref int k)
    {
        double num = 0.0;
        int num1 = -1 - f + e;
        int num2 = -1 + h;
        k = 0;
        // The error codes are the negated argument position, and argument 4 is not checked. On
        // error it logs and returns without touching d.
        if (a < 0)
            k = -1;
        else if (b < 1 || b > System.Math.Max(1, a))
            k = -2;
        else if (c < System.Math.Min(b, a) || c > a)
            k = -3;
        else if (f < System.Math.Max(1, a))
            k = -5;
        if (k != 0)
        {
            this.errorLog.ReportIllegalValue(StringResources.GetString(923160445), -k);
        }
        else
        {
            int num3;
            for (num3 = b; num3 <= c - 1; ++num3)
            {
                // Builds the reflector below the subdiagonal. Min(num3+2, a) keeps the start row
                // inside the matrix for the last column.
                this.dispatcher.GenerateReflector(c - num3, ref d[num3 + 1 + num3 * f + num1], ref d, System.Math.Min(num3 + 2, a) + num3 * f + num1, 1, ref g[num3 + num2]);
                num = d[num3 + 1 + num3 * f + num1];
                // The subdiagonal is set to 1 temporarily so it serves as the reflector head, and
                // restored after both updates.
                d[num3 + 1 + num3 * f + num1] = 1.0;
                // One update is applied from the right to rows 1 through c and one from the left
                // to the trailing block. i is the shared workspace.
                this.updater.ApplyUpdate(StringResources.GetString(923160509), c, c - num3, d, num3 + 1 + num3 * f + num1, 1, g[num3 + num2], ref d, 1 + (num3 + 1) * f + num1, f, ref i, j);
                this.updater.ApplyUpdate(StringResources.GetString(923160654), c - num3, a - num3, d, num3 + 1 + num3 * f + num1, 1, g[num3 + num2], ref d, num3 + 1 + (num3 + 1) * f + num1, f, ref i, j);
                d[num3 + 1 + num3 * f + num1] = num;
            }
        }
    }
}
