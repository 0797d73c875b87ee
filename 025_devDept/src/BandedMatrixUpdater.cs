/*
 * Computes y = alpha·A·x + beta·y, where A is a symmetric n×n matrix and only one triangle of it
 * is read. The first letter of uplo chooses which triangle. Arguments are checked first, and any
 * bad one is reported to the ErrorSink with a numeric position code, leaving y unchanged.
 * Otherwise y is scaled by beta, and then each column j of the stored triangle adds to y twice:
 * once as column j times x[j], and once, through symmetry, as the dot product of that column with
 * x. Every index is 1-based internally and is shifted by a per-array offset, so callers can pass
 * slices of larger arrays.
 */
using System;

internal sealed class BandedMatrixUpdater
{
	FirstLetterComparer _comparer;
	ErrorSink _errorSink;

	public BandedMatrixUpdater(FirstLetterComparer comparer, ErrorSink errorSink)
	{
		_comparer = comparer;
		_errorSink = errorSink;
	}

	/// <summary>
	/// With no arguments the updater creates its own comparer and error sink, so reports from
	/// separate instances do not share a sink.
	/// </summary>
	public BandedMatrixUpdater()
	{
		FirstLetterComparer comparer = new FirstLetterComparer();
		ErrorSink errorSink = new ErrorSink();
		_comparer = comparer;
		_errorSink = errorSink;
	}

	/// <summary>Computes y = alpha * A * x + beta * y for a symmetric matrix A stored in one triangle.</summary>
	public void UpdateBandedSymmetric(string uplo, int n, double alpha, double[] a, int aOffset, int lda, double[] x, int xOffset, int incX, double beta, ref double[] y, int yOffset, int incY)
	{
		// Element (i,j) of the column-major matrix sits at a[i + j*lda + aShift], which equals
		// a[aOffset + (i-1) + (j-1)*lda]. For example, with lda=3, aOffset=0, i=2 and j=3: 2 + 9 -
		// 4 = 7 = 1 + 2*3.
		int aShift = -1 - lda + aOffset;
		int xShift = -1 + xOffset;
		int yShift = -1 + yOffset;

		// A null uplo throws here, and so does an empty one, because Substring(0,1) needs at least
		// one character; this happens before any info code is set.
		uplo = uplo.Substring(0, 1);

		int info = 0;
		// The checks run in order and only the first failure is recorded. The codes 1, 2, 5, 7 and
		// 10 give the position of the offending argument: uplo, n, lda, incX and incY.
		if (!_comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766492)) && !_comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766484)))
			info = 1;
		else if (n < 0)
			info = 2;
		else if (lda < Math.Max(1, n))
			info = 5;
		else if (incX == 0)
			info = 7;
		else if (incY == 0)
			info = 10;

		if (info != 0)
		{
			_errorSink.Report(StringLookup.GetString(1159772637), info);
			return;
		}

		// Nothing can change y when n is 0, or when alpha is 0 and beta is 1, so the method
		// returns before touching any array.
		if (n == 0 || alpha == 0d && beta == 1d)
			return;

		int kx;
		// With a negative stride the walk starts at the far end of the vector. For n=4 and
		// incX=-2, kx = 1 - 3*(-2) = 7, so x is visited at 7, 5, 3, 1.
		if (incX > 0)
			kx = 1;
		else
			kx = 1 - (n - 1) * incX;

		int ky;
		if (incY > 0)
			ky = 1;
		else
			ky = 1 - (n - 1) * incY;

		// Scale y by beta.
		if (beta != 1d)
		{
			if (incY == 1)
			{
				for (int i = 1; i <= n; i++)
				{
					// When beta is 0, y is assigned 0 instead of being multiplied, so NaN or
					// infinity already in y does not carry into the result.
					if (beta == 0d)
						y[i + yShift] = 0d;
					else
						y[i + yShift] *= beta;
				}
			}
			else
			{
				int iy = ky;
				for (int i = 1; i <= n; i++)
				{
					if (beta == 0d)
						y[iy + yShift] = 0d;
					else
						y[iy + yShift] *= beta;

					iy += incY;
				}
			}
		}

		// With alpha 0 the product term vanishes, so after scaling by beta there is nothing left
		// to add.
		if (alpha == 0d)
			return;

		double temp1;
		double temp2;
		int column;

		if (_comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766492)))
		{
			// Upper triangle.
			if (incX == 1 && incY == 1)
			{
				for (int j = 1; j <= n; j++)
				{
					// temp1 spreads x[j] down column j into y. temp2 gathers the same column's dot
					// product with x, which by symmetry belongs to row j.
					temp1 = alpha * x[j + xShift];
					temp2 = 0d;
					column = j * lda + aShift;
					// Only the rows above the diagonal are read here. Each of them feeds both y[i]
					// and, through temp2, y[j].
					for (int i = 1; i <= j - 1; i++)
					{
						y[i + yShift] += temp1 * a[i + column];
						temp2 += a[i + column] * x[i + xShift];
					}
					// The diagonal is added once, together with the gathered row sum for j.
					y[j + yShift] += temp1 * a[j + j * lda + aShift] + alpha * temp2;
				}
				return;
			}

			// This is the same algorithm as the unit-stride case, but it advances separate
			// positions for x and y by their strides; ix and iy restart at kx and ky for every
			// column.
			int jx = kx;
			int jy = ky;
			for (int j = 1; j <= n; j++)
			{
				temp1 = alpha * x[jx + xShift];
				temp2 = 0d;
				int ix = kx;
				int iy = ky;
				column = j * lda + aShift;
				for (int i = 1; i <= j - 1; i++)
				{
					y[iy + yShift] += temp1 * a[i + column];
					temp2 += a[i + column] * x[ix + xShift];
					ix += incX;
					iy += incY;
				}
				y[jy + yShift] += temp1 * a[j + j * lda + aShift] + alpha * temp2;
				jx += incX;
				jy += incY;
			}
			return;
		}

		// Lower triangle.
		if (incX == 1 && incY == 1)
		{
			for (int j = 1; j <= n; j++)
			{
				temp1 = alpha * x[j + xShift];
				temp2 = 0d;
				// In the lower triangle the diagonal is added before walking down the column,
				// since rows i > j follow it.
				y[j + yShift] += temp1 * a[j + j * lda + aShift];
				column = j * lda + aShift;
				for (int i = j + 1; i <= n; i++)
				{
					y[i + yShift] += temp1 * a[i + column];
					temp2 += a[i + column] * x[i + xShift];
				}
				y[j + yShift] += alpha * temp2;
			}
			return;
		}

		int colX = kx;
		int colY = ky;
		for (int j = 1; j <= n; j++)
		{
			temp1 = alpha * x[colX + xShift];
			temp2 = 0d;
			y[colY + yShift] += temp1 * a[j + j * lda + aShift];
			int ix = colX;
			int iy = colY;
			column = j * lda + aShift;
			// ix and iy start at column j's own position, so they are advanced before use to reach
			// row j+1.
			for (int i = j + 1; i <= n; i++)
			{
				ix += incX;
				iy += incY;
				y[iy + yShift] += temp1 * a[i + column];
				temp2 += a[i + column] * x[ix + xShift];
			}
			y[colY + yShift] += alpha * temp2;
			colX += incX;
			colY += incY;
		}
	}
}
