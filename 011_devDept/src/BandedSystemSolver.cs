/*
 * Solves a system whose banded matrix is already factored into band storage AB, with row pivots in
 * IPiv, and overwrites the NRHS right-hand sides in B with the solution. Arguments are checked
 * first, and a bad one is reported through the error log with its position. Depending on the Trans
 * code, one path applies the stored row swaps and lower multipliers going forward and then runs a
 * banded triangular solve per column. The other path runs the triangular solve first and then
 * undoes the multipliers and swaps going backward. Indices are 1-based and shifted by the cab, cip
 * and cb offsets.
 */
using System;

internal sealed class BandedSystemSolver
{
    private readonly StringMatcher matcher;
    private readonly MatrixMultiplier multiplier;
    private readonly BandMatrixMultiplier bandMultiplier;
    private readonly VectorSwapper swapper;
    private readonly BandTriangularSolver triangularSolver;
    private readonly ErrorLog errorLog;

    /// <summary>
    /// Takes every collaborator from the caller, so several solvers can share one matcher and one
    /// error log.
    /// </summary>
    public BandedSystemSolver(StringMatcher matcher, MatrixMultiplier multiplier, BandMatrixMultiplier bandMultiplier, VectorSwapper swapper, BandTriangularSolver triangularSolver, ErrorLog errorLog)
    {
        this.matcher = matcher;
        this.multiplier = multiplier;
        this.bandMultiplier = bandMultiplier;
        this.swapper = swapper;
        this.triangularSolver = triangularSolver;
        this.errorLog = errorLog;
    }

    /// <summary>
    /// Builds its own collaborators, giving the multipliers and the triangular solver the same
    /// matcher and error log.
    /// </summary>
    public BandedSystemSolver()
    {
        StringMatcher sm = new StringMatcher();
        ErrorLog log = new ErrorLog();
        VectorSwapper vs = new VectorSwapper();
        MatrixMultiplier mm = new MatrixMultiplier(sm, log);
        BandMatrixMultiplier bm = new BandMatrixMultiplier(log);
        BandTriangularSolver ts = new BandTriangularSolver(sm, log);
        matcher = sm;
        multiplier = mm;
        bandMultiplier = bm;
        swapper = vs;
        triangularSolver = ts;
        errorLog = log;
    }

    public void SolveBandedSystem(string Trans, int N, int KL, int KU, int NRHS, double[] AB, int OffsetAB, int LDAB, int[] IPiv, int OffsetIPiv, ref double[] B, int OffsetB, int LDB, ref int Info)
    {
        int i, j, l, lm;
        bool hasLower = false;
        bool noTrans = false;
        i = 0;
        j = 0;
        int kd = 0;
        l = 0;
        lm = 0;

        // These offsets let the 1-based column-major form i + j*LD address the flat arrays: entry
        // (i, j) of AB sits at i + j*LDAB + cab, which is OffsetAB + (i-1) + (j-1)*LDAB, so (1, 1)
        // maps to OffsetAB.
        int cab = -1 - LDAB + OffsetAB;
        int cip = -1 + OffsetIPiv;
        int cb = -1 - LDB + OffsetB;
        // Only the first character of Trans is compared, and an empty string throws here.
        Trans = Trans.Substring(0, 1);
        Info = 0;

        // Info becomes minus the position of the first bad argument. For example, it is -7 when
        // LDAB is below 2*KL+KU+1; with KL = 2 and KU = 1, at least 6 band rows are required.
        noTrans = matcher.IsSameInitial(Trans, StringResources.GetString(923160896));
        if (!noTrans && !matcher.IsSameInitial(Trans, StringResources.GetString(923160620)) && !matcher.IsSameInitial(Trans, StringResources.GetString(923160612))) {
            Info = -1;
        } else if (N < 0) {
            Info = -2;
        } else if (KL < 0) {
            Info = -3;
        } else if (KU < 0) {
            Info = -4;
        } else if (NRHS < 0) {
            Info = -5;
        } else if (LDAB < 2 * KL + KU + 1) {
            Info = -7;
        } else if (LDB < Math.Max(1, N)) {
            Info = -10;
        }
        if (Info != 0) {
            errorLog.ReportIllegalValue(StringResources.GetString(923160604), -Info);
            return;
        }
        // With an empty problem nothing is touched and Info stays 0.
        if (N == 0 || NRHS == 0) {
            return;
        }
        // kd is the AB row that holds the diagonal, and the multipliers of column j start at row
        // kd+1. For example, KL = 2 and KU = 1 give kd = 4, so rows 5 and 6 hold the two
        // multipliers.
        kd = KU + KL + 1;
        hasLower = KL > 0;

        if (noTrans) {
            if (hasLower) {
                // For each column, the recorded row swap is applied to every right-hand side, and
                // then multipliers times row j are subtracted from the next lm rows. lm shrinks at
                // the end: N = 5, KL = 2 and j = 4 give lm = 1.
                for (j = 1; j <= N - 1; j++) {
                    lm = Math.Min(KL, N - j);
                    l = IPiv[j + cip];
                    if (l != j) {
                        swapper.SwapVectors(NRHS, ref B, l + LDB + cb, LDB, ref B, j + LDB + cb, LDB);
                    }
                    bandMultiplier.AccumulateBandProduct(lm, NRHS, -1.0, AB, kd + 1 + j * LDAB + cab, 1, B, j + LDB + cb, LDB, ref B, j + 1 + LDB + cb, LDB);
                }
            }
            // Each right-hand side column is solved on its own against the upper band of width
            // KL+KU.
            for (i = 1; i <= NRHS; i++) {
                triangularSolver.SolveTriangularBand(StringResources.GetString(923160591), StringResources.GetString(923160699), StringResources.GetString(923160579), N, KL + KU, AB, OffsetAB, LDAB, ref B, 1 + i * LDB + cb, 1);
            }
            return;
        }

        // For the other Trans codes, the banded triangular solve under the second mode code comes
        // first, and then the lower steps are undone in reverse column order.
        for (i = 1; i <= NRHS; i++) {
            triangularSolver.SolveTriangularBand(StringResources.GetString(923160591), StringResources.GetString(923160564), StringResources.GetString(923160579), N, KL + KU, AB, OffsetAB, LDAB, ref B, 1 + i * LDB + cb, 1);
        }
        if (hasLower) {
            for (j = N - 1; j >= 1; j--) {
                lm = Math.Min(KL, N - j);
                // Row j of B is updated from rows j+1..j+lm before the swap for column j is
                // applied, which is the reverse of the forward pass.
                multiplier.Multiply(StringResources.GetString(923160564), lm, NRHS, -1.0, B, j + 1 + LDB + cb, LDB, AB, kd + 1 + j * LDAB + cab, 1, 1.0, ref B, j + LDB + cb, LDB);
                l = IPiv[j + cip];
                if (l != j) {
                    swapper.SwapVectors(NRHS, ref B, l + LDB + cb, LDB, ref B, j + LDB + cb, LDB);
                }
            }
        }
    }
}
