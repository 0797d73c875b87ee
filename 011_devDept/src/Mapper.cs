/// <summary>
/// Norm of a symmetric band matrix of order n with k off-diagonals, stored in band form (upper or
/// lower half by the first letter of uplo): M largest absolute value, O, I or 1 one-norm (equal to
/// the infinity norm), F or E Frobenius norm. work holds n values for the one-norm.
/// </summary>
internal sealed class Mapper
{
    private SumOfSquaresHelper sumOfSquares;
    private StringMatcher matcher;

    public Mapper(SumOfSquaresHelper sumOfSquares, StringMatcher matcher)
    {
        this.sumOfSquares = sumOfSquares;
        this.matcher = matcher;
    }

    public double ComputeNorm(string norm, string uplo, int n, int k, double[] band, int bandOffset, int ldab, ref double[] work, int workOffset)
    {
        int shift = -1 - ldab + bandOffset;
        int workShift = -1 + workOffset;
        bool upper = matcher.IsSameInitial(uplo, "U");
        double value = 0.0;
        if (n == 0)
        {
            return 0.0;
        }
        if (matcher.IsSameInitial(norm, "M"))
        {
            for (int j = 1; j <= n; j++)
            {
                int first = upper ? System.Math.Max(k + 2 - j, 1) : 1;
                int last = upper ? k + 1 : System.Math.Min(n + 1 - j, k + 1);
                for (int i = first; i <= last; i++)
                {
                    value = System.Math.Max(value, System.Math.Abs(band[i + j * ldab + shift]));
                }
            }
        }
        else if (matcher.IsSameInitial(norm, "I") || matcher.IsSameInitial(norm, "O") || norm.Substring(0, 1) == "1")
        {
            if (upper)
            {
                for (int j = 1; j <= n; j++)
                {
                    double sum = 0.0;
                    int l = k + 1 - j;
                    for (int i = System.Math.Max(1, j - k); i <= j - 1; i++)
                    {
                        double absa = System.Math.Abs(band[l + i + j * ldab + shift]);
                        sum += absa;
                        work[i + workShift] += absa;
                    }
                    work[j + workShift] = sum + System.Math.Abs(band[k + 1 + j * ldab + shift]);
                }
                for (int i = 1; i <= n; i++)
                {
                    value = System.Math.Max(value, work[i + workShift]);
                }
            }
            else
            {
                for (int i = 1; i <= n; i++)
                {
                    work[i + workShift] = 0.0;
                }
                for (int j = 1; j <= n; j++)
                {
                    double sum = work[j + workShift] + System.Math.Abs(band[1 + j * ldab + shift]);
                    int l = 1 - j;
                    for (int i = j + 1; i <= System.Math.Min(n, j + k); i++)
                    {
                        double absa = System.Math.Abs(band[l + i + j * ldab + shift]);
                        sum += absa;
                        work[i + workShift] += absa;
                    }
                    value = System.Math.Max(value, sum);
                }
            }
        }
        else if (matcher.IsSameInitial(norm, "F") || matcher.IsSameInitial(norm, "E"))
        {
            double scale = 0.0;
            double sum = 1.0;
            int l = 1;
            if (k > 0)
            {
                if (upper)
                {
                    for (int j = 2; j <= n; j++)
                    {
                        sumOfSquares.AccumulateSumOfSquares(System.Math.Min(j - 1, k), band, System.Math.Max(k + 2 - j, 1) + j * ldab + shift, 1, ref scale, ref sum);
                    }
                    l = k + 1;
                }
                else
                {
                    for (int j = 1; j <= n - 1; j++)
                    {
                        sumOfSquares.AccumulateSumOfSquares(System.Math.Min(n - j, k), band, 2 + j * ldab + shift, 1, ref scale, ref sum);
                    }
                }
                sum *= 2.0;
            }
            sumOfSquares.AccumulateSumOfSquares(n, band, l + ldab + shift, ldab, ref scale, ref sum);
            value = scale * System.Math.Sqrt(sum);
        }
        return value;
    }
}
