/// <summary>
/// Row interchanges on a column-major matrix (count columns, leading dimension lda, 1-based offset):
/// row i is swapped with row pivots[i] for i = first .. last, in that order when step is positive and
/// in reverse order when it is negative; a zero step does nothing.
/// </summary>
internal sealed class DataCache
{
    public DataCache()
    {
    }

    public void SwapRows(int count, ref double[] matrix, int matrixOffset, int lda, int first, int last, int[] pivots, int pivotOffset, int step)
    {
        int shift = -1 - lda + matrixOffset;
        int pivotShift = -1 + pivotOffset;
        int start, i1, i2, inc;
        if (step > 0)
        {
            start = first; i1 = first; i2 = last; inc = 1;
        }
        else if (step < 0)
        {
            start = 1 + (1 - last) * step; i1 = last; i2 = first; inc = -1;
        }
        else
        {
            return;
        }
        int ix = start;
        for (int i = i1; inc > 0 ? i <= i2 : i >= i2; i += inc)
        {
            int pivot = pivots[ix + pivotShift];
            if (pivot != i)
            {
                for (int k = 1; k <= count; k++)
                {
                    double temp = matrix[i + k * lda + shift];
                    matrix[i + k * lda + shift] = matrix[pivot + k * lda + shift];
                    matrix[pivot + k * lda + shift] = temp;
                }
            }
            ix += step;
        }
    }
}
