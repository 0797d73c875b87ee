/*
 * Generates one reflector per column for nb columns of A, building a triangular factor T and a
 * matrix Y from them. Every matrix is column-major with 1-based indices: each shift constant turns
 * a (row, column) pair into an array position. The parameterless constructor builds the
 * collaborators around one shared StringMatcher, ErrorLog and Context; the other constructor takes
 * them ready made. Each column's work reads the columns before it, so the loop must run in order.
 */
using System;

internal sealed class ReflectorSolver2
{
    private Buffer3 buffer;
    private WorkspaceBuffer workspace;
    private Builder builder;
    private MatrixMultiplier multiplier;
    private LayoutConverter layoutConverter;
    private Dispatcher2 dispatcher;
    private MatrixColumnScaler columnScaler;
    private GradientCalc gradientCalc;
    private TriangularSolver2 triangularSolver;

    public ReflectorSolver2(Buffer3 buffer, WorkspaceBuffer workspace, Builder builder, MatrixMultiplier multiplier, LayoutConverter layoutConverter, Dispatcher2 dispatcher, MatrixColumnScaler columnScaler, GradientCalc gradientCalc, TriangularSolver2 triangularSolver)
    {
        this.buffer = buffer;
        this.workspace = workspace;
        this.builder = builder;
        this.multiplier = multiplier;
        this.layoutConverter = layoutConverter;
        this.dispatcher = dispatcher;
        this.columnScaler = columnScaler;
        this.gradientCalc = gradientCalc;
        this.triangularSolver = triangularSolver;
    }

