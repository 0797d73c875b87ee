/*
 * Runs one block of a QR factorization with column pivoting on the column-major matrix f. The
 * injected helpers do the pivot search, swaps, reflector generation and matrix products.
 * UpdateDecomposition factors columns one at a time until d are done or a norm estimate turns
 * unreliable. Pending updates stay in the auxiliary matrix s, so only the current row of the
 * trailing columns is updated inside the loop. A single Builder product then applies the rest, and
 * chained columns get their norms recomputed. The parameterless constructor wires a default set of
 * helpers.
 */
#nullable disable
internal sealed class SolverKernel
{
    private Builder builder;
    private MatrixMultiplier multiplier;
    private Dispatcher2 dispatcher;
    private VectorSwapper swapper;
    private PivotFinder pivotFinder;
    private AdapterFactory adapterFactory;
    private VectorMath4 vectorMath;

    public SolverKernel(Builder a, MatrixMultiplier b, Dispatcher2 c, VectorSwapper d, PivotFinder e, AdapterFactory f, VectorMath4 g)
    {
        this.builder = a;
        this.multiplier = b;
        this.dispatcher = c;
        this.swapper = d;
        this.pivotFinder = e;
        this.adapterFactory = f;
        this.vectorMath = g;
    }

    public SolverKernel()
    {
        StringMatcher matcher = new StringMatcher();
        ErrorLog errorLog = new ErrorLog();
        Context context = new Context();
        MagnitudeCalculator magnitude = new MagnitudeCalculator();
        VectorMath4 math = new VectorMath4();
        MatrixColumnScaler scaler = new MatrixColumnScaler();
        VectorSwapper vectorSwapper = new VectorSwapper();
        PivotFinder finder = new PivotFinder();
        Builder matrixBuilder = new Builder(matcher, errorLog);
        MatrixMultiplier matrixMultiplier = new MatrixMultiplier(matcher, errorLog);
        MachineParameters machineParameters = new MachineParameters(context);
        ArrayReader reader = new ArrayReader(context);
        LevelEstimator estimator = new LevelEstimator(context);
        Pipeline pipeline = new Pipeline(context, machineParameters, reader, estimator);
        AdapterFactory factory = new AdapterFactory(matcher, pipeline);
        Dispatcher2 dispatch = new Dispatcher2(factory, magnitude, math, scaler);
        this.builder = matrixBuilder;
        this.multiplier = matrixMultiplier;
        this.dispatcher = dispatch;
        this.swapper = vectorSwapper;
        this.pivotFinder = finder;
        this.adapterFactory = factory;
        this.vectorMath = math;
    }

