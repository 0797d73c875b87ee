/*
 * Runs one merge step of a split symmetric eigenproblem: d and the columns of q hold the
 * eigenvalues and eigenvectors of two subproblems of orders n1 and n - n1, and rho·z is a rank-one
 * term joining them. SolveEigen orders the combined values, then deflates entries whose z weight
 * is negligible or whose value is close enough to a neighbour's that one plane rotation moves the
 * pair's weight into a single entry. Surviving values and weights go to dLambda and w. The
 * deflated eigenvectors and eigenvalues are written back to the tail of q and d. The injected
 * helpers do the copying, scaling, rotation and lookups.
 */
using System;

internal sealed class TridiagonalEigenSolver
{
    private FactorizationHelper factorizationHelper;
    private Evaluator2 evaluator;
    private BufferSet bufferSet;
    private WorkspaceBuffer scratchBuffer;
    private Multiplier multiplier;
    private Reducer reducer;
    private RotationApplier rotationApplier;
    private ArrayScaler arrayScaler;
    private ErrorSink errorSink;

    private int[] typeCounts = new int[4];
    private int[] typeStarts = new int[4];

    public TridiagonalEigenSolver(FactorizationHelper factorizationHelper, Evaluator2 evaluator, BufferSet bufferSet, WorkspaceBuffer scratchBuffer, Multiplier multiplier, Reducer reducer, RotationApplier rotationApplier, ArrayScaler arrayScaler, ErrorSink errorSink)
    {
        this.factorizationHelper = factorizationHelper;
        this.evaluator = evaluator;
        this.bufferSet = bufferSet;
        this.scratchBuffer = scratchBuffer;
        this.multiplier = multiplier;
        this.reducer = reducer;
        this.rotationApplier = rotationApplier;
        this.arrayScaler = arrayScaler;
        this.errorSink = errorSink;
    }

    /// <summary>
    /// Builds the helper graph itself: one SettingsStore is shared by the edge, series and vertex
    /// tables and the topology context, and one FirstLetterComparer is shared by the evaluator and
    /// the multiplier.
    /// </summary>
    public TridiagonalEigenSolver()
    {
        FactorizationHelper helper = new FactorizationHelper();
        FirstLetterComparer comparer = new FirstLetterComparer();
        SettingsStore store = new SettingsStore();
        BufferSet buffers = new BufferSet();
        WorkspaceBuffer scratch = new WorkspaceBuffer();
        Reducer reducerInstance = new Reducer();
        RotationApplier rotation = new RotationApplier();
        ArrayScaler scaler = new ArrayScaler();
        ErrorSink sink = new ErrorSink();
        EdgeTable edges = new EdgeTable(store);
        SeriesSolver series = new SeriesSolver(store);
        VertexTable vertices = new VertexTable(store);
        TopologyContext topology = new TopologyContext(store, edges, series, vertices);
        Evaluator2 evaluatorInstance = new Evaluator2(comparer, topology);
        Multiplier multiplierInstance = new Multiplier(comparer);

        factorizationHelper = helper;
        evaluator = evaluatorInstance;
        bufferSet = buffers;
        scratchBuffer = scratch;
        multiplier = multiplierInstance;
        reducer = reducerInstance;
        rotationApplier = rotation;
        arrayScaler = scaler;
        errorSink = sink;
    }