    public ReflectorSolver2()
    {
        Buffer3 buffer = new Buffer3();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        StringMatcher matcher = new StringMatcher();
        ErrorLog errorLog = new ErrorLog();
        Context context = new Context();
        MagnitudeCalculator magnitudeCalculator = new MagnitudeCalculator();
        VectorMath4 vectorMath = new VectorMath4();
        MatrixColumnScaler columnScaler = new MatrixColumnScaler();
        Builder builder = new Builder(matcher, errorLog);
        MatrixMultiplier multiplier = new MatrixMultiplier(matcher, errorLog);
        LayoutConverter layoutConverter = new LayoutConverter(matcher);
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader arrayReader = new ArrayReader(context);
        LevelEstimator levelEstimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
        Dispatcher2 dispatcher = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitudeCalculator, vectorMath, columnScaler);
        GradientCalc gradientCalc = new GradientCalc(matcher, errorLog);
        TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, errorLog);
        this.buffer = buffer;
        this.workspace = workspace;
        this.builder = builder;
        this.multiplier = multiplier;
        this.layoutConverter = layoutConverter;
        this.dispatcher = dispatcher;
        this.columnScaler = columnScaler;
        this.gradientCalc = gradientCalc;
        this.triangularSolver = triangularSolver;
    }

    /// <summary>
    /// Fills tau[1..nb] and columns 1..nb of T and Y, and overwrites columns 1..nb of A below row k
    /// with reflector data; returns at once when n is at most 1.
    /// </summary>
    public void ApplyBlockedReflectors(int n, int k, int nb, ref double[] a, int aOffset, int lda, ref double[] tau, int tauOffset, ref double[] t, int tOffset, int ldt, ref double[] y, int yOffset, int ldy)
    {
        int i = 0;
        // Element (r, c) of A lives at a[r + c * lda + aShift]; e.g. with aOffset 0 and lda 4, (1,
        // 1) maps to index 0. T and Y use the same scheme, and tau is plain 1-based.
        int aShift = -1 - lda + aOffset;
        int tauShift = -1 + tauOffset;
        int tShift = -1 - ldt + tOffset;
        int yShift = -1 - ldy + yOffset;
        double saved = 0.0;
        if (n <= 1)
        {
            return;
        }
        for (i = 1; i <= nb; i++)
        {
            if (i > 1)
            {
                this.multiplier.Multiply(StringResources.GetString(923159566), n - k, i - 1, -1.0, y, k + 1 + ldy + yShift, ldy, a, k + i - 1 + lda + aShift, lda, 1.0, ref a, k + 1 + i * lda + aShift, 1);
                // Column nb of T serves as scratch while column i is updated with the earlier
                // reflectors; it is written for real only at i = nb, after that update is done.
                this.workspace.CopyVector(i - 1, a, k + 1 + i * lda + aShift, 1, ref t, 1 + (nb * ldt) + tShift, 1);
                this.triangularSolver.SolveTriangular(StringResources.GetString(923160643), StringResources.GetString(923160564), StringResources.GetString(923159547), i - 1, a, k + 1 + lda + aShift, lda, ref t, 1 + (nb * ldt) + tShift, 1);
                this.multiplier.Multiply(StringResources.GetString(923160564), n - k - i + 1, i - 1, 1.0, a, k + i + lda + aShift, lda, a, k + i + (i * lda) + aShift, 1, 1.0, ref t, 1 + (nb * ldt) + tShift, 1);
                this.triangularSolver.SolveTriangular(StringResources.GetString(923160591), StringResources.GetString(923160564), StringResources.GetString(923159536), i - 1, t, tOffset, ldt, ref t, 1 + (nb * ldt) + tShift, 1);
                this.multiplier.Multiply(StringResources.GetString(923159566), n - k - i + 1, i - 1, -1.0, a, k + i + lda + aShift, lda, t, 1 + (nb * ldt) + tShift, 1, 1.0, ref a, k + i + (i * lda) + aShift, 1);
                this.triangularSolver.SolveTriangular(StringResources.GetString(923160643), StringResources.GetString(923159566), StringResources.GetString(923159547), i - 1, a, k + 1 + lda + aShift, lda, ref t, 1 + (nb * ldt) + tShift, 1);
                this.buffer.Apply(i - 1, -1.0, t, 1 + (nb * ldt) + tShift, 1, ref a, k + 1 + i * lda + aShift, 1);
                // Restores the entry of column i-1 that was set to 1.0 in the previous pass, now
                // that its reflector has been used.
                a[k + i - 1 + (i - 1) * lda + aShift] = saved;
            }
            // Works on the n-k-i+1 entries of column i from row k+i down and stores the scalar in
            // tau[i]; Math.Min keeps the start row within n when k+i equals n.
            this.dispatcher.GenerateReflector(n - k - i + 1, ref a[k + i + (i * lda) + aShift], ref a, System.Math.Min(k + i + 1, n) + (i * lda) + aShift, 1, ref tau[i + tauShift]);
            // The leading entry is saved and set to 1.0 so the column acts as the full reflector
            // vector in the products below.
            saved = a[k + i + (i * lda) + aShift];
            a[k + i + (i * lda) + aShift] = 1.0;
            this.multiplier.Multiply(StringResources.GetString(923159566), n - k, n - k - i + 1, 1.0, a, k + 1 + (i + 1) * lda + aShift, lda, a, k + i + (i * lda) + aShift, 1, 0.0, ref y, k + 1 + (i * ldy) + yShift, 1);
            this.multiplier.Multiply(StringResources.GetString(923160564), n - k - i + 1, i - 1, 1.0, a, k + i + lda + aShift, lda, a, k + i + (i * lda) + aShift, 1, 0.0, ref t, 1 + (i * ldt) + tShift, 1);
            this.multiplier.Multiply(StringResources.GetString(923159566), n - k, i - 1, -1.0, y, k + 1 + ldy + yShift, ldy, t, 1 + (i * ldt) + tShift, 1, 1.0, ref y, k + 1 + (i * ldy) + yShift, 1);
            // Y's new column is scaled by tau[i] and T's by -tau[i]; the triangular step then
            // applies T's leading block to the new column, and tau[i] goes on the diagonal.
            this.columnScaler.ScaleColumns(n - k, tau[i + tauShift], ref y, k + 1 + (i * ldy) + yShift, 1);
            this.columnScaler.ScaleColumns(i - 1, (0.0 - tau[i + tauShift]), ref t, 1 + (i * ldt) + tShift, 1);
            this.triangularSolver.SolveTriangular(StringResources.GetString(923160591), StringResources.GetString(923159892), StringResources.GetString(923159536), i - 1, t, tOffset, ldt, ref t, 1 + (i * ldt) + tShift, 1);
            t[i + (i * ldt) + tShift] = tau[i + tauShift];
        }
        // The last saved entry is restored only here, since the loop restores each one a pass
        // late.
        a[k + nb + nb * lda + aShift] = saved;
        // The top k rows of Y are built last: rows 1..k of A's columns 2..nb+1 are copied in,
        // combined with rows k+1..k+nb of the reflector columns, extended by the columns from nb+2
        // on when n exceeds k+nb, and then multiplied by T.
        this.layoutConverter.Copy(StringResources.GetString(923159521), k, nb, a, 1 + 2 * lda + aShift, lda, ref y, yOffset, ldy);
        this.gradientCalc.Multiply(StringResources.GetString(923159511), StringResources.GetString(923160643), StringResources.GetString(923159566), StringResources.GetString(923159547), k, nb, 1.0, a, k + 1 + lda + aShift, lda, ref y, yOffset, ldy);
        if (n > k + nb)
        {
            this.builder.MultiplyMatrices(StringResources.GetString(923159566), StringResources.GetString(923159566), k, nb, n - k - nb, 1.0, a, 1 + (2 + nb) * lda + aShift, lda, a, k + 1 + nb + lda + aShift, lda, 1.0, ref y, yOffset, ldy);
        }
        this.gradientCalc.Multiply(StringResources.GetString(923159511), StringResources.GetString(923160591), StringResources.GetString(923159566), StringResources.GetString(923159536), k, nb, 1.0, t, tOffset, ldt, ref y, yOffset, ldy);
    }
}
