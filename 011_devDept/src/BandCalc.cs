using System;

/// <summary>
/// Blocked factorization driver. The parameterless constructor wires one shared error log,
/// parameter pool and matcher into every collaborator.
/// </summary>
internal sealed class BandCalc
{
    private DecompositionDriver factorizer;
    private Assembler2 panelUpdater;
    private ColumnSolver columnSolver;
    private ErrorLog errorLog;
    private BufferPool2 parameterPool;
    public BandCalc(DecompositionDriver ast4FctHnd, Assembler2 ast4MtHnd, ColumnSolver ast4VevHnd, ErrorLog CErrorHndHelper, BufferPool2 ast4AdmHnd)
    {
        factorizer = ast4FctHnd;
        panelUpdater = ast4MtHnd;
        columnSolver = ast4VevHnd;
        errorLog = CErrorHndHelper;
        parameterPool = ast4AdmHnd;
    }

    public BandCalc()
    {
        ErrorLog chanErrorHndHelper = new ErrorLog();
        BufferPool2 ast4AdmHnd = new BufferPool2(new ArrayPool(), new TimerSource());
        StringMatcher ast70BlasTranslator = new StringMatcher();
        Builder ast4VerHnd = new Builder(ast70BlasTranslator, chanErrorHndHelper);
        MatrixMultiplier ast4UtiHnd = new MatrixMultiplier(ast70BlasTranslator, chanErrorHndHelper);
        Context context = new Context();
        Pipeline ast4AfxHnd = new Pipeline(context, new MachineParameters(context), new ArrayReader(context), new LevelEstimator(context));
        GradientCalc ast4FacHnd = new GradientCalc(ast70BlasTranslator, chanErrorHndHelper);
        TriangularSolver2 ast4SfxHnd = new TriangularSolver2(ast70BlasTranslator, chanErrorHndHelper);
        DecompositionDriver ast4FctHnd = new DecompositionDriver(new MatrixUpdater(ast4UtiHnd, new BandMatrixMultiplier(chanErrorHndHelper), ast70BlasTranslator), new Dispatcher2(new AdapterFactory(ast70BlasTranslator, ast4AfxHnd), new MagnitudeCalculator(), new VectorMath4(), new MatrixColumnScaler()), chanErrorHndHelper);
        Assembler2 ast4MtHnd = new Assembler2(ast70BlasTranslator, new WorkspaceBuffer(), ast4VerHnd, ast4FacHnd);
        ColumnSolver ast4VevHnd = new ColumnSolver(ast4UtiHnd, ast4SfxHnd, ast70BlasTranslator);
        factorizer = ast4FctHnd;
        panelUpdater = ast4MtHnd;
        columnSolver = ast4VevHnd;
        errorLog = chanErrorHndHelper;
        parameterPool = ast4AdmHnd;
    }

    /// <summary>
    /// Arrays use 1-based indices shifted by the num6, num7 and num9 offsets. A negative info marks
    /// the first failed argument check, and nbl == -1 asks only for the workspace size, reported in
    /// d[eigvals].
    /// </summary>
    public void FactorBlocks(int m, int n, ref double[] a, int lda, int kd, ref double[] ab, int ldab, ref double[] d, int eigvals, int nbl, ref int info)
    {
        int k2 = 0;
        int imaxval = 0;
        int num = 0;
        int length = 0;
        int num2 = 0;
        int num3 = 0;
        int num4 = 0;
        int num5 = 0;
        int num6 = 0;
        int num7 = 0;
        int num8 = 0;
        int num9 = 0;
        int num10 = 0;
        bool qUICK = false;
        k2 = 0;
        length = 0;
        // Element (i,j) of a sits at a[i + j*kd + num9]. For example, with lda=1 and kd=3, (1,1)
        // maps to 1+3-4 = 0.
        num9 = -1 - kd + lda;
        num7 = -1 + ldab;
        num6 = -1 + eigvals;
        info = 0;
        // The block size comes from the pool. The suggested workspace n*num is stored before
        // validation so that a size query still receives it.
        num = parameterPool.ResolveParameter(1, StringResources.GetString(923160361), StringResources.GetString(923160859), m, n, -1, -1);
        num8 = n * num;
        d[1 + num6] = num8;
        qUICK = nbl == -1;
        if (m < 0)
        {
            info = -1;
        }
        else if (n < 0)
        {
            info = -2;
        }
        else if (kd < Math.Max(1, m))
        {
            info = -4;
        }
        else if (nbl < Math.Max(1, n) && !qUICK)
        {
            info = -7;
        }
        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923160361), -info);
            return;
        }
        if (qUICK)
        {
            return;
        }
        num10 = Math.Min(m, n);
        // An empty matrix reports a workspace of 1 and does no work.
        if (num10 == 0)
        {
            d[1 + num6] = 1.0;
            return;
        }
        num2 = 2;
        num5 = 0;
        num4 = n;
        // Blocking is used only for 1 < num < min(m,n). If nbl cannot hold n*num, the block
        // shrinks to nbl/n, and the minimum block width num2 comes from parameter 2.
        if (num > 1 && num < num10)
        {
            num5 = Math.Max(0, parameterPool.ResolveParameter(3, StringResources.GetString(923160361), StringResources.GetString(923160859), m, n, -1, -1));
            if (num5 < num10)
            {
                num3 = n;
                num4 = num3 * num;
                if (nbl < num4)
                {
                    num = nbl / num3;
                    num2 = Math.Max(2, parameterPool.ResolveParameter(2, StringResources.GetString(923160361), StringResources.GetString(923160859), m, n, -1, -1));
                }
            }
        }
        // If the block is below the minimum, or the crossover num5 covers the whole matrix, k2
        // stays 1 and the unblocked call below factors everything.
        if (num >= num2 && num < num10 && num5 < num10)
        {
            // Each step factors a panel of imaxval columns and then updates the columns to its
            // right. With num10=10, num=4 and num5=3, panels start at 1 and 5, and columns 9 and
            // 10 go to the unblocked call below.
            for (k2 = 1; num >= 0 ? k2 <= num10 - num5 : k2 >= num10 - num5; k2 += num)
            {
                imaxval = Math.Min(num10 - k2 + 1, num);
                factorizer.FactorizeBand(m - k2 + 1, imaxval, ref a, k2 + k2 * kd + num9, kd, ref ab, k2 + num7, ref d, eigvals, ref length);
                // The trailing update runs only when columns remain to the right of the panel.
                if (k2 + imaxval <= n)
                {
                    columnSolver.SolveTriangular(StringResources.GetString(923160432), StringResources.GetString(923160418), m - k2 + 1, imaxval, ref a, k2 + k2 * kd + num9, kd, ab, k2 + num7, ref d, eigvals, num3);
                    panelUpdater.ApplyPanelUpdate(StringResources.GetString(923160654), StringResources.GetString(923160564), StringResources.GetString(923160432), StringResources.GetString(923160418), m - k2 + 1, n - k2 - imaxval + 1, imaxval, a, k2 + k2 * kd + num9, kd, d, eigvals, num3, ref a, k2 + (k2 + imaxval) * kd + num9, kd, ref d, imaxval + 1 + num6, num3);
                }
            }
        }
        else
        {
            k2 = 1;
        }
        if (k2 <= num10)
        {
            factorizer.FactorizeBand(m - k2 + 1, n - k2 + 1, ref a, k2 + k2 * kd + num9, kd, ref ab, k2 + num7, ref d, eigvals, ref length);
        }
        // The final workspace report is n, or n times the block size chosen before any shrinking.
        d[1 + num6] = num4;
    }
}
