using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using devDept;
using devDept.Geometry;

internal sealed class BlockSolver {
    private StringMatcher matcher;

    private BufferPool2 bufferPool;

    private Assembler2 assembler;

    private ColumnSolver columnSolver;

    private PanelSolver panelSolver;

    private ErrorLog errorLog;

    private double[] factorWorkspace = new double[4160];

    public BlockSolver(StringMatcher matcher, BufferPool2 bufferPool, Assembler2 assembler, ColumnSolver columnSolver, PanelSolver panelSolver, ErrorLog errorLog) {
        this.matcher = matcher;
        this.bufferPool = bufferPool;
        this.assembler = assembler;
        this.columnSolver = columnSolver;
        this.panelSolver = panelSolver;
        this.errorLog = errorLog;
    }

    public BlockSolver() {
        StringMatcher stringMatcher = new StringMatcher();
        ArrayPool arrayPool = new ArrayPool();
        TimerSource timer = new TimerSource();
        WorkspaceBuffer workspace = new WorkspaceBuffer();
        ErrorLog log = new ErrorLog();
        BufferPool2 pool = new BufferPool2(arrayPool, timer);
        Builder builder = new Builder(stringMatcher, log);
        GradientCalc gradient = new GradientCalc(stringMatcher, log);
        Assembler2 blockAssembler = new Assembler2(stringMatcher, workspace, builder, gradient);
        MatrixMultiplier multiplier = new MatrixMultiplier(stringMatcher, log);
        TriangularSolver2 triangular = new TriangularSolver2(stringMatcher, log);
        ColumnSolver solver = new ColumnSolver(multiplier, triangular, stringMatcher);
        BandMatrixMultiplier band = new BandMatrixMultiplier(log);
        MatrixUpdater updater = new MatrixUpdater(multiplier, band, stringMatcher);
        PanelSolver panel = new PanelSolver(stringMatcher, updater, log);
        matcher = stringMatcher;
        bufferPool = pool;
        assembler = blockAssembler;
        columnSolver = solver;
        panelSolver = panel;
        errorLog = log;
    }

    /// <summary>
    /// Multiplies C by the orthogonal matrix made from k elementary reflectors stored in A and tau,
    /// from the left or right and transposed or not. Calling with lwork = -1 only writes the
    /// optimal workspace size to work[1]. Bad arguments set info to the negative position of the
    /// first bad one.
    /// </summary>
    public void SolveBlocked(string side, string trans, int m, int n, int k, ref double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] c, int cOffset, int ldc, ref double[] work, int workOffset, int lwork, ref int info) {
        string transT = new string(' ', 1);
        int i;
        int i1;
        int i2;
        int i3;
        int ib;
        int ic = 0;
        int jc = 0;
        int mi = 0;
        int ni = 0;
        int nb = 0;
        int nbMin;
        int nq;
        int nw;
        int iws;
        int ldWork;
        int lwkOpt = 0;
        int unblockedInfo = 0;
        int tOffset = 0;
        bool left = false;
        bool noTrans = false;
        bool query = false;
        int aBase = -1 - lda + aOffset;
        int tauBase = -1 + tauOffset;
        int cBase = -1 - ldc + cOffset;
        int workBase = -1 + workOffset;
        side = side.Substring(0, 1);
        trans = trans.Substring(0, 1);
        info = 0;
        left = matcher.IsSame(side, StringResources.GetString(923160904));
        noTrans = matcher.IsSame(trans, StringResources.GetString(923160896));
        query = lwork == -1;
        if (left) {
            nq = m;
            nw = n;
        } else {
            nq = n;
            nw = m;
        }
        if (!(left || matcher.IsSame(side, StringResources.GetString(923160765)))) { info = -1; }
        else if (!(noTrans || matcher.IsSame(trans, StringResources.GetString(923160620)))) { info = -2; }
        else if (m < 0) { info = -3; }
        else if (n < 0) { info = -4; }
        else if (k < 0 || k > nq) { info = -5; }
        else if (lda < Math.Max(1, k)) { info = -7; }
        else if (ldc < Math.Max(1, m)) { info = -10; }
        else if (lwork < Math.Max(1, nw) && !query) { info = -12; }
        if (info == 0) {
            // The block size is capped at 64 because the triangular factor workspace holds 65
            // rows, and 4160 is 65 × 64.
            nb = Math.Min(64, bufferPool.QueryBlockSize(1, StringResources.GetString(923160317), side + trans, m, n, k, -1));
            lwkOpt = Math.Max(1, nw) * nb;
            work[1 + workBase] = lwkOpt;
        }
        if (info != 0) {
            errorLog.ReportIllegalValue(StringResources.GetString(923160317), -info);
            return;
        }

        if (query) {
            return;
        }

        if (m == 0 || n == 0 || k == 0) {
            work[1 + workBase] = 1.0;
            return;
        }

        nbMin = 2;
        ldWork = nw;
        if (nb > 1 && nb < k) {
            iws = nw * nb;
            if (lwork < iws) {
                // With too little workspace, the block is shrunk to whatever fits. If it drops
                // below the minimum useful size, the code falls back to the unblocked path.
                nb = lwork / ldWork;
                nbMin = Math.Max(2, bufferPool.QueryBlockSize(2, StringResources.GetString(923160317), side + trans, m, n, k, -1));
            }
        } else {
            iws = nw;
        }

        if (nb < nbMin || nb >= k) {
            panelSolver.ApplyUnblocked(side, trans, m, n, k, ref a, aOffset, lda, tau, tauOffset, ref c, cOffset, ldc, ref work, workOffset, ref unblockedInfo);
        } else {
            // Reflectors are applied in forward block order for left with no transpose and for
            // right with transpose, and in backward order otherwise. For example, k = 130 and nb =
            // 64 start the backward sweep at block 129.
            if ((left && noTrans) || (!left && !noTrans)) {
                i1 = 1;
                i2 = k;
                i3 = nb;
            } else {
                i1 = (k - 1) / nb * nb + 1;
                i2 = 1;
                i3 = -nb;
            }

            if (left) {
                ni = n;
                jc = 1;
            } else {
                mi = m;
                ic = 1;
            }

            if (noTrans) {
                MathUtil.AssignString(ref transT, StringResources.GetString(923160620));
            } else {
                MathUtil.AssignString(ref transT, StringResources.GetString(923160896));
            }

            for (i = i1; (i3 >= 0) ? (i <= i2) : (i >= i2); i += i3) {
                ib = Math.Min(nb, k - i + 1);
                // Builds the ib × ib triangular factor T for the current block, so the block
                // reflector can be applied as one matrix product.
                columnSolver.FormTriangularFactor(StringResources.GetString(923160432), StringResources.GetString(923160375), nq - i + 1, ib, ref a, i + i * lda + aBase, lda, tau, i + tauBase, ref factorWorkspace, tOffset, 65);
                if (left) {
                    mi = m - i + 1;
                    ic = i;
                } else {
                    ni = n - i + 1;
                    jc = i;
                }

                assembler.ApplyBlockReflector(side, transT, StringResources.GetString(923160432), StringResources.GetString(923160375), mi, ni, ib, a, i + i * lda + aBase, lda, factorWorkspace, tOffset, 65, ref c, ic + jc * ldc + cBase, ldc, ref work, workOffset, ldWork);
            }
        }

        work[1 + workBase] = lwkOpt;
    }
}
