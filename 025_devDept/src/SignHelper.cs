using System;

/// <summary>
/// Triangular matrix-vector product of the dense linear algebra routines, with Fortran-style
/// 1-based indices through the shift offsets.
/// </summary>
internal sealed class SignHelper
{
	FirstLetterComparer _comparer;
	ErrorSink _errorSink;

	public SignHelper(FirstLetterComparer comparer, ErrorSink errorSink)
	{
		_comparer = comparer;
		_errorSink = errorSink;
	}

	/// <summary>
	/// Computes x = A * x, or x = A' * x when trans starts with T or C, for the n by n upper (uplo
	/// U) or lower (uplo L) triangular matrix A; with diag U the diagonal is taken as ones.
	/// </summary>
	public void MultiplyTriangularVector(string uplo, string trans, string diag, int n, double[] a, int aOffset, int lda, ref double[] x, int xOffset, int incX)
	{
		// Element (i, j) is at a[i + j*lda + aShift].
		int aShift = -1 - lda + aOffset;
		int xShift = -1 + xOffset;

		uplo = uplo.Substring(0, 1);
		trans = trans.Substring(0, 1);
		diag = diag.Substring(0, 1);
		bool upper = _comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766492));
		bool noTrans = _comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766508));
		bool nonUnit = _comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766508));

		// info is the position of the first bad argument; nothing is changed when one is found.
		int info = 0;
		if (!upper && !_comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766484)))
			info = 1;
		else if (!noTrans && !_comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766256)) && !_comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766264)))
			info = 2;
		else if (!nonUnit && !_comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766492)))
			info = 3;
		else if (n < 0)
			info = 4;
		else if (lda < Math.Max(1, n))
			info = 6;
		else if (incX == 0)
			info = 8;

		if (info != 0)
		{
			_errorSink.Report(nameof(MultiplyTriangularVector), info);
			return;
		}

		if (n == 0)
			return;

		// Position of x(j) for a negative increment starts at the far end.
		int kx = incX > 0 ? 1 : 1 - (n - 1) * incX;

		if (noTrans == upper)
		{
			// x = A * x with A upper, or x = A' * x with A lower: entry j takes the entries after
			// it, so j runs upwards and each x(j) is read before it is overwritten.
			for (int j = 1; j <= n; j++)
			{
				int jx = kx + (j - 1) * incX;
				double temp;
				if (noTrans)
				{
					// Column j of the upper triangle adds x(j) to the entries above it.
					temp = x[jx + xShift];
					if (temp != 0d)
					{
						for (int i = 1; i <= j - 1; i++)
							x[kx + (i - 1) * incX + xShift] += temp * a[i + j * lda + aShift];
						if (nonUnit)
							x[jx + xShift] *= a[j + j * lda + aShift];
					}
				}
				else
				{
					// Row j of A' is column j of the lower triangle.
					temp = x[jx + xShift];
					if (nonUnit)
						temp *= a[j + j * lda + aShift];
					for (int i = j + 1; i <= n; i++)
						temp += a[i + j * lda + aShift] * x[kx + (i - 1) * incX + xShift];
					x[jx + xShift] = temp;
				}
			}
			return;
		}

		// x = A * x with A lower, or x = A' * x with A upper: j runs downwards.
		for (int j = n; j >= 1; j--)
		{
			int jx = kx + (j - 1) * incX;
			double temp;
			if (noTrans)
			{
				// Column j of the lower triangle adds x(j) to the entries below it.
				temp = x[jx + xShift];
				if (temp != 0d)
				{
					for (int i = n; i >= j + 1; i--)
						x[kx + (i - 1) * incX + xShift] += temp * a[i + j * lda + aShift];
					if (nonUnit)
						x[jx + xShift] *= a[j + j * lda + aShift];
				}
			}
			else
			{
				// Row j of A' is column j of the upper triangle.
				temp = x[jx + xShift];
				if (nonUnit)
					temp *= a[j + j * lda + aShift];
				for (int i = j - 1; i >= 1; i--)
					temp += a[i + j * lda + aShift] * x[kx + (i - 1) * incX + xShift];
				x[jx + xShift] = temp;
			}
		}
	}
}
