/*
 * Two dense linear algebra kernels over double arrays addressed with 1-based indexes plus offsets
 * and strides or leading dimensions. SumOfSquaresHelper folds strided elements into a running
 * scale and ssq pair without squaring large values directly. SymmetricRankUpdater checks its
 * arguments, reports the first bad one through ErrorLog, and then updates one triangle of c from a
 * and b scaled by alpha, plus c scaled by beta.
 */
using System;

#region SumOfSquaresHelper

internal sealed class SumOfSquaresHelper
{
	public SumOfSquaresHelper()
	{
	}

	/// <summary>
	/// Keeps scale*scale*ssq equal to its old value plus the squares of the visited elements, and
	/// skips zeros. Example: with scale 1, ssq 1 and x = [3], 3 exceeds scale, so ssq becomes 1 +
	/// (1/3)^2 and scale becomes 3; then 9 * 1.111 = 10 = 1 + 9.
	/// </summary>
	public void AccumulateSumOfSquares(int m, double[] x, int xOffset, int xStride, ref double scale, ref double ssq)
	{
		int i = 0;
		double absValue = 0;
		int baseIndex = -1 + xOffset;

		if (m > 0)
		{
			i = 1;
			while ((xStride >= 0) ? (i <= 1 + (m - 1) * xStride) : (i >= 1 + (m - 1) * xStride))
			{
				if (x[i + baseIndex] != 0.0)
				{
					absValue = Math.Abs(x[i + baseIndex]);
					if (scale < absValue)
					{
						ssq = 1.0 + ssq * Math.Pow(scale / absValue, 2);
						scale = absValue;
					}
					else
					{
						ssq = ssq + Math.Pow(absValue / scale, 2);
					}
				}
				i += xStride;
			}
		}
	}
}
#endregion //SumOfSquaresHelper

#region SymmetricRankUpdater

internal sealed class SymmetricRankUpdater
{
	private StringMatcher matcher;
	private ErrorLog errorLog;

	public SymmetricRankUpdater(StringMatcher matcher, ErrorLog errorLog)
	{
		this.matcher = matcher;
		this.errorLog = errorLog;
	}

	public SymmetricRankUpdater()
	{
		matcher = new StringMatcher();
		errorLog = new ErrorLog();
	}

	public void SymmetricRankUpdate(string uplo, string trans, int n, int k, double alpha, double[] a, int aOffset, int lda, double[] b, int bOffset, int ldb, double beta, ref double[] c, int cOffset, int ldc)
	{
		// The shifts map a 1-based (i, j) to i + j*ld + shift, which equals offset + (i-1) +
		// (j-1)*ld. For example, offset 0, ld 3 and (2, 2) give index 4.
		int aShift = -1 - lda + aOffset;
		int bShift = -1 - ldb + bOffset;
		int cShift = -1 - ldc + cOffset;

		uplo = uplo.Substring(0, 1);
		trans = trans.Substring(0, 1);

		int rowsA = matcher.IsSameInitial(trans, StringResources.Resolve(923160896)) ? n : k;
		bool upper = matcher.IsSameInitial(uplo, StringResources.Resolve(923160912));

		int info = 0;
		// The checks run in order and only the first failure sets info. Any failure returns before
		// c is touched.
		if (!upper && !matcher.IsSameInitial(uplo, StringResources.Resolve(923160904)))
		{
			info = 1;
		}
		else if (!matcher.IsSameInitial(trans, StringResources.Resolve(923160896)) && !matcher.IsSameInitial(trans, StringResources.Resolve(923160620)) && !matcher.IsSameInitial(trans, StringResources.Resolve(923160612)))
		{
			info = 2;
		}
		else if (n < 0)
		{
			info = 3;
		}
		else if (k < 0)
		{
			info = 4;
		}
		else if (lda < Math.Max(1, rowsA))
		{
			info = 7;
		}
		else if (ldb < Math.Max(1, rowsA))
		{
			info = 9;
		}
		else if (ldc < Math.Max(1, n))
		{
			info = 12;
		}

		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.Resolve(923158837), info);
			return;
		}

		// Nothing changes when n is zero, or when the added term vanishes and beta is 1.
		if (n == 0 || (alpha == 0.0 || k == 0) && beta == 1.0)
		{
			return;
		}

		if (alpha == 0.0)
		{
			for (int j = 1; j <= n; j++)
			{
				int column = j * ldc + cShift;
				for (int i = upper ? 1 : j; i <= (upper ? j : n); i++)
				{
					// When beta is 0, exact zeros are written instead of multiplying, so earlier
					// contents of c such as NaN do not carry over.
					c[i + column] = (beta == 0.0) ? 0.0 : c[i + column] * beta;
				}
			}
			return;
		}

		bool noTrans = matcher.IsSameInitial(trans, StringResources.Resolve(923160896));
		for (int j = 1; j <= n; j++)
		{
			// With upper set, rows 1..j of column j are used; otherwise rows j..n. Only one
			// triangle is ever read or written.
			int first = upper ? 1 : j;
			int last = upper ? j : n;
			int column = j * ldc + cShift;

			if (noTrans)
			{
				if (beta == 0.0)
				{
					for (int i = first; i <= last; i++)
					{
						c[i + column] = 0.0;
					}
				}
				else if (beta != 1.0)
				{
					for (int i = first; i <= last; i++)
					{
						c[i + column] *= beta;
					}
				}

				for (int l = 1; l <= k; l++)
				{
					int aColumn = l * lda + aShift;
					int bColumn = l * ldb + bShift;
					// Column j gains a(:,l)*alpha*b(j,l) + b(:,l)*alpha*a(j,l). A value of l is
					// skipped when both multipliers are zero.
					if (a[j + aColumn] != 0.0 || b[j + bColumn] != 0.0)
					{
						double temp1 = alpha * b[j + bColumn];
						double temp2 = alpha * a[j + aColumn];
						for (int i = first; i <= last; i++)
						{
							c[i + column] += a[i + aColumn] * temp1 + b[i + bColumn] * temp2;
						}
					}
				}
			}
			else
			{
				for (int i = first; i <= last; i++)
				{
					double temp1 = 0.0;
					double temp2 = 0.0;
					int aRow = i * lda + aShift;
					int bColumn = j * ldb + bShift;
					int bRow = i * ldb + bShift;
					int aColumn = j * lda + aShift;
					// Each c(i,j) here uses dot products over l of a(l,i)*b(l,j) and
					// b(l,i)*a(l,j).
					for (int l = 1; l <= k; l++)
					{
						temp1 += a[l + aRow] * b[l + bColumn];
						temp2 += b[l + bRow] * a[l + aColumn];
					}
					if (beta == 0.0)
					{
						c[i + column] = alpha * temp1 + alpha * temp2;
					}
					else
					{
						c[i + column] = beta * c[i + column] + alpha * temp1 + alpha * temp2;
					}
				}
			}
		}
	}
}
#endregion //SymmetricRankUpdater
