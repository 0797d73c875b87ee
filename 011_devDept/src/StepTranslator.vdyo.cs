using System;

/// <summary>
/// Computes one of three norms of a symmetric tridiagonal matrix, with n diagonal entries in d from
/// offset e and n-1 off-diagonal entries in s from offset f. Only the first character of norm
/// selects the branch. An unrecognized key or n &lt;= 0 gives 0.0.
/// </summary>
internal sealed class Aggregator
{
    private StringMatcher matcher;
    private SumOfSquaresHelper sumOfSquares;
    public Aggregator(StringMatcher stringMatcher, SumOfSquaresHelper sumOfSquaresHelper)
    {
        matcher = stringMatcher;
        sumOfSquares = sumOfSquaresHelper;
    }

    public Aggregator()
    {
        StringMatcher stringMatcher = new StringMatcher();
        SumOfSquaresHelper sumOfSquaresHelper = new SumOfSquaresHelper();
        matcher = stringMatcher;
        sumOfSquares = sumOfSquaresHelper;
    }

    public double ComputeNorm(string norm, int n, double[] d, int e, double[] s, int f)
    {
        int index = 0;
        double result = 0.0;
        int dOffset = 0;
        int sOffset = 0;
        double sum = 0.0;
        double scale = 0.0;
        dOffset = -1 + e;
        sOffset = -1 + f;
        // An empty norm string makes Substring throw before any branch is tried.
        norm = norm.Substring(0, 1);
        if (n <= 0)
        {
            result = 0.0;
        }
        else if (matcher.IsSameInitial(norm, StringResources.GetString(923160843)))
        {
            // Largest absolute entry: with d=(1,-2,3) and s=(4,5), the result is 5.
            result = Math.Abs(d[n + dOffset]);
            // The step expression always adds 1 here, because index starts at 1.
            for (index = 1; index <= n - 1; index += ((index >= 1) ? 1 : (-1)))
            {
                result = Math.Max(result, Math.Abs(d[index + dOffset]));
                result = Math.Max(result, Math.Abs(s[index + sOffset]));
            }
        }
        else if (matcher.IsSameInitial(norm, StringResources.GetString(923160728)) || norm == StringResources.GetString(923159821) || matcher.IsSameInitial(norm, StringResources.GetString(923160880)))
        {
            if (n == 1)
            {
                result = Math.Abs(d[1 + dOffset]);
            }
            else
            {
                // Largest absolute row sum. Each off-diagonal entry counts in the two rows it
                // touches: for the same d and s, the rows give 5, 11 and 8, so 11.
                result = Math.Max(Math.Abs(d[1 + dOffset]) + Math.Abs(s[1 + sOffset]), Math.Abs(s[n - 1 + sOffset]) + Math.Abs(d[n + dOffset]));
                for (index = 2; index <= n - 1; index += ((index >= 1) ? 1 : (-1)))
                {
                    result = Math.Max(result, Math.Abs(d[index + dOffset]) + Math.Abs(s[index + sOffset]) + Math.Abs(s[index - 1 + sOffset]));
                }
            }
        }
        else if (matcher.IsSameInitial(norm, StringResources.GetString(923160757)) || matcher.IsSameInitial(norm, StringResources.GetString(923160749)))
        {
            // Square root of the sum of squares. scale and sum keep the total as scale^2*sum, so
            // doubling sum counts each off-diagonal entry twice. For the same data, 14 + 2*41 =
            // 96, and the result is about 9.80.
            scale = 0.0;
            sum = 1.0;
            if (n > 1)
            {
                sumOfSquares.AccumulateSumOfSquares(n - 1, s, f, 1, ref scale, ref sum);
                sum *= 2.0;
            }
            sumOfSquares.AccumulateSumOfSquares(n, d, e, 1, ref scale, ref sum);
            result = scale * Math.Sqrt(sum);
        }
        return result;
    }
}
