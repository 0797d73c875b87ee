/// <summary>
/// Forms the triangular factor of a block reflector from its elementary
/// reflectors, stored either forward or backward.
/// </summary>
internal sealed class BandedStepApplier
{
    private MatrixVectorKernel pipeline;
    private SignHelper signHelper;
    private FirstLetterComparer comparer;

    public BandedStepApplier(MatrixVectorKernel pipeline, SignHelper signHelper, FirstLetterComparer comparer)
    {
        this.pipeline = pipeline;
        this.signHelper = signHelper;
        this.comparer = comparer;
    }

    public BandedStepApplier()
    {
        var defaultComparer = new FirstLetterComparer();
        var errorSink = new ErrorSink();
        var defaultPipeline = new MatrixVectorKernel(defaultComparer, errorSink);
        var defaultSignHelper = new SignHelper(defaultComparer, errorSink);
        pipeline = defaultPipeline;
        signHelper = defaultSignHelper;
        comparer = defaultComparer;
    }

    /// <summary>
    /// Builds the k by k triangular T of a block reflector from k reflectors of length n held in V,
    /// with their scalars in tau. One branch fills the upper triangle from column 1 upward, the
    /// other fills the lower triangle from column k downward. storeV chooses whether reflectors run
    /// down the columns or along the rows of V.
    /// </summary>
    public void ApplyBandedStep(string direct, string storeV, int n, int k, ref double[] v, int vOffset, int ldv, double[] tau, int tauOffset, ref double[] t, int tOffset, int ldt)
    {
        int vShift = -1 - ldv + vOffset;
        int tauShift = -1 + tauOffset;
        int tShift = -1 - ldt + tOffset;

        direct = direct.Substring(0, 1);
        storeV = storeV.Substring(0, 1);

        // With n zero, T is left untouched.
        if (n == 0)
            return;

        if (comparer.CompareFirstLetter(direct, StringLookup.GetString(1159766119)))
        {
            // Column i uses columns 1..i-1 of T that are already formed, so ascending order is
            // required.
            for (int i = 1; i <= k; i++)
            {
                // A zero tau makes the reflector the identity, so column i of T is zero down to
                // the diagonal.
                if (tau[i + tauShift] == 0.0)
                {
                    int columnI = i * ldt + tShift;
                    for (int j = 1; j <= i; j++)
                    {
                        t[j + columnI] = 0.0;
                    }
                }
                else
                {
                    // Each reflector's unit leading entry is implicit. The diagonal of V is set to
                    // 1 for the product and restored right after, so its stored value survives.
                    double diagonal = v[i + i * ldv + vShift];
                    v[i + i * ldv + vShift] = 1.0;
                    if (comparer.CompareFirstLetter(storeV, StringLookup.GetString(1159766256)))
                    {
                        pipeline.MultiplyMatrixVector(StringLookup.GetString(1159773984), n - i + 1, i - 1, -tau[i + tauShift],
                            v, i + ldv + vShift, ldv, v, i + i * ldv + vShift, 1, 0.0, ref t, 1 + i * ldt + tShift, 1);
                    }
                    else
                    {
                        pipeline.MultiplyMatrixVector(StringLookup.GetString(1159766185), i - 1, n - i + 1, -tau[i + tauShift],
                            v, 1 + i * ldv + vShift, ldv, v, i + i * ldv + vShift, ldv, 0.0, ref t, 1 + i * ldt + tShift, 1);
                    }
                    v[i + i * ldv + vShift] = diagonal;
                    // The new column is multiplied by the triangle already built, and only then
                    // does the diagonal receive tau.
                    signHelper.MultiplyTriangularVector(StringLookup.GetString(1159773981), StringLookup.GetString(1159766185), StringLookup.GetString(1159773969),
                        i - 1, t, tOffset, ldt, ref t, 1 + i * ldt + tShift, 1);
                    t[i + i * ldt + tShift] = tau[i + tauShift];
                }
            }
            return;
        }

        // Mirror case: column i uses columns i+1..k, so columns are formed from k downward and T
        // is lower triangular.
        for (int i = k; i >= 1; i--)
        {
            if (tau[i + tauShift] == 0.0)
            {
                int columnI = i * ldt + tShift;
                for (int j = i; j <= k; j++)
                {
                    t[j + columnI] = 0.0;
                }
            }
            else
            {
                // The last reflector has nothing after it, so only its diagonal entry is set.
                if (i < k)
                {
                    if (comparer.CompareFirstLetter(storeV, StringLookup.GetString(1159766256)))
                    {
                        // The implicit unit entry of reflector i sits at row n - k + i. For n 5, k
                        // 2 and i 1, that is row 4.
                        double saved = v[n - k + i + i * ldv + vShift];
                        v[n - k + i + i * ldv + vShift] = 1.0;
                        pipeline.MultiplyMatrixVector(StringLookup.GetString(1159773984), n - k + i, k - i, -tau[i + tauShift],
                            v, 1 + (i + 1) * ldv + vShift, ldv, v, 1 + i * ldv + vShift, 1, 0.0, ref t, i + 1 + i * ldt + tShift, 1);
                        v[n - k + i + i * ldv + vShift] = saved;
                    }
                    else
                    {
                        double saved = v[i + (n - k + i) * ldv + vShift];
                        v[i + (n - k + i) * ldv + vShift] = 1.0;
                        pipeline.MultiplyMatrixVector(StringLookup.GetString(1159766185), k - i, n - k + i, -tau[i + tauShift],
                            v, i + 1 + ldv + vShift, ldv, v, i + ldv + vShift, ldv, 0.0, ref t, i + 1 + i * ldt + tShift, 1);
                        v[i + (n - k + i) * ldv + vShift] = saved;
                    }
                    signHelper.MultiplyTriangularVector(StringLookup.GetString(1159766225), StringLookup.GetString(1159766185), StringLookup.GetString(1159773969),
                        k - i, t, i + 1 + (i + 1) * ldt + tShift, ldt, ref t, i + 1 + i * ldt + tShift, 1);
                }
                t[i + i * ldt + tShift] = tau[i + tauShift];
            }
        }
    }
}
