/// <summary>
/// QR factorization with column pivoting of the rows below offset of a rows x cols block: the
/// column of largest remaining norm is swapped in (pivots follow), a reflector is generated for it
/// and applied to the columns right of it, and the partial column norms norms1/norms2 are
/// downdated (recomputed when cancellation makes the downdate unreliable).
/// </summary>
internal sealed class TailSolver
{
    private MatrixUpdater updater;
    private Dispatcher2 dispatcher;
    private VectorSwapper swapper;
    private PivotFinder pivotFinder;
    private AdapterFactory adapterFactory;
    private VectorMath4 vectorMath;

    public TailSolver(MatrixUpdater updater, Dispatcher2 dispatcher, VectorSwapper swapper, PivotFinder pivotFinder, AdapterFactory adapterFactory, VectorMath4 vectorMath)
    {
        this.updater = updater;
        this.dispatcher = dispatcher;
        this.swapper = swapper;
        this.pivotFinder = pivotFinder;
        this.adapterFactory = adapterFactory;
        this.vectorMath = vectorMath;
    }

    public void FactorWithPivoting(int rows, int cols, int offset, ref double[] a, int aOffset, int lda, ref int[] pivots, int pivotsOffset, ref double[] tau, int tauOffset, ref double[] norms1, int norms1Offset, ref double[] norms2, int norms2Offset, ref double[] work, int workOffset)
    {
        int aShift = -1 - lda + aOffset;
        int pivotShift = -1 + pivotsOffset;
        int tauShift = -1 + tauOffset;
        int n1Shift = -1 + norms1Offset;
        int n2Shift = -1 + norms2Offset;
        int count = System.Math.Min(rows - offset, cols);
        double tolerance = System.Math.Sqrt(adapterFactory.GetParameter("E"));
        for (int i = 1; i <= count; i++)
        {
            int row = offset + i;
            int pivot = (i - 1) + pivotFinder.FindPivotIndex(cols - i + 1, norms1, i + norms1Offset - 1, 1);
            if (pivot != i)
            {
                swapper.SwapVectors(rows, ref a, 1 + pivot * lda + aShift, 1, ref a, 1 + i * lda + aShift, 1);
                int temp = pivots[pivot + pivotShift];
                pivots[pivot + pivotShift] = pivots[i + pivotShift];
                pivots[i + pivotShift] = temp;
                norms1[pivot + n1Shift] = norms1[i + n1Shift];
                norms2[pivot + n2Shift] = norms2[i + n2Shift];
            }
            if (row < rows)
            {
                dispatcher.GenerateReflector(rows - row + 1, ref a[row + i * lda + aShift], ref a, row + 1 + i * lda + aShift, 1, ref tau[i + tauShift]);
            }
            else
            {
                dispatcher.GenerateReflector(1, ref a[rows + i * lda + aShift], ref a, rows + i * lda + aShift, 1, ref tau[i + tauShift]);
            }
            if (i < cols)
            {
                // H(i)' is applied to A(row:rows, i+1:cols) from the left.
                double diagonal = a[row + i * lda + aShift];
                a[row + i * lda + aShift] = 1.0;
                updater.ApplyUpdate("Left", rows - row + 1, cols - i, a, row + i * lda + aShift, 1, tau[i + tauShift], ref a, row + (i + 1) * lda + aShift, lda, ref work, workOffset);
                a[row + i * lda + aShift] = diagonal;
            }
            for (int j = i + 1; j <= cols; j++)
            {
                if (norms1[j + n1Shift] == 0.0)
                {
                    continue;
                }
                double ratio = System.Math.Abs(a[row + j * lda + aShift]) / norms1[j + n1Shift];
                double temp = System.Math.Max(1.0 - ratio * ratio, 0.0);
                double scaled = norms1[j + n1Shift] / norms2[j + n2Shift];
                if (temp * scaled * scaled <= tolerance)
                {
                    if (row < rows)
                    {
                        norms1[j + n1Shift] = vectorMath.ComputeNorm(rows - row, a, row + 1 + j * lda + aShift, 1);
                        norms2[j + n2Shift] = norms1[j + n1Shift];
                    }
                    else
                    {
                        norms1[j + n1Shift] = 0.0;
                        norms2[j + n2Shift] = 0.0;
                    }
                }
                else
                {
                    norms1[j + n1Shift] *= System.Math.Sqrt(temp);
                }
            }
        }
    }
}
