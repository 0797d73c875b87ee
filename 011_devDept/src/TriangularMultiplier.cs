using System;

internal sealed class TriangularMultiplier
{
	private StringMatcher matcher;

	private ErrorLog errorLog;

	public TriangularMultiplier(StringMatcher matcher, ErrorLog errorLog)
	{
		this.matcher = matcher;
		this.errorLog = errorLog;
	}

	public TriangularMultiplier()
	{
		StringMatcher matcher = new StringMatcher();
		ErrorLog errorLog = new ErrorLog();
		this.matcher = matcher;
		this.errorLog = errorLog;
	}

	public void MultiplySymmetricBand(string uplo, int n, double alpha, double[] a, int offsetA, int lda, double[] x, int offsetX, int incX, double beta, ref double[] y, int offsetY, int incY)
	{
		double temp1 = 0.0;
		double temp2 = 0.0;
		int i;
		int j;
		int ix = 0;
		int iy = 0;
		int jx = 0;
		int jy = 0;
		int column = 0;
		int info = 0;
		int kx = 0;
		int ky = 0;
		// With this base, a[i + j*lda + aBase] is element (i,j). Example: lda=4, offsetA=0, i=2,
		// j=3 gives 2+12-5 = 9 = (i-1)+(j-1)*lda.
		int aBase = -1 - lda + offsetA;
		int xBase = -1 + offsetX;
		int yBase = -1 + offsetY;
		uplo = uplo.Substring(0, 1);
		if (!matcher.IsSameInitial(uplo, StringResources.GetString(923160912)) && !matcher.IsSameInitial(uplo, StringResources.GetString(923160904)))
		{
			info = 1;
		}
		else if (n < 0)
		{
			info = 2;
		}
		else if (lda < Math.Max(1, n))
		{
			info = 5;
		}
		else if (incX == 0)
		{
			info = 7;
		}
		else if (incY == 0)
		{
			info = 10;
		}
		// info is the 1-based position of the first bad argument, counting without the offset
		// arguments.
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923158863), info);
			return;
		}
		// y is left untouched when there is no work.
		if (n == 0 || (alpha == 0.0 && beta == 1.0))
		{
			return;
		}
		if (incX > 0)
		{
			kx = 1;
		}
		else
		{
			// A negative stride walks the vector backwards from its far end. Example: n=3, incX=-2
			// gives kx=5, then 3, then 1.
			kx = 1 - (n - 1) * incX;
		}
		if (incY > 0)
		{
			ky = 1;
		}
		else
		{
			ky = 1 - (n - 1) * incY;
		}
		if (beta != 1.0)
		{
			if (incY == 1)
			{
				// Zeroing rather than multiplying by 0 keeps NaN or infinity already in y from
				// surviving.
				if (beta == 0.0)
				{
					for (i = 1; i <= n; i++)
					{
						y[i + yBase] = 0.0;
					}
				}
				else
				{
					for (i = 1; i <= n; i++)
					{
						y[i + yBase] *= beta;
					}
				}
			}
			else
			{
				iy = ky;
				if (beta == 0.0)
				{
					for (i = 1; i <= n; i++)
					{
						y[iy + yBase] = 0.0;
						iy += incY;
					}
				}
				else
				{
					for (i = 1; i <= n; i++)
					{
						y[iy + yBase] *= beta;
						iy += incY;
					}
				}
			}
		}
		if (alpha == 0.0)
		{
			return;
		}
		if (matcher.IsSameInitial(uplo, StringResources.GetString(923160912)))
		{
			if (incX == 1 && incY == 1)
			{
				for (j = 1; j <= n; j++)
				{
					temp1 = alpha * x[j + xBase];
					temp2 = 0.0;
					column = j * lda + aBase;
					for (i = 1; i <= j - 1; i++)
					{
						y[i + yBase] += temp1 * a[i + column];
						// temp2 collects row j from the stored column by symmetry, so each
						// off-diagonal element serves twice.
						temp2 += a[i + column] * x[i + xBase];
					}
					y[j + yBase] += temp1 * a[j + j * lda + aBase] + alpha * temp2;
				}
				return;
			}
			jx = kx;
			jy = ky;
			for (j = 1; j <= n; j++)
			{
				temp1 = alpha * x[jx + xBase];
				temp2 = 0.0;
				ix = kx;
				iy = ky;
				column = j * lda + aBase;
				for (i = 1; i <= j - 1; i++)
				{
					y[iy + yBase] += temp1 * a[i + column];
					temp2 += a[i + column] * x[ix + xBase];
					ix += incX;
					iy += incY;
				}
				y[jy + yBase] += temp1 * a[j + j * lda + aBase] + alpha * temp2;
				jx += incX;
				jy += incY;
			}
			return;
		}
		if (incX == 1 && incY == 1)
		{
			for (j = 1; j <= n; j++)
			{
				temp1 = alpha * x[j + xBase];
				temp2 = 0.0;
				y[j + yBase] += temp1 * a[j + j * lda + aBase];
				column = j * lda + aBase;
				for (i = j + 1; i <= n; i++)
				{
					y[i + yBase] += temp1 * a[i + column];
					temp2 += a[i + column] * x[i + xBase];
				}
				y[j + yBase] += alpha * temp2;
			}
			return;
		}
		jx = kx;
		jy = ky;
		for (j = 1; j <= n; j++)
		{
			temp1 = alpha * x[jx + xBase];
			temp2 = 0.0;
			y[jy + yBase] += temp1 * a[j + j * lda + aBase];
			ix = jx;
			iy = jy;
			column = j * lda + aBase;
			// ix and iy start on the diagonal, so they advance before each use.
			for (i = j + 1; i <= n; i++)
			{
				ix += incX;
				iy += incY;
				y[iy + yBase] += temp1 * a[i + column];
				temp2 += a[i + column] * x[ix + xBase];
			}
			y[jy + yBase] += alpha * temp2;
			jx += incX;
			jy += incY;
		}
	}
}