    /// <summary>
    /// Merges two eigen-subproblems of a rank-one modified system and deflates the
    /// eigenvalues that need no further work.
    /// </summary>
    /// <param name="k">Number of non-deflated eigenvalues (output)</param>
    /// <param name="n">Order of the system</param>
    /// <param name="n1">Order of the first subproblem</param>
    /// <param name="info">0 on success, or the negated position of an invalid argument</param>
    public void SolveEigen(ref int k, int n, int n1, ref double[] d, int dOffset, ref double[] q, int qOffset, int ldq, ref int[] indexQ, int indexQOffset, ref double rho, ref double[] z, int zOffset, ref double[] dLambda, int dLambdaOffset, ref double[] w, int wOffset, ref double[] q2, int q2Offset, ref int[] index, int indexOffset, ref int[] indexC, int indexCOffset, ref int[] indexP, int indexPOffset, ref int[] columnType, int columnTypeOffset, ref int info)
    {
        int i, j, nj, k2, iq1, iq2;
        int pj = 0;
        double t;

        // Each base subtracts 1 so the loops can use 1-based positions, e.g. d[i + dBase] is
        // d[dOffset + i - 1]. qBase also subtracts ldq, so row r of column c is q[r + c*ldq +
        // qBase], a column-major layout; r = c = 1 gives q[qOffset].
        int dBase = -1 + dOffset;
        int qBase = -1 - ldq + qOffset;
        int indexQBase = -1 + indexQOffset;
        int zBase = -1 + zOffset;
        int dLambdaBase = -1 + dLambdaOffset;
        int wBase = -1 + wOffset;
        int q2Base = -1 + q2Offset;
        int indexBase = -1 + indexOffset;
        int indexCBase = -1 + indexCOffset;
        int indexPBase = -1 + indexPOffset;
        int columnTypeBase = -1 + columnTypeOffset;

        // Only the first failing check is reported: -2 for negative n, -6 when ldq < max(1, n), -3
        // when n1 lies outside [min(1, n/2), n/2]. Example: n = 5 allows n1 = 1 or 2.
        info = 0;
        if (n < 0)
        {
            info = -2;
        }
        else if (ldq < Math.Max(1, n))
        {
            info = -6;
        }
        else if (Math.Min(1, n / 2) > n1 || n / 2 < n1)
        {
            info = -3;
        }
        if (info != 0)
        {
            errorSink.ReportIllegalValue(StringLookup.GetString(1159773299), -info);
            return;
        }
        if (n == 0)
        {
            return;
        }

        int n2 = n - n1;
        int n1p1 = n1 + 1;
        // For negative rho the sign moves into the second half of z. Scaling z by 1/√2 and using
        // 2|rho| then gives 2|rho|·(z/√2)(z/√2)ᵀ = |rho|·z·zᵀ, so rho is non-negative for the
        // tests below.
        if (rho < 0.0)
        {
            arrayScaler.ScaleValues(n2, -1.0, ref z, n1p1 + zBase, 1);
        }

        t = 1.0 / Math.Sqrt(2.0);
        arrayScaler.ScaleValues(n, t, ref z, zOffset, 1);
        rho = Math.Abs(2.0 * rho);

        // Entries n1+1..n of indexQ count within the second subproblem; adding n1 makes them
        // positions in the shared d and q.
        for (i = n1p1; i <= n; i++)
        {
            indexQ[i + indexQBase] += n1;
        }
        for (i = 1; i <= n; i++)
        {
            dLambda[i + dLambdaBase] = d[indexQ[i + indexQBase] + dBase];
        }
        // dLambda gathers d in indexQ order; index then composes indexC with indexQ, so each index
        // entry is a position in d and q.
        reducer.mzc(n1, n2, dLambda, dLambdaOffset, 1, 1, ref indexC, indexCOffset);
        for (i = 1; i <= n; i++)
        {
            index[i + indexBase] = indexQ[indexC[i + indexCBase] + indexQBase];
        }

        int zMax = factorizationHelper.oxj(n, z, zOffset, 1);
        int dMax = factorizationHelper.oxj(n, d, dOffset, 1);
        double eps = evaluator.abue(StringLookup.GetString(1159766057));
        // Example: eps = 1e-16 and a larger magnitude of 3 give a tolerance of 2.4e-15; an entry
        // deflates when rho·|z| is at or below it.
        double tolerance = 8.0 * eps * Math.Max(Math.Abs(d[dMax + dBase]), Math.Abs(z[zMax + zBase]));

        // Every eigenvalue deflates: only reorder the vectors and values.
        if (rho * Math.Abs(z[zMax + zBase]) <= tolerance)
        {
            // k = 0 tells the caller nothing remains to solve; the columns are packed into q2 with
            // stride n in index order, and advv takes that n-by-n block into q, so q and d are
            // reordered together.
            k = 0;
            iq2 = 1;
            for (j = 1; j <= n; j++)
            {
                i = index[j + indexBase];
                scratchBuffer.CopyVector(n, q, 1 + i * ldq + qBase, 1, ref q2, iq2 + q2Base, 1);
                dLambda[j + dLambdaBase] = d[i + dBase];
                iq2 += n;
            }
            multiplier.advv(StringLookup.GetString(1159766017), n, n, q2, q2Offset, n, ref q, qOffset, ldq);
            scratchBuffer.CopyVector(n, dLambda, dLambdaOffset, 1, ref d, dOffset, 1);
            return;
        }

        // The gather below copies only the first n1 rows of type 1 columns and only the last n2
        // rows of type 3 columns; type 2 (both parts) and type 4 (deflated) are set while
        // scanning.
        for (i = 1; i <= n1; i++)
        {
            columnType[i + columnTypeBase] = 1;
        }
        for (i = n1p1; i <= n; i++)
        {
            columnType[i + columnTypeBase] = 3;
        }

        // Surviving positions fill indexP from the front as k counts up, and deflated ones fill it
        // from the back as k2 counts down from n + 1, so the two groups never overlap.
        k = 0;
        k2 = n + 1;

        // Find the first entry that does not deflate because of a small z component.
        for (j = 1; j <= n; j++)
        {
            nj = index[j + indexBase];
            if (rho * Math.Abs(z[nj + zBase]) <= tolerance)
            {
                k2--;
                columnType[nj + columnTypeBase] = 4;
                indexP[k2 + indexPBase] = nj;
                continue;
            }
            pj = nj;
            break;
        }

        if (j <= n)
        {
            while (true)
            {
                j++;
                nj = index[j + indexBase];
                if (j > n)
                {
                    break;
                }

                if (rho * Math.Abs(z[nj + zBase]) <= tolerance)
                {
                    k2--;
                    columnType[nj + columnTypeBase] = 4;
                    indexP[k2 + indexPBase] = nj;
                }
                else
                {
                    // c and s are z[nj] and -z[pj] divided by their hypotenuse, so c² + s² = 1;
                    // t·c·s is the off-diagonal term the rotation would leave between the two
                    // values.
                    double s = z[pj + zBase];
                    double c = z[nj + zBase];
                    double tau = bufferSet.Hypot(c, s);
                    t = d[nj + dBase] - d[pj + dBase];
                    c /= tau;
                    s = -s / tau;

                    if (Math.Abs(t * c * s) <= tolerance)
                    {
                        // Close eigenvalues: rotate and deflate one of them.
                        z[nj + zBase] = tau;
                        // After the rotation the pair's whole z weight sits in nj and pj deflates;
                        // nj becomes type 2 when the pair came from different subproblems, because
                        // its column now mixes both parts.
                        z[pj + zBase] = 0.0;
                        if (columnType[nj + columnTypeBase] != columnType[pj + columnTypeBase])
                        {
                            columnType[nj + columnTypeBase] = 2;
                        }
                        columnType[pj + columnTypeBase] = 4;
                        rotationApplier.ndb(n, ref q, 1 + pj * ldq + qBase, 1, ref q, 1 + nj * ldq + qBase, 1, c, s);
                        // t holds the new d[pj] so that d[nj] is still computed from the old
                        // value.
                        t = d[pj + dBase] * Math.Pow(c, 2.0) + d[nj + dBase] * Math.Pow(s, 2.0);
                        d[nj + dBase] = d[pj + dBase] * Math.Pow(s, 2.0) + d[nj + dBase] * Math.Pow(c, 2.0);
                        d[pj + dBase] = t;
                        k2--;

                        // Moves pj toward the end of the deflated tail past every entry with a
                        // larger d. Example: tail values 5, 3 and d[pj] = 4 pass 5, stop at 3, and
                        // give 5, 4, 3.
                        i = 1;
                        while (k2 + i <= n && d[pj + dBase] < d[indexP[k2 + i + indexPBase] + dBase])
                        {
                            indexP[k2 + i - 1 + indexPBase] = indexP[k2 + i + indexPBase];
                            indexP[k2 + i + indexPBase] = pj;
                            i++;
                        }
                        indexP[k2 + i - 1 + indexPBase] = pj;
                    }
                    else
                    {
                        k++;
                        dLambda[k + dLambdaBase] = d[pj + dBase];
                        w[k + wBase] = z[pj + zBase];
                        indexP[k + indexPBase] = pj;
                    }
                    pj = nj;
                }
            }
        }

        // The candidate still held in pj has no later entry to deflate against, so it is recorded
        // as surviving.
        k++;
        dLambda[k + dLambdaBase] = d[pj + dBase];
        w[k + wBase] = z[pj + zBase];
        indexP[k + indexPBase] = pj;

        // Count the columns of each type and compute where each type starts.
        for (j = 1; j <= 4; j++)
        {
            typeCounts[j - 1] = 0;
        }
        for (j = 1; j <= n; j++)
        {
            typeCounts[columnType[j + columnTypeBase] - 1]++;
        }

        // typeStarts holds 1-based prefix sums. Example: counts 2, 1, 3, 1 give starts 1, 3, 4, 7,
        // and with n = 7, k = 6.
        typeStarts[0] = 1;
        typeStarts[1] = 1 + typeCounts[0];
        typeStarts[2] = typeStarts[1] + typeCounts[1];
        typeStarts[3] = typeStarts[2] + typeCounts[2];
        k = n - typeCounts[3];

        // Places each indexP entry into index grouped by type, keeping indexP order within a type;
        // indexC records which indexP slot went to each position.
        for (j = 1; j <= n; j++)
        {
            int js = indexP[j + indexPBase];
            int type = columnType[js + columnTypeBase];
            index[typeStarts[type - 1] + indexBase] = js;
            indexC[typeStarts[type - 1] + indexCBase] = j;
            typeStarts[type - 1]++;
        }

        // Gather the eigenvectors into the workspace, grouped by column type.
        i = 1;
        iq1 = 1;
        // In q2, top n1 rows of type 1 and 2 columns come first, then bottom n2 rows of type 2 and
        // 3 columns, then full deflated columns. Example: n1 = 2 with one type 1 and one type 2
        // column starts the bottom block at 5.
        iq2 = 1 + (typeCounts[0] + typeCounts[1]) * n1;
        for (j = 1; j <= typeCounts[0]; j++)
        {
            int js = index[i + indexBase];
            scratchBuffer.CopyVector(n1, q, 1 + js * ldq + qBase, 1, ref q2, iq1 + q2Base, 1);
            // z is reused to hold d in index order, so its weights are overwritten; the surviving
            // weights stay in w.
            z[i + zBase] = d[js + dBase];
            i++;
            iq1 += n1;
        }
        for (j = 1; j <= typeCounts[1]; j++)
        {
            int js = index[i + indexBase];
            scratchBuffer.CopyVector(n1, q, 1 + js * ldq + qBase, 1, ref q2, iq1 + q2Base, 1);
            scratchBuffer.CopyVector(n2, q, n1 + 1 + js * ldq + qBase, 1, ref q2, iq2 + q2Base, 1);
            z[i + zBase] = d[js + dBase];
            i++;
            iq1 += n1;
            iq2 += n2;
        }
        for (j = 1; j <= typeCounts[2]; j++)
        {
            int js = index[i + indexBase];
            scratchBuffer.CopyVector(n2, q, n1 + 1 + js * ldq + qBase, 1, ref q2, iq2 + q2Base, 1);
            z[i + zBase] = d[js + dBase];
            i++;
            iq2 += n2;
        }
        iq1 = iq2;
        for (j = 1; j <= typeCounts[3]; j++)
        {
            int js = index[i + indexBase];
            scratchBuffer.CopyVector(n, q, 1 + js * ldq + qBase, 1, ref q2, iq2 + q2Base, 1);
            iq2 += n;
            z[i + zBase] = d[js + dBase];
            i++;
        }

        // Move the deflated eigenvectors and eigenvalues back into place.
        multiplier.advv(StringLookup.GetString(1159766017), n, typeCounts[3], q2, iq1 + q2Base, n, ref q, 1 + (k + 1) * ldq + qBase, ldq);
        // Deflated columns go to q from column k + 1 on and their values to d[k+1..n], leaving
        // positions 1..k for the surviving eigenvalues.
        scratchBuffer.CopyVector(n - k, z, k + 1 + zBase, 1, ref d, k + 1 + dBase, 1);

        for (j = 1; j <= 4; j++)
        {
            // The first four entries of columnType are overwritten with the per-type counts for
            // the caller.
            columnType[j + columnTypeBase] = typeCounts[j - 1];
        }
    }
}
