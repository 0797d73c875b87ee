using System;

internal sealed class Aggregator
{
    private StringMatcher matcher;
    private SumOfSquaresHelper sumOfSquares;
    public Aggregator(StringMatcher ast70BlasTranslator, SumOfSquaresHelper ast4ThvHnd)
    {
        matcher = ast70BlasTranslator;
        sumOfSquares = ast4ThvHnd;
    }

    public Aggregator()
    {
        StringMatcher ast70BlasTranslator = new StringMatcher();
        SumOfSquaresHelper ast4ThvHnd = new SumOfSquaresHelper();
        matcher = ast70BlasTranslator;
        sumOfSquares = ast4ThvHnd;
    }

    /// <summary>
    /// Norm of a symmetric tridiagonal matrix with diagonal d (n entries from e) and off-diagonal s
    /// (n-1 entries from f), chosen by the first letter of norm. n &lt;= 0 and an unmatched letter
    /// both give 0.
    /// </summary>
    public double ComputeNorm(string norm, int n, double[] d, int e, double[] s, int f)
    {
        int num = 0;
        double num2 = 0.0;
        int num3 = 0;
        int num4 = 0;
        double num5 = 0.0;
        double scale = 0.0;
        num3 = -1 + e;
        num4 = -1 + f;
        norm = norm.Substring(0, 1);
        if (n <= 0)
        {
            num2 = 0.0;
        }
        else if (matcher.IsSameInitial(norm, StringResources.GetString(923160843)))
        {
            num2 = Math.Abs(d[n + num3]);
            for (num = 1; num <= n - 1; num += ((num >= 1) ? 1 : (-1)))
            {
                num2 = Math.Max(num2, Math.Abs(d[num + num3]));
                num2 = Math.Max(num2, Math.Abs(s[num + num4]));
            }
        }
        else if (matcher.IsSameInitial(norm, StringResources.GetString(923160728)) || norm == StringResources.GetString(923159821) || matcher.IsSameInitial(norm, StringResources.GetString(923160880)))
        {
            if (n == 1)
            {
                num2 = Math.Abs(d[1 + num3]);
            }
            else
            {
                // The end columns have only one off-diagonal neighbour, and interior columns have
                // two.
                num2 = Math.Max(Math.Abs(d[1 + num3]) + Math.Abs(s[1 + num4]), Math.Abs(s[n - 1 + num4]) + Math.Abs(d[n + num3]));
                for (num = 2; num <= n - 1; num += ((num >= 1) ? 1 : (-1)))
                {
                    num2 = Math.Max(num2, Math.Abs(d[num + num3]) + Math.Abs(s[num + num4]) + Math.Abs(s[num - 1 + num4]));
                }
            }
        }
        else if (matcher.IsSameInitial(norm, StringResources.GetString(923160757)) || matcher.IsSameInitial(norm, StringResources.GetString(923160749)))
        {
            // Scaled sum of squares. Off-diagonals count twice because each appears above and
            // below the diagonal. For d=(1,1) and s=(1), the sum is 2+2=4 and the result is 2.
            scale = 0.0;
            num5 = 1.0;
            if (n > 1)
            {
                sumOfSquares.AccumulateSumOfSquares(n - 1, s, f, 1, ref scale, ref num5);
                num5 *= 2.0;
            }
            sumOfSquares.AccumulateSumOfSquares(n, d, e, 1, ref scale, ref num5);
            num2 = scale * Math.Sqrt(num5);
        }
        return num2;
    }
}
