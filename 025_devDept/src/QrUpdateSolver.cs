using System;

#pragma warning disable 1591

internal sealed class QrUpdateSolver
{
    private MatrixMultiplier multiplier;
    private Pipeline pipeline;
    private ReflectorGenerator reflector;
    private VectorSwapper swapper;
    private FactorizationHelper factorization;
    private Evaluator2 evaluator;
    private EuclideanNorm norm;

    public QrUpdateSolver(MatrixMultiplier multiplier, Pipeline pipeline, ReflectorGenerator reflector, VectorSwapper swapper, FactorizationHelper factorization, Evaluator2 evaluator, EuclideanNorm norm)
    {
        this.multiplier = multiplier;
        this.pipeline = pipeline;
        this.reflector = reflector;
        this.swapper = swapper;
        this.factorization = factorization;
        this.evaluator = evaluator;
        this.norm = norm;
    }

    /// <summary>
    /// Builds its own set of helpers. The same norm object serves both the reflector generator and
    /// the recomputation of norms.
    /// </summary>
    public QrUpdateSolver()
    {
        FirstLetterComparer comparer = new FirstLetterComparer();
        ErrorSink errors = new ErrorSink();
        SettingsStore settings = new SettingsStore();
        ScalarHelper scalar = new ScalarHelper();
        EuclideanNorm euclideanNorm = new EuclideanNorm();
        ArrayScaler scaler = new ArrayScaler();
        VectorSwapper vectorSwapper = new VectorSwapper();
        FactorizationHelper helper = new FactorizationHelper();
        MatrixMultiplier matrixMultiplier = new MatrixMultiplier(comparer, errors);
        Pipeline vectorPipeline = new Pipeline(comparer, errors);
        EdgeTable edges = new EdgeTable(settings);
        SeriesSolver series = new SeriesSolver(settings);
        VertexTable vertices = new VertexTable(settings);
        TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
        Evaluator2 machineEvaluator = new Evaluator2(comparer, topology);
        ReflectorGenerator generator = new ReflectorGenerator(machineEvaluator, scalar, euclideanNorm, scaler);
        this.multiplier = matrixMultiplier;
        this.pipeline = vectorPipeline;
        this.reflector = generator;
        this.swapper = vectorSwapper;
        this.factorization = helper;
        this.evaluator = machineEvaluator;
        this.norm = euclideanNorm;
    }