    public void UpdateDecomposition(
      int a,
      int b,
      int c,
      int d,
      ref int e,
      ref double[] f,
      int g,
      int h,
      ref int[] i,
      int j,
      ref double[] k,
      int l,
      ref double[] m,
      int n,
      ref double[] o,
      int p,
      ref double[] q,
      int r,
      ref double[] s,
      int t,
      int u)
    {
        // index2 counts the columns factored so far. index4 heads a chain of columns whose norms
        // must be recomputed, with 0 meaning empty. index1 is a temporary for swaps and chain
        // links.
        int index1 = 0;
        int index2 = 0;
        int index3 = 0;
        int index4 = 0;
        // These offsets turn 1-based column-major indices with leading dimensions h and u into
        // 0-based array positions.
        int fOffset = -1 - h + g;
        int iOffset = -1 + j;
        int kOffset = -1 + l;
        int mOffset = -1 + n;
        int oOffset = -1 + p;
        int qOffset = -1 + r;
        int sOffset = -1 - u + t;
        // Norm downdating runs only while the current row stays below min(a, b + c).
        int lastRankRow = System.Math.Min(a, b + c);
        // Threshold for the downdated norm ratio: the square root of a value read from the adapter
        // factory.
        double tolerance = System.Math.Sqrt(this.adapterFactory.GetParameter(StringResources.GetString(923160827)));
        double ratio;
        while (true)
        {
            // Stops after d columns, or earlier once any column joins the recompute chain, since
            // later pivot choices would rely on a stale norm.
            if (index2 < d && index4 == 0)
            {
                ++index2;
                int index11 = c + index2;
                // The pivot comes from FindPivotIndex over m for columns index2 to b, shifted back
                // to an absolute column; if index2 = 3 and it returns 2, column 4 is chosen.
                int index12 = index2 - 1 + this.pivotFinder.FindPivotIndex(b - index2 + 1, m, index2 + mOffset, 1);
                if (index12 != index2)
                {
                    // Swaps the whole columns of f, the first index2-1 entries of the two rows of
                    // s and the permutation entries in i. index2's norms are copied into the pivot
                    // slot, where its old column now lives; the pivot's own norms are no longer
                    // needed.
                    this.swapper.SwapVectors(a, ref f, 1 + index12 * h + fOffset, 1, ref f, 1 + index2 * h + fOffset, 1);
                    this.swapper.SwapVectors(index2 - 1, ref s, index12 + u + sOffset, u, ref s, index2 + u + sOffset, u);
                    index1 = i[index12 + iOffset];
                    i[index12 + iOffset] = i[index2 + iOffset];
                    i[index2 + iOffset] = index1;
                    m[index12 + mOffset] = m[index2 + mOffset];
                    o[index12 + oOffset] = o[index2 + oOffset];
                }
                // Brings column index2, from row index11 down, up to date with the earlier
                // reflectors of this block that are not yet applied to f.
                if (index2 > 1)
                    this.multiplier.Multiply(StringResources.GetString(923160699), a - index11 + 1, index2 - 1, -1.0, f, index11 + h + fOffset, h, s, index2 + u + sOffset, u, 1.0, ref f, index11 + index2 * h + fOffset, 1);
                // On the last row nothing lies below the diagonal, so the reflector is generated
                // with length 1 on the diagonal entry alone.
                if (index11 < a)
                    this.dispatcher.GenerateReflector(a - index11 + 1, ref f[index11 + index2 * h + fOffset], ref f, index11 + 1 + index2 * h + fOffset, 1, ref k[index2 + kOffset]);
                else
                    this.dispatcher.GenerateReflector(1, ref f[index11 + index2 * h + fOffset], ref f, index11 + index2 * h + fOffset, 1, ref k[index2 + kOffset]);
                // The diagonal is saved and set to 1 so the column acts as the full reflector
                // vector in the products below; it is restored at the end of the pass.
                double savedDiagonal = f[index11 + index2 * h + fOffset];
                f[index11 + index2 * h + fOffset] = 1.0;
                // Rows index2+1 to b of column index2 in s receive k[index2] times the product of
                // the trailing columns with the reflector.
                if (index2 < b)
                    this.multiplier.Multiply(StringResources.GetString(923160564), a - index11 + 1, b - index2, k[index2 + kOffset], f, index11 + (index2 + 1) * h + fOffset, h, f, index11 + index2 * h + fOffset, 1, 0.0, ref s, index2 + 1 + index2 * u + sOffset, 1);
                // Rows 1 to index2 of that column are zeroed before the q correction adds the
                // contribution of earlier reflectors.
                int sColumnStart = index2 * u + sOffset;
                for (index3 = 1; index3 <= index2; ++index3)
                    s[index3 + sColumnStart] = 0.0;
                if (index2 > 1)
                {
                    this.multiplier.Multiply(StringResources.GetString(923160564), a - index11 + 1, index2 - 1, -k[index2 + kOffset], f, index11 + h + fOffset, h, f, index11 + index2 * h + fOffset, 1, 0.0, ref q, 1 + qOffset, 1);
                    this.multiplier.Multiply(StringResources.GetString(923160699), b, index2 - 1, 1.0, s, 1 + u + sOffset, u, q, 1 + qOffset, 1, 1.0, ref s, 1 + index2 * u + sOffset, 1);
                }
                // Only row index11 of the trailing columns is updated now; the rest of the
                // trailing block waits for the single product after the loop.
                if (index2 < b)
                    this.multiplier.Multiply(StringResources.GetString(923160699), b - index2, index2, -1.0, s, index2 + 1 + u + sOffset, u, f, index11 + h + fOffset, h, 1.0, ref f, index11 + (index2 + 1) * h + fOffset, h);
                if (index11 < lastRankRow)
                {
                    for (index3 = index2 + 1; index3 <= b; ++index3)
                    {
                        if (m[index3 + mOffset] != 0.0)
                        {
                            // Downdates the norm after row index11 is removed: ratio = |entry| /
                            // norm, and the factor is (1+ratio)(1-ratio), clamped at 0. With entry
                            // 3 and norm 5, the ratio is 0.6, the factor 0.64, and the estimate
                            // becomes 5 × 0.8 = 4.
                            ratio = System.Math.Abs(f[index11 + index3 * h + fOffset]) / m[index3 + mOffset];
                            double downdateFactor = System.Math.Max(0.0, (1.0 + ratio) * (1.0 - ratio));
                            // When the downdated value is small against the reference norm in o,
                            // it is no longer trusted. The column is pushed onto the chain, and o
                            // then holds the previous head instead of a norm.
                            if (downdateFactor * System.Math.Pow(m[index3 + mOffset] / o[index3 + oOffset], 2.0) <= tolerance)
                            {
                                o[index3 + oOffset] = System.Convert.ToDouble(index4);
                                index4 = index3;
                            }
                            else
                                m[index3 + mOffset] *= System.Math.Sqrt(downdateFactor);
                        }
                    }
                }
                f[index11 + index2 * h + fOffset] = savedDiagonal;
            }
            else
                break;
        }
        // e reports how many columns were actually factored, which can be fewer than d.
        e = index2;
        int index13 = c + e;
        // Applies all deferred updates at once to the block below row index13 and right of column
        // e; this is skipped when no rows or columns remain.
        if (e < System.Math.Min(b, a - c))
        {
            this.builder.MultiplyMatrices(StringResources.GetString(923160699), StringResources.GetString(923160564), a - index13, b - e, e, -1.0, f, index13 + 1 + h + fOffset, h, s, e + 1 + u + sOffset, u, 1.0, ref f, index13 + 1 + (e + 1) * h + fOffset, h);
        }
        // Walks the chain from its head, recomputing each column's norm from the rows below
        // index13 and resetting its reference in o. The saved link ends the walk at 0.
        while (index4 > 0)
        {
            index1 = (int) System.Math.Round(o[index4 + oOffset]);
            m[index4 + mOffset] = this.vectorMath.ComputeNorm(a - index13, f, index13 + 1 + index4 * h + fOffset, 1);
            o[index4 + oOffset] = m[index4 + mOffset];
            index4 = index1;
        }
    }
}
