/*
 * Finishes a merge step for singular values. nl and nr size two subproblems, sqre (0 or 1) adds an
 * extra column, and k values remain after deflation. Each of the k values comes from the
 * Evaluator3 solve into d. The weight vector z is then recomputed from that solved data and the
 * vectors are normalised into q. Dense products with u2 and vt2 then form the left vectors in u
 * and the right vectors in vt, split by the group counts in ctot. Arrays are addressed 1-based and
 * column-major through per-array base offsets.
 */
using System;

/// <summary>
/// Computes the singular values and vectors of a merged block from the roots of its secular equation.
/// </summary>
internal sealed class SolverPipeline
{
    #region private fields

    private SettingsStore settings;
    private IntegerScaler scaler;
    private WorkspaceBuffer scratch;
    private MatrixProductKernel multiplier;
    private Multiplier blockCopier;
    private EigenBisector bisector;
    private Evaluator3 evaluator;
    private ErrorSink errors;

    #endregion

    #region constructors

    public SolverPipeline(SettingsStore settings, IntegerScaler scaler, WorkspaceBuffer scratch, MatrixProductKernel multiplier, Multiplier blockCopier, EigenBisector bisector, Evaluator3 evaluator, ErrorSink errors)
    {
        this.settings = settings;
        this.scaler = scaler;
        this.scratch = scratch;
        this.multiplier = multiplier;
        this.blockCopier = blockCopier;
        this.bisector = bisector;
        this.evaluator = evaluator;
        this.errors = errors;
    }

    /// <summary>
    /// Builds one collaborator graph that shares a single SettingsStore, FirstLetterComparer and
    /// ErrorSink. The same root evaluator feeds both the bisector and the Evaluator3.
    /// </summary>
    public SolverPipeline()
    {
        SettingsStore settings = new SettingsStore();
        IntegerScaler scaler = new IntegerScaler();
        WorkspaceBuffer scratch = new WorkspaceBuffer();
        FirstLetterComparer comparer = new FirstLetterComparer();
        ErrorSink errors = new ErrorSink();
        Settings3 options = new Settings3();
        MatrixProductKernel multiplier = new MatrixProductKernel(comparer, errors);
        Multiplier blockCopier = new Multiplier(comparer);
        EdgeTable edgeTable = new EdgeTable(settings);
        SeriesSolver seriesSolver = new SeriesSolver(settings);
        VertexTable vertexTable = new VertexTable(settings);
        TopologyContext topology = new TopologyContext(settings, edgeTable, seriesSolver, vertexTable);
        Evaluator2 rootEvaluator = new Evaluator2(comparer, topology);
        EigenBisector bisector = new EigenBisector(comparer, rootEvaluator, errors);
        Evaluator3 evaluator = new Evaluator3(new BracketSolver(rootEvaluator), options, rootEvaluator);
        this.settings = settings;
        this.scaler = scaler;
        this.scratch = scratch;
        this.multiplier = multiplier;
        this.blockCopier = blockCopier;
        this.bisector = bisector;
        this.evaluator = evaluator;
        this.errors = errors;
    }

    #endregion

    #region public methods