    /// <summary>
    /// Factors up to nb columns of a pivoted QR and returns the number actually done in kb. vn1
    /// holds the partial column norms and vn2 the reference norms. The arrays are 1-based and
    /// column-major from their start offsets.
    /// </summary>
    public void UpdateQrFactors(int m, int n, int offset, int nb, ref int kb, ref double[] matrix, int matrixStart, int lda, ref int[] jpvt, int jpvtStart, ref double[] tau, int tauStart, ref double[] vn1, int vn1Start, ref double[] vn2, int vn2Start, ref double[] auxv, int auxvStart, ref double[] factors, int factorsStart, int ldf)
    {
        // Subtracting 1 and the leading dimension lets index i + j * lda address element (i, j)
        // with 1-based i and j.
        int aBase = matrixStart - 1 - lda;
        int jpvtBase = jpvtStart - 1;
        int tauBase = tauStart - 1;
        int vn1Base = vn1Start - 1;
        int vn2Base = vn2Start - 1;
        int auxvBase = auxvStart - 1;
        int fBase = factorsStart - 1 - ldf;
        // No norm update is needed beyond this row count.
        int lastRank = Math.Min(m, n + offset);
        int lsticc = 0;
        int k = 0;
        int rk;
        // tol3z is a threshold for deciding when a downdated norm can no longer be trusted.
        double tol3z = Math.Sqrt(evaluator.GetMachineParameter(StringLookup.GetString(1159766057)));

        while (k < nb && lsticc == 0)
        {
            k++;
            rk = offset + k;

            // Determine the pivot column and swap if necessary
            int pvt = k - 1 + factorization.FindMaxIndex(n - k + 1, vn1, k + vn1Base, 1);
            // Pivoting swaps the matrix column, the first k - 1 entries of the factor row and the
            // permutation entry. Column k's norms move into slot pvt, because the old pvt values
            // are now in use at k.
            if (pvt != k)
            {
                swapper.Swap(m, ref matrix, 1 + pvt * lda + aBase, 1, ref matrix, 1 + k * lda + aBase, 1);
                swapper.Swap(k - 1, ref factors, pvt + ldf + fBase, ldf, ref factors, k + ldf + fBase, ldf);
                int itemp = jpvt[pvt + jpvtBase];
                jpvt[pvt + jpvtBase] = jpvt[k + jpvtBase];
                jpvt[k + jpvtBase] = itemp;
                vn1[pvt + vn1Base] = vn1[k + vn1Base];
                vn2[pvt + vn2Base] = vn2[k + vn2Base];
            }

            // Apply the previous reflectors to column k
            if (k > 1)
                pipeline.MultiplyMatrixVector(StringLookup.GetString(1159766185), m - rk + 1, k - 1, -1d, matrix, rk + lda + aBase, lda, factors, k + ldf + fBase, ldf, 1d, ref matrix, rk + k * lda + aBase, 1);

            // Generate the elementary reflector for column k
            if (rk < m)
                reflector.Generate(m - rk + 1, ref matrix[rk + k * lda + aBase], ref matrix, rk + 1 + k * lda + aBase, 1, ref tau[k + tauBase]);
            else
                reflector.Generate(1, ref matrix[rk + k * lda + aBase], ref matrix, rk + k * lda + aBase, 1, ref tau[k + tauBase]);

            double akk = matrix[rk + k * lda + aBase];
            // The diagonal is set to 1 so the reflector vector has its implicit unit head during
            // the products below. It is restored at the end of the step.
            matrix[rk + k * lda + aBase] = 1d;

            // Compute the k-th column of the factors
            if (k < n)
                pipeline.MultiplyMatrixVector(StringLookup.GetString(1159773984), m - rk + 1, n - k, tau[k + tauBase], matrix, rk + (k + 1) * lda + aBase, lda, matrix, rk + k * lda + aBase, 1, 0d, ref factors, k + 1 + k * ldf + fBase, 1);

            // The first k entries of this factor column are cleared before the correction is
            // added.
            for (int j = 1; j <= k; j++)
                factors[j + k * ldf + fBase] = 0d;

            if (k > 1)
            {
                pipeline.MultiplyMatrixVector(StringLookup.GetString(1159773984), m - rk + 1, k - 1, -tau[k + tauBase], matrix, rk + lda + aBase, lda, matrix, rk + k * lda + aBase, 1, 0d, ref auxv, 1 + auxvBase, 1);
                pipeline.MultiplyMatrixVector(StringLookup.GetString(1159766185), n, k - 1, 1d, factors, 1 + ldf + fBase, ldf, auxv, 1 + auxvBase, 1, 1d, ref factors, 1 + k * ldf + fBase, 1);
            }

            // Update the current row of the matrix
            if (k < n)
                pipeline.MultiplyMatrixVector(StringLookup.GetString(1159766185), n - k, k, -1d, factors, k + 1 + ldf + fBase, ldf, matrix, rk + lda + aBase, lda, 1d, ref matrix, rk + (k + 1) * lda + aBase, lda);

            // Update the partial column norms
            if (rk < lastRank)
            {
                for (int j = k + 1; j <= n; j++)
                {
                    if (vn1[j + vn1Base] != 0d)
                    {
                        double temp = Math.Abs(matrix[rk + j * lda + aBase]) / vn1[j + vn1Base];
                        temp = Math.Max(0d, (1d + temp) * (1d - temp));
                        // When too much cancellation occurs, the norm is marked for recomputation
                        // instead of being scaled down. vn2 temporarily stores the previous list
                        // head, which forms a linked list, and a nonzero lsticc ends the loop
                        // early.
                        if (temp * Math.Pow(vn1[j + vn1Base] / vn2[j + vn2Base], 2d) <= tol3z)
                        {
                            vn2[j + vn2Base] = lsticc;
                            lsticc = j;
                        }
                        else
                            vn1[j + vn1Base] *= Math.Sqrt(temp);
                    }
                }
            }

            // Restores the diagonal value produced by the reflector.
            matrix[rk + k * lda + aBase] = akk;
        }

        // kb can be less than nb when a norm was marked for recomputation.
        kb = k;
        rk = offset + kb;

        // Apply the block reflector to the rest of the matrix
        if (kb < Math.Min(n, m - offset))
            multiplier.Multiply(StringLookup.GetString(1159766185), StringLookup.GetString(1159773984), m - rk, n - kb, kb, -1d, matrix, rk + 1 + lda + aBase, lda, factors, kb + 1 + ldf + fBase, ldf, 1d, ref matrix, rk + 1 + (kb + 1) * lda + aBase, lda);

        // Recompute the column norms that became unreliable
        while (lsticc > 0)
        {
            // Follows the list stored in vn2, recomputes each marked norm from the updated matrix
            // and resets its reference norm.
            int next = (int)Math.Round(vn2[lsticc + vn2Base]);
            vn1[lsticc + vn1Base] = norm.Compute(m - rk, matrix, rk + 1 + lsticc * lda + aBase, 1);
            vn2[lsticc + vn2Base] = vn1[lsticc + vn1Base];
            lsticc = next;
        }
    }
}
