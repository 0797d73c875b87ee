/// <summary>
/// Norm of a trapezoidal or triangular rows x cols matrix (uplo U or L; diag U means a unit
/// diagonal that is not stored): M largest absolute value, O or 1 one-norm, I infinity norm, F or E
/// Frobenius norm. work holds rows values for the infinity norm.
/// </summary>
internal sealed class FineStep
{
    private SumOfSquaresHelper sumOfSquares;
    private StringMatcher matcher;

    public FineStep(SumOfSquaresHelper sumOfSquares, StringMatcher matcher)
    {
        this.sumOfSquares = sumOfSquares;
        this.matcher = matcher;
    }

    public double ComputeNorm(string norm, string uplo, string diag, int rows, int cols, double[] a, int aOffset, int lda, ref double[] work, int workOffset)
    {
        int shift = -1 - lda + aOffset;
        int workShift = -1 + workOffset;
        bool upper = matcher.IsSameInitial(uplo, "U");
        bool unit = matcher.IsSameInitial(diag, "U");
        double value = 0.0;
        if (System.Math.Min(rows, cols) == 0)
        {
            return 0.0;
        }
        if (matcher.IsSameInitial(norm, "M"))
        {
            value = unit ? 1.0 : 0.0;
            for (int j = 1; j <= cols; j++)
            {
                int first = upper ? 1 : (unit ? j + 1 : j);
                int last = upper ? System.Math.Min(rows, unit ? j - 1 : j) : rows;
                for (int i = first; i <= last; i++)
                {
                    value = System.Math.Max(value, System.Math.Abs(a[i + j * lda + shift]));
                }
            }
        }
        else if (matcher.IsSameInitial(norm, "O") || norm.Substring(0, 1) == "1")
        {
            for (int j = 1; j <= cols; j++)
            {
                double sum;
                int first, last;
                if (upper)
                {
                    bool unitHere = unit && j <= rows;
                    sum = unitHere ? 1.0 : 0.0;
                    first = 1;
                    last = unitHere ? j - 1 : System.Math.Min(rows, j);
                }
                else
                {
                    sum = unit ? 1.0 : 0.0;
                    first = unit ? j + 1 : j;
                    last = rows;
                }
                for (int i = first; i <= last; i++)
                {
                    sum += System.Math.Abs(a[i + j * lda + shift]);
                }
                value = System.Math.Max(value, sum);
            }
        }
        else if (matcher.IsSameInitial(norm, "I"))
        {
            for (int i = 1; i <= rows; i++)
            {
                work[i + workShift] = unit && (upper || i <= cols) ? 1.0 : 0.0;
            }
            for (int j = 1; j <= cols; j++)
            {
                int first = upper ? 1 : (unit ? j + 1 : j);
                int last = upper ? System.Math.Min(rows, unit ? j - 1 : j) : rows;
                for (int i = first; i <= last; i++)
                {
                    work[i + workShift] += System.Math.Abs(a[i + j * lda + shift]);
                }
            }
            for (int i = 1; i <= rows; i++)
            {
                value = System.Math.Max(value, work[i + workShift]);
            }
        }
        else if (matcher.IsSameInitial(norm, "F") || matcher.IsSameInitial(norm, "E"))
        {
            double scale = unit ? 1.0 : 0.0;
            double sum = unit ? System.Math.Min(rows, cols) : 1.0;
            for (int j = unit && upper ? 2 : 1; j <= cols; j++)
            {
                if (upper)
                {
                    sumOfSquares.AccumulateSumOfSquares(System.Math.Min(rows, unit ? j - 1 : j), a, 1 + j * lda + shift, 1, ref scale, ref sum);
                }
                else if (unit)
                {
                    sumOfSquares.AccumulateSumOfSquares(rows - j, a, System.Math.Min(rows, j + 1) + j * lda + shift, 1, ref scale, ref sum);
                }
                else
                {
                    sumOfSquares.AccumulateSumOfSquares(rows - j + 1, a, j + j * lda + shift, 1, ref scale, ref sum);
                }
            }
            value = scale * System.Math.Sqrt(sum);
        }
        return value;
    }
}
