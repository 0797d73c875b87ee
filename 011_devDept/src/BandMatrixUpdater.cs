/*
 * Adds alpha·x·yᵀ + alpha·y·xᵀ into one triangle of a square matrix stored column by column in a,
 * and leaves the other triangle untouched. The arguments are checked first. Then one of four loops
 * runs, chosen by which triangle the first character of uplo selects and by whether both vectors
 * have unit stride. All indices are 1-based and are shifted onto the arrays through the offset
 * variables.
 */
using System;

internal sealed class BandMatrixUpdater
{
	private StringMatcher matcher;

	private ErrorLog errorLog;

	public BandMatrixUpdater(StringMatcher matcher, ErrorLog errorLog)
	{
		this.matcher = matcher;
		this.errorLog = errorLog;
	}

	public BandMatrixUpdater()
	{
		StringMatcher matcher = new StringMatcher();
		ErrorLog errorLog = new ErrorLog();
		this.matcher = matcher;
		this.errorLog = errorLog;
	}

	public void AccumulateBandProduct(string uplo, int n, double alpha, double[] x, int offsetX, int incX, double[] y, int offsetY, int incY, ref double[] a, int offsetA, int lda)
	{
		double tempX = 0.0;
		double tempY = 0.0;
		int i = 0;
		int info = 0;
		int ix = 0;
		int iy = 0;
		int j = 0;
		int kx = 0;
		int ky = 0;
		int jx = 0;
		int jy = 0;
		int column = 0;
		// With xOffset = offsetX - 1, logical element i sits at x[offsetX + i - 1]. aOffset folds
		// in one extra -lda so that a[i + j*lda + aOffset] is element (i, j); for example, offsetA
		// 0, lda 3 and element (2,2) give index 4.
		int xOffset = -1 + offsetX;
		int yOffset = -1 + offsetY;
		int aOffset = -1 - lda + offsetA;
		uplo = uplo.Substring(0, 1);
		info = 0;
		// Each info code numbers the failing argument in the order uplo, n, alpha, x, incX, y,
		// incY, a, lda, with the offset parameters not counted. Any failure is reported and a is
		// left unchanged.
		if (!matcher.IsSameInitial(uplo, StringResources.GetString(923160912)) && !matcher.IsSameInitial(uplo, StringResources.GetString(923160904)))
		{
			info = 1;
		}
		else if (n < 0)
		{
			info = 2;
		}
		else if (incX == 0)
		{
			info = 5;
		}
		else if (incY == 0)
		{
			info = 7;
		}
		else if (lda < Math.Max(1, n))
		{
			info = 9;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923158850), info);
			return;
		}
		// Once the arguments are valid, n = 0 or alpha = 0 adds nothing, so the method returns
		// without touching a.
		if (n == 0 || alpha == 0.0)
		{
			return;
		}
		if (incX != 1 || incY != 1)
		{
			// A negative stride walks the vector from its far end: for n = 4 and incX = -2, kx =
			// 7, so the elements are read at 7, 5, 3 and 1.
			kx = ((incX <= 0) ? (1 - (n - 1) * incX) : 1);
			ky = ((incY <= 0) ? (1 - (n - 1) * incY) : 1);
			jx = kx;
			jy = ky;
		}
		if (matcher.IsSameInitial(uplo, StringResources.GetString(923160912)))
		{
			if (incX == 1 && incY == 1)
			{
				j = 1;
				while (j <= n)
				{
					// A column whose x_j and y_j are both zero receives a zero update, so it is
					// skipped.
					if (x[j + xOffset] != 0.0 || y[j + yOffset] != 0.0)
					{
						tempY = alpha * y[j + yOffset];
						tempX = alpha * x[j + xOffset];
						column = j * lda + aOffset;
						for (i = 1; i <= j; i++)
						{
							a[i + column] += x[i + xOffset] * tempY + y[i + yOffset] * tempX;
						}
					}
					j++;
				}
				return;
			}
			for (j = 1; j <= n; j++)
			{
				if (x[jx + xOffset] != 0.0 || y[jy + yOffset] != 0.0)
				{
					tempY = alpha * y[jy + yOffset];
					tempX = alpha * x[jx + xOffset];
					// In this triangle every column starts at element 1, so the strided row
					// indices restart at kx and ky.
					ix = kx;
					iy = ky;
					column = j * lda + aOffset;
					for (i = 1; i <= j; i++)
					{
						a[i + column] += x[ix + xOffset] * tempY + y[iy + yOffset] * tempX;
						ix += incX;
						iy += incY;
					}
				}
				jx += incX;
				jy += incY;
			}
			return;
		}
		if (incX == 1 && incY == 1)
		{
			for (j = 1; j <= n; j++)
			{
				if (x[j + xOffset] != 0.0 || y[j + yOffset] != 0.0)
				{
					tempY = alpha * y[j + yOffset];
					tempX = alpha * x[j + xOffset];
					column = j * lda + aOffset;
					// In this branch column j covers rows j through n, the part on and below the
					// diagonal.
					for (i = j; i <= n; i++)
					{
						a[i + column] += x[i + xOffset] * tempY + y[i + yOffset] * tempX;
					}
				}
			}
			return;
		}
		for (j = 1; j <= n; j++)
		{
			if (x[jx + xOffset] != 0.0 || y[jy + yOffset] != 0.0)
			{
				tempY = alpha * y[jy + yOffset];
				tempX = alpha * x[jx + xOffset];
				// Rows start at j, so the strided walk starts from the current jx and jy rather
				// than from kx and ky.
				ix = jx;
				iy = jy;
				column = j * lda + aOffset;
				for (i = j; i <= n; i++)
				{
					a[i + column] += x[ix + xOffset] * tempY + y[iy + yOffset] * tempX;
					ix += incX;
					iy += incY;
				}
			}
			jx += incX;
			jy += incY;
		}
	}
}
