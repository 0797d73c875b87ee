using System;

/// <summary>
/// General matrix-vector product of the dense linear algebra routines, with Fortran-style 1-based
/// indices through the shift offsets.
/// </summary>
internal sealed class MatrixVectorKernel
{
	FirstLetterComparer _comparer;
	ErrorSink _errorSink;

	public MatrixVectorKernel(FirstLetterComparer comparer, ErrorSink errorSink)
	{
		_comparer = comparer;
		_errorSink = errorSink;
	}

	/// <summary>
	/// Computes y = alpha * A * x + beta * y, or y = alpha * A' * x + beta * y when trans starts
	/// with T or C, for the m by n matrix A.
	/// </summary>
	public void MultiplyMatrixVector(string trans, int m, int n, double alpha, double[] a, int aOffset, int lda, double[] x, int xOffset, int incX, double beta, ref double[] y, int yOffset, int incY)
	{
		// Element (i, j) is at a[i + j*lda + aShift]; x and y are walked with their increments.
		int aShift = -1 - lda + aOffset;
		int xShift = -1 + xOffset;
		int yShift = -1 + yOffset;

		trans = trans.Substring(0, 1);
		bool noTrans = _comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766508));

		// info is the position of the first bad argument; nothing is changed when one is found.
		int info = 0;
		if (!noTrans && !_comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766256)) && !_comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766264)))
			info = 1;
		else if (m < 0)
			info = 2;
		else if (n < 0)
			info = 3;
		else if (lda < Math.Max(1, m))
			info = 6;
		else if (incX == 0)
			info = 8;
		else if (incY == 0)
			info = 11;

		if (info != 0)
		{
			_errorSink.Report(nameof(MultiplyMatrixVector), info);
			return;
		}

		if (m == 0 || n == 0 || alpha == 0d && beta == 1d)
			return;

		// x has n entries and y has m without a transpose, the other way round with one.
		int lengthX = noTrans ? n : m;
		int lengthY = noTrans ? m : n;
		int kx = incX > 0 ? 1 : 1 - (lengthX - 1) * incX;
		int ky = incY > 0 ? 1 : 1 - (lengthY - 1) * incY;

		// y = beta * y first; a zero beta clears y instead of scaling it.
		if (beta != 1d)
		{
			int iy = ky;
			for (int i = 1; i <= lengthY; i++)
			{
				if (beta == 0d)
					y[iy + yShift] = 0d;
				else
					y[iy + yShift] *= beta;
				iy += incY;
			}
		}

		if (alpha == 0d)
			return;

		if (noTrans)
		{
			// y = alpha * A * x + y, one column of A at a time.
			int jx = kx;
			for (int j = 1; j <= n; j++)
			{
				double temp = alpha * x[jx + xShift];
				int iy = ky;
				for (int i = 1; i <= m; i++)
				{
					y[iy + yShift] += temp * a[i + j * lda + aShift];
					iy += incY;
				}
				jx += incX;
			}
			return;
		}

		// y = alpha * A' * x + y, one dot product of a column of A with x per entry of y.
		int jy = ky;
		for (int j = 1; j <= n; j++)
		{
			double temp = 0d;
			int ix = kx;
			for (int i = 1; i <= m; i++)
			{
				temp += a[i + j * lda + aShift] * x[ix + xShift];
				ix += incX;
			}
			y[jy + yShift] += alpha * temp;
			jy += incY;
		}
	}
}
