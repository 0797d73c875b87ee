internal sealed class NormCalculator : object
{
    private SumOfSquaresHelper sumOfSquares;

    private StringMatcher matcher;

    public NormCalculator(SumOfSquaresHelper alglib, StringMatcher matcher)
    {
        this.sumOfSquares = alglib;
        this.matcher = matcher;
    }

    public NormCalculator() : this(new SumOfSquaresHelper(), new StringMatcher())
    {
    }

    /// <summary>Computes the specified norm of a general M-by-N matrix A.</summary>
    public double ComputeNorm(string Norm, int M, int N, double[] A, int offA, int lda, ref double[] Work, int offW)
    {
        int i = 0;
        int j = 0;
        double rResult, rValue = 0.0, rScale, rSum;
        // The offset pre-subtracts one column and one row so that the one-based element (i, j)
        // maps to A[i + j*lda + oA]; with offA 0 and lda 3, element (1,1) is A[0] and element
        // (1,2) is A[3].
        int oA = -1 - lda + offA;
        // Work is indexed one-based as well: Work[1 + oW] is Work[offW].
        int oW = -1 + offW;
        // Only the first character of Norm selects the norm; an empty Norm string makes Substring
        // throw before any size check.
        string cNrm = Norm.Substring(0, 1);
        // An empty matrix (M or N zero) yields 0 for every norm kind without touching A or Work.
        if (System.Math.Min(M, N) == 0)
        {
            rValue = 0.0;
        }
        else if (this.matcher.IsSameInitial(cNrm, StringResources.GetString(923160843)))
        {
            rValue = 0.0;
            // This branch keeps the largest absolute element; rValue starts at 0, so an all-zero
            // matrix returns 0.
            for (j = 1; j <= N; j++)
            {
                for (i = 1; i <= M; i++)
                {
                    rValue = System.Math.Max(rValue, System.Math.Abs(A[i + j * lda + oA]));
                }
            }
        }
        else if (this.matcher.IsSameInitial(cNrm, StringResources.GetString(923160728)) || cNrm == StringResources.GetString(923159821))
        {
            rValue = 0.0;
            // Each column's absolute values are summed and the largest column sum is kept; for
            // columns (1,-2) and (3,0) this gives max(3, 3) = 3.
            for (j = 1; j <= N; j++)
            {
                rSum = 0.0;
                for (i = 1; i <= M; i++)
                {
                    rSum += System.Math.Abs(A[i + j * lda + oA]);
                }
                rValue = System.Math.Max(rValue, rSum);
            }
        }
        else if (this.matcher.IsSameInitial(cNrm, StringResources.GetString(923160880)))
        {
            // The row-sum branch uses Work as scratch; it needs at least M writable slots starting
            // at offW, and their previous contents are overwritten.
            for (i = 1; i <= M; i++)
            {
                Work[i + oW] = 0.0;
            }
            // Absolute values are accumulated per row across all columns, so each Work slot ends
            // as the sum of its row; the largest row sum is then taken below.
            for (j = 1; j <= N; j++)
            {
                for (i = 1; i <= M; i++)
                {
                    Work[i + oW] = Work[i + oW] + System.Math.Abs(A[i + j * lda + oA]);
                }
            }
            rValue = 0.0;
            for (i = 1; i <= M; i++)
            {
                rValue = System.Math.Max(rValue, Work[i + oW]);
            }
        }
        else if (this.matcher.IsSameInitial(cNrm, StringResources.GetString(923160757)) || this.matcher.IsSameInitial(cNrm, StringResources.GetString(923160749)))
        {
            // Scale starts at 0 and sum at 1 so that the running value is scale*sqrt(sum); every
            // column is fed in turn with unit stride.
            rScale = 0.0;
            rSum = 1.0;
            for (j = 1; j <= N; j++)
            {
                this.sumOfSquares.AccumulateSumOfSquares(M, A, 1 + j * lda + oA, 1, ref rScale, ref rSum);
            }
            // Combining as scale times sqrt(sum) recovers the square root of the total sum of
            // squares.
            rValue = rScale * System.Math.Sqrt(rSum);
        }
        rResult = rValue;
        return rResult;
    }
}