    public void SolveBlock(int nl, int nr, int sqre, int k, ref double[] d, int dOffset, ref double[] q, int qOffset, int ldq, ref double[] dsigma, int dsigmaOffset, ref double[] u, int uOffset, int ldu, double[] u2, int u2Offset, int ldu2, ref double[] vt, int vtOffset, int ldvt, ref double[] vt2, int vt2Offset, int ldvt2, int[] idxc, int idxcOffset, int[] ctot, int ctotOffset, ref double[] z, int zOffset, ref int info)
    {
        // Each base lets element (i, j) be read as a[i + j*ld + base]. For example, qOffset 0 and
        // ldq 5 give qBase -6, so q(1,1) maps to index 0.
        int dBase = dOffset - 1;
        int qBase = qOffset - ldq - 1;
        int dsigmaBase = dsigmaOffset - 1;
        int uBase = uOffset - ldu - 1;
        int u2Base = u2Offset - ldu2 - 1;
        int vtBase = vtOffset - ldvt - 1;
        int vt2Base = vt2Offset - ldvt2 - 1;
        int idxcBase = idxcOffset - 1;
        int ctotBase = ctotOffset - 1;
        int zBase = zOffset - 1;

        // A failing check stores a negative code; the error sink receives its positive value and
        // nothing is computed.
        info = 0;
        if (nl < 1)
            info = -1;
        else if (nr < 1)
            info = -2;
        else if (sqre != 1 && sqre != 0)
            info = -3;

        // Example: nl 3, nr 2, sqre 1 gives n 6, m 7, nlp1 4, nlp2 5.
        int n = nl + nr + 1;
        int m = n + sqre;
        int nlp1 = nl + 1;
        int nlp2 = nl + 2;

        if (k < 1 || k > n)
            info = -4;
        else if (ldq < k)
            info = -7;
        else if (ldu < n)
            info = -10;
        else if (ldu2 < n)
            info = -12;
        else if (ldvt < m)
            info = -14;
        else if (ldvt2 < m)
            info = -16;

        if (info != 0)
        {
            this.errors.Report(StringLookup.GetString(1159772702), -info);
            return;
        }

        // With a single value, d(1) is |z(1)| and row 1 of vt2 becomes row 1 of vt. Column 1 of u2
        // is copied into u when z(1) is positive and negated when z(1) is zero or negative.
        if (k == 1)
        {
            d[1 + dBase] = Math.Abs(z[1 + zBase]);
            this.scratch.CopyVector(m, vt2, 1 + ldvt2 + vt2Base, ldvt2, ref vt, 1 + ldvt + vtBase, ldvt);
            if (z[1 + zBase] > 0d)
            {
                this.scratch.CopyVector(n, u2, 1 + ldu2 + u2Base, 1, ref u, 1 + ldu + uBase, 1);
                return;
            }
            for (int i = 1; i <= n; i++)
                u[i + ldu + uBase] = -u2[i + ldu2 + u2Base];
            return;
        }

        // Each dsigma entry is rewritten from AddValues of itself minus itself before any root
        // reads it.
        for (int i = 1; i <= k; i++)
            dsigma[i + dsigmaBase] = this.settings.AddValues(dsigma[i + dsigmaBase], dsigma[i + dsigmaBase]) - dsigma[i + dsigmaBase];

        // The original z is kept in column 1 of q because z changes below and its signs are needed
        // when z is rebuilt.
        this.scratch.CopyVector(k, z, zOffset, 1, ref q, qOffset, 1);
        // rho starts as the norm of z. z is passed to the bisector's Scale with rho and 1, and rho
        // is then squared for the root solves.
        double rho = this.scaler.Norm(k, z, zOffset, 1);
        this.bisector.Scale(StringLookup.GetString(1159766033), 0, 0, rho, 1d, k, 1, ref z, zOffset, k, ref info);
        rho *= rho;

        // Roots of the secular equation.
        for (int j = 1; j <= k; j++)
        {
            // Each solve writes d(j) and fills column j of u and vt with data that the loops below
            // read; a nonzero info stops the whole method.
            this.evaluator.Solve(k, j, dsigma, dsigmaOffset, z, zOffset, ref u, 1 + j * ldu + uBase, rho, ref d[j + dBase], ref vt, 1 + j * ldvt + vtBase, ref info);
            if (info != 0)
                return;
        }

        // Each z(i) is rebuilt as a product over the columns. The j<i terms pair dsigma(i) with
        // dsigma(j), and the remaining terms pair it with dsigma(j+1), so the i-th root is
        // skipped.
        for (int i = 1; i <= k; i++)
        {
            z[i + zBase] = u[i + k * ldu + uBase] * vt[i + k * ldvt + vtBase];
            for (int j = 1; j <= i - 1; j++)
                z[i + zBase] = z[i + zBase] * (u[i + j * ldu + uBase] * vt[i + j * ldvt + vtBase] / (dsigma[i + dsigmaBase] - dsigma[j + dsigmaBase]) / (dsigma[i + dsigmaBase] + dsigma[j + dsigmaBase]));
            for (int j = i; j <= k - 1; j++)
                z[i + zBase] = z[i + zBase] * (u[i + j * ldu + uBase] * vt[i + j * ldvt + vtBase] / (dsigma[i + dsigmaBase] - dsigma[j + 1 + dsigmaBase]) / (dsigma[i + dsigmaBase] + dsigma[j + 1 + dsigmaBase]));
            // The result takes the sign of the original z(i) saved in q(i,1).
            z[i + zBase] = MathUtil.CopySign(Math.Sqrt(Math.Abs(z[i + zBase])), q[i + ldq + qBase]);
        }

        // Left singular vectors of the modified problem.
        for (int i = 1; i <= k; i++)
        {
            // Column i of vt becomes z(j)/u(j,i)/vt(j,i), and u holds -1 in row 1 and dsigma(j)
            // times that in the other rows.
            vt[1 + i * ldvt + vtBase] = z[1 + zBase] / u[1 + i * ldu + uBase] / vt[1 + i * ldvt + vtBase];
            u[1 + i * ldu + uBase] = -1d;
            for (int j = 2; j <= k; j++)
            {
                vt[j + i * ldvt + vtBase] = z[j + zBase] / u[j + i * ldu + uBase] / vt[j + i * ldvt + vtBase];
                u[j + i * ldu + uBase] = dsigma[j + dsigmaBase] * vt[j + i * ldvt + vtBase];
            }
            double temp = this.scaler.Norm(k, u, 1 + i * ldu + uBase, 1);
            // After normalising, the column goes into q with rows permuted by idxc; row 1 is never
            // permuted.
            q[1 + i * ldq + qBase] = u[1 + i * ldu + uBase] / temp;
            for (int j = 2; j <= k; j++)
            {
                int jc = idxc[j + idxcBase];
                q[j + i * ldq + qBase] = u[jc + i * ldu + uBase] / temp;
            }
        }

        int ktemp;
        int ctemp;

        // Update the left singular vector matrix.
        if (k == 2)
        {
            // With k 2 one full product over all n rows replaces the group-wise path.
            this.multiplier.Multiply(StringLookup.GetString(1159766508), StringLookup.GetString(1159766508), n, k, k, 1d, u2, u2Offset, ldu2, q, qOffset, ldq, 0d, ref u, uOffset, ldu);
        }
        else
        {
            if (ctot[1 + ctotBase] > 0)
            {
                // The top nl rows use the columns of group 1, starting at column 2; group 3 is
                // added with beta 1. Example: ctot 2, 1, 1 puts group 3 at column 2+2+1 = 5.
                this.multiplier.Multiply(StringLookup.GetString(1159766508), StringLookup.GetString(1159766508), nl, k, ctot[1 + ctotBase], 1d, u2, 1 + 2 * ldu2 + u2Base, ldu2, q, 2 + ldq + qBase, ldq, 0d, ref u, 1 + ldu + uBase, ldu);
                if (ctot[3 + ctotBase] > 0)
                {
                    ktemp = 2 + ctot[1 + ctotBase] + ctot[2 + ctotBase];
                    this.multiplier.Multiply(StringLookup.GetString(1159766508), StringLookup.GetString(1159766508), nl, k, ctot[3 + ctotBase], 1d, u2, 1 + ktemp * ldu2 + u2Base, ldu2, q, ktemp + ldq + qBase, ldq, 1d, ref u, 1 + ldu + uBase, ldu);
                }
            }
            else if (ctot[3 + ctotBase] > 0)
            {
                ktemp = 2 + ctot[1 + ctotBase] + ctot[2 + ctotBase];
                this.multiplier.Multiply(StringLookup.GetString(1159766508), StringLookup.GetString(1159766508), nl, k, ctot[3 + ctotBase], 1d, u2, 1 + ktemp * ldu2 + u2Base, ldu2, q, ktemp + ldq + qBase, ldq, 0d, ref u, 1 + ldu + uBase, ldu);
            }
            else
            {
                // When neither group 1 nor group 3 has columns, the top rows are copied from u2
                // instead of multiplied.
                this.blockCopier.CopyMatrix(StringLookup.GetString(1159766119), nl, k, u2, u2Offset, ldu2, ref u, uOffset, ldu);
            }
            // Row nlp1 of u takes row 1 of q; q's stride ldq turns the row into a strided copy.
            this.scratch.CopyVector(k, q, 1 + ldq + qBase, ldq, ref u, nlp1 + ldu + uBase, ldu);
            ktemp = 2 + ctot[1 + ctotBase];
            ctemp = ctot[2 + ctotBase] + ctot[3 + ctotBase];
            // The bottom nr rows, from nlp2 on, use groups 2 and 3 together, starting at column
            // 2+ctot(1).
            this.multiplier.Multiply(StringLookup.GetString(1159766508), StringLookup.GetString(1159766508), nr, k, ctemp, 1d, u2, nlp2 + ktemp * ldu2 + u2Base, ldu2, q, ktemp + ldq + qBase, ldq, 0d, ref u, nlp2 + ldu + uBase, ldu);
        }

        // Right singular vectors of the modified problem.
        for (int i = 1; i <= k; i++)
        {
            double temp = this.scaler.Norm(k, vt, 1 + i * ldvt + vtBase, 1);
            // Here q is filled row by row, so row i of q is the normalised, idxc-permuted column i
            // of vt.
            q[i + ldq + qBase] = vt[1 + i * ldvt + vtBase] / temp;
            for (int j = 2; j <= k; j++)
            {
                int jc = idxc[j + idxcBase];
                q[i + j * ldq + qBase] = vt[jc + i * ldvt + vtBase] / temp;
            }
        }

        // Update the right singular vector matrix.
        if (k == 2)
        {
            // With k 2 a single product covers all m columns of vt, and the method ends.
            this.multiplier.Multiply(StringLookup.GetString(1159766508), StringLookup.GetString(1159766508), k, m, k, 1d, q, qOffset, ldq, vt2, vt2Offset, ldvt2, 0d, ref vt, vtOffset, ldvt);
            return;
        }

        ktemp = 1 + ctot[1 + ctotBase];
        // The first nlp1 columns of vt come from column 1 of q and group 1.
        this.multiplier.Multiply(StringLookup.GetString(1159766508), StringLookup.GetString(1159766508), k, nlp1, ktemp, 1d, q, 1 + ldq + qBase, ldq, vt2, 1 + ldvt2 + vt2Base, ldvt2, 0d, ref vt, 1 + ldvt + vtBase, ldvt);
        ktemp = 2 + ctot[1 + ctotBase] + ctot[2 + ctotBase];
        // Group 3 is added only when its start row fits within ldvt2.
        if (ktemp <= ldvt2)
            this.multiplier.Multiply(StringLookup.GetString(1159766508), StringLookup.GetString(1159766508), k, nlp1, ctot[3 + ctotBase], 1d, q, 1 + ktemp * ldq + qBase, ldq, vt2, ktemp + ldvt2 + vt2Base, ldvt2, 1d, ref vt, 1 + ldvt + vtBase, ldvt);

        ktemp = ctot[1 + ctotBase] + 1;
        int nrp1 = nr + sqre;
        // When group 1 is not empty, column 1 of q and the right-hand part of row 1 of vt2 are
        // copied to position ktemp. The next product can then cover that data and groups 2 and 3
        // as one contiguous block. Example: ctot(1) 2 gives ktemp 3.
        if (ktemp > 1)
        {
            for (int i = 1; i <= k; i++)
                q[i + ktemp * ldq + qBase] = q[i + ldq + qBase];
            for (int i = nlp2; i <= m; i++)
                vt2[ktemp + i * ldvt2 + vt2Base] = vt2[1 + i * ldvt2 + vt2Base];
        }
        ctemp = 1 + ctot[2 + ctotBase] + ctot[3 + ctotBase];
        // The last nrp1 = nr + sqre columns of vt, from nlp2 on, come from that block of 1 +
        // ctot(2) + ctot(3) columns.
        this.multiplier.Multiply(StringLookup.GetString(1159766508), StringLookup.GetString(1159766508), k, nrp1, ctemp, 1d, q, 1 + ktemp * ldq + qBase, ldq, vt2, ktemp + nlp2 * ldvt2 + vt2Base, ldvt2, 0d, ref vt, 1 + nlp2 * ldvt + vtBase, ldvt);
    }

    #endregion
}
