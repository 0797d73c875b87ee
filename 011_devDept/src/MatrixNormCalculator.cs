/// <summary>
/// Norms of a symmetric matrix of which only the triangle named by uplo is stored: the largest
/// absolute element, the one (= infinity) norm, or the Frobenius norm. Indices are 1-based
/// through the offsets, as in NormCalculator.
/// </summary>
internal sealed class MatrixNormCalculator
{
	private SumOfSquaresHelper sumOfSquares;
	private StringMatcher matcher;

	public MatrixNormCalculator(SumOfSquaresHelper sumOfSquares, StringMatcher matcher)
	{
		this.sumOfSquares = sumOfSquares;
		this.matcher = matcher;
	}

	/// <summary>
	/// The one and infinity norms use work[workOffset .. workOffset + n - 1] as scratch for the
	/// column sums.
	/// </summary>
	public double ComputeNorm(string norm, string uplo, int n, double[] a, int aOffset, int lda, ref double[] work, int workOffset)
	{
		int aShift = -1 - lda + aOffset;
		int workShift = -1 + workOffset;
		double value = 0.0;
		string kind = norm.Substring(0, 1);
		bool upper = matcher.IsSameInitial(uplo.Substring(0, 1), StringResources.GetString(923160912));
		if (n == 0)
		{
			return 0.0;
		}
		if (matcher.IsSameInitial(kind, StringResources.GetString(923160843)))
		{
			for (int j = 1; j <= n; j++)
			{
				int first = upper ? 1 : j;
				int last = upper ? j : n;
				for (int i = first; i <= last; i++)
				{
					value = System.Math.Max(value, System.Math.Abs(a[i + j * lda + aShift]));
				}
			}
		}
		else if (matcher.IsSameInitial(kind, StringResources.GetString(923160880)) || matcher.IsSameInitial(kind, StringResources.GetString(923160728)) || kind == StringResources.GetString(923159821))
		{
			// The matrix is symmetric, so row sums equal column sums. Each stored off-diagonal
			// entry counts for its own column and for the column of its mirror image.
			for (int i = 1; i <= n; i++)
			{
				work[i + workShift] = 0.0;
			}
			for (int j = 1; j <= n; j++)
			{
				double sum = 0.0;
				if (upper)
				{
					for (int i = 1; i <= j - 1; i++)
					{
						double absolute = System.Math.Abs(a[i + j * lda + aShift]);
						sum += absolute;
						work[i + workShift] += absolute;
					}
					work[j + workShift] = sum + System.Math.Abs(a[j + j * lda + aShift]);
				}
				else
				{
					sum = work[j + workShift] + System.Math.Abs(a[j + j * lda + aShift]);
					for (int i = j + 1; i <= n; i++)
					{
						double absolute = System.Math.Abs(a[i + j * lda + aShift]);
						sum += absolute;
						work[i + workShift] += absolute;
					}
					value = System.Math.Max(value, sum);
				}
			}
			if (upper)
			{
				for (int i = 1; i <= n; i++)
				{
					value = System.Math.Max(value, work[i + workShift]);
				}
			}
		}
		else if (matcher.IsSameInitial(kind, StringResources.GetString(923160757)) || matcher.IsSameInitial(kind, StringResources.GetString(923160749)))
		{
			// The stored off-diagonal triangle is summed once and doubled, then the diagonal
			// (stride lda + 1) is added.
			double scale = 0.0;
			double sum = 1.0;
			if (upper)
			{
				for (int j = 2; j <= n; j++)
				{
					sumOfSquares.AccumulateSumOfSquares(j - 1, a, 1 + j * lda + aShift, 1, ref scale, ref sum);
				}
			}
			else
			{
				for (int j = 1; j <= n - 1; j++)
				{
					sumOfSquares.AccumulateSumOfSquares(n - j, a, j + 1 + j * lda + aShift, 1, ref scale, ref sum);
				}
			}
			sum *= 2.0;
			sumOfSquares.AccumulateSumOfSquares(n, a, aOffset, lda + 1, ref scale, ref sum);
			value = scale * System.Math.Sqrt(sum);
		}
		return value;
	}
}
