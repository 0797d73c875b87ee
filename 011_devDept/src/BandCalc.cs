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
    /// Arrays use 1-based indices shifted by the dOffset, abOffset and aOffset offsets. A negative info marks
    /// the first failed argument check, and nbl == -1 asks only for the workspace size, reported in
    /// d[eigvals].
    /// </summary>
    public void FactorBlocks(int m, int n, ref double[] a, int lda, int kd, ref double[] ab, int ldab, ref double[] d, int eigvals, int nbl, ref int info)
    {
        int k2 = 0;
        int panelWidth = 0;
        int blockSize = 0;
        int panelInfo = 0;
        int minBlockSize = 0;
        int workStride = 0;
        int workspaceSize = 0;
        int crossover = 0;
        int dOffset = 0;
        int abOffset = 0;
        int optimalWorkspace = 0;
        int aOffset = 0;
        int minDimension = 0;
        bool sizeQuery = false;
        k2 = 0;
        panelInfo = 0;
        // Element (i,j) of a sits at a[i + j*kd + aOffset]. For example, with lda=1 and kd=3, (1,1)
        // maps to 1+3-4 = 0.
        aOffset = -1 - kd + lda;
        abOffset = -1 + ldab;
        dOffset = -1 + eigvals;
        info = 0;
        // The block size comes from the pool. The suggested workspace n*blockSize is stored before
        // validation so that a size query still receives it.
        blockSize = parameterPool.ResolveParameter(1, StringResources.GetString(923160361), StringResources.GetString(923160859), m, n, -1, -1);
        optimalWorkspace = n * blockSize;
        d[1 + dOffset] = optimalWorkspace;
        sizeQuery = nbl == -1;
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
        else if (nbl < Math.Max(1, n) && !sizeQuery)
        {
            info = -7;
        }
        if (info != 0)
        {
            errorLog.ReportIllegalValue(StringResources.GetString(923160361), -info);
            return;
        }
        if (sizeQuery)
        {
            return;
        }
        minDimension = Math.Min(m, n);
        // An empty matrix reports a workspace of 1 and does no work.
        if (minDimension == 0)
        {
            d[1 + dOffset] = 1.0;
            return;
        }
        minBlockSize = 2;
        crossover = 0;
        workspaceSize = n;
        // Blocking is used only for 1 < blockSize < min(m,n). If nbl cannot hold n*blockSize, the block
        // shrinks to nbl/n, and the minimum block width minBlockSize comes from parameter 2.
        if (blockSize > 1 && blockSize < minDimension)
        {
            crossover = Math.Max(0, parameterPool.ResolveParameter(3, StringResources.GetString(923160361), StringResources.GetString(923160859), m, n, -1, -1));
            if (crossover < minDimension)
            {
                workStride = n;
                workspaceSize = workStride * blockSize;
                if (nbl < workspaceSize)
                {
                    blockSize = nbl / workStride;
                    minBlockSize = Math.Max(2, parameterPool.ResolveParameter(2, StringResources.GetString(923160361), StringResources.GetString(923160859), m, n, -1, -1));
                }
            }
        }
        // If the block is below the minimum, or the crossover covers the whole matrix, k2
        // stays 1 and the unblocked call below factors everything.
        if (blockSize >= minBlockSize && blockSize < minDimension && crossover < minDimension)
        {
            // Each step factors a panel of panelWidth columns and then updates the columns to its
            // right. With minDimension=10, blockSize=4 and crossover=3, panels start at 1 and 5, and columns 9 and
            // 10 go to the unblocked call below.
            for (k2 = 1; blockSize >= 0 ? k2 <= minDimension - crossover : k2 >= minDimension - crossover; k2 += blockSize)
            {
                panelWidth = Math.Min(minDimension - k2 + 1, blockSize);
                factorizer.FactorizeBand(m - k2 + 1, panelWidth, ref a, k2 + k2 * kd + aOffset, kd, ref ab, k2 + abOffset, ref d, eigvals, ref panelInfo);
                // The trailing update runs only when columns remain to the right of the panel.
                if (k2 + panelWidth <= n)
                {
                    columnSolver.SolveTriangular(StringResources.GetString(923160432), StringResources.GetString(923160418), m - k2 + 1, panelWidth, ref a, k2 + k2 * kd + aOffset, kd, ab, k2 + abOffset, ref d, eigvals, workStride);
                    panelUpdater.ApplyPanelUpdate(StringResources.GetString(923160654), StringResources.GetString(923160564), StringResources.GetString(923160432), StringResources.GetString(923160418), m - k2 + 1, n - k2 - panelWidth + 1, panelWidth, a, k2 + k2 * kd + aOffset, kd, d, eigvals, workStride, ref a, k2 + (k2 + panelWidth) * kd + aOffset, kd, ref d, panelWidth + 1 + dOffset, workStride);
                }
            }
        }
        else
        {
            k2 = 1;
        }
        if (k2 <= minDimension)
        {
            factorizer.FactorizeBand(m - k2 + 1, n - k2 + 1, ref a, k2 + k2 * kd + aOffset, kd, ref ab, k2 + abOffset, ref d, eigvals, ref panelInfo);
        }
        // The final workspace report is n, or n times the block size chosen before any shrinking.
        d[1 + dOffset] = workspaceSize;
    }
}
