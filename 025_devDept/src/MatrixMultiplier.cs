using System;

/// <summary>
/// Computes C = alpha * op(A) * op(B) + beta * C on column-major arrays.
/// </summary>
internal sealed class MatrixMultiplier
{
	private FirstLetterComparer comparer;
	private ErrorSink errors;

	public MatrixMultiplier(FirstLetterComparer comparer, ErrorSink errors)
	{
		this.comparer = comparer;
		this.errors = errors;
	}

	public MatrixMultiplier()
	{
		FirstLetterComparer newComparer = new FirstLetterComparer();
		ErrorSink newErrors = new ErrorSink();
		comparer = newComparer;
		errors = newErrors;
	}

	public void Multiply(string transA, string transB, int m, int n, int k, double alpha, double[] a, int aOffset, int lda, double[] b, int bOffset, int ldb, double beta, ref double[] c, int cOffset, int ldc)
	{
		// Shifts turn 1-based column-major indices into array positions: element (i, j) lives at i
		// + j*ld + shift.
		int aShift = -1 - lda + aOffset;
		int bShift = -1 - ldb + bOffset;
		int cShift = -1 - ldc + cOffset;

		transA = transA.Substring(0, 1);
		transB = transB.Substring(0, 1);
		bool notA = comparer.CompareFirstLetter(transA, StringLookup.GetString(1159766508));
		bool notB = comparer.CompareFirstLetter(transB, StringLookup.GetString(1159766508));
		int rowsA = notA ? m : k;
		int rowsB = notB ? k : n;

		// Argument error codes follow the parameter positions; the first failing check wins and
		// nothing is written to C.
		int info = 0;
		if (!notA && !comparer.CompareFirstLetter(transA, StringLookup.GetString(1159766256)) && !comparer.CompareFirstLetter(transA, StringLookup.GetString(1159766264)))
		{
			info = 1;
		}
		else if (!notB && !comparer.CompareFirstLetter(transB, StringLookup.GetString(1159766256)) && !comparer.CompareFirstLetter(transB, StringLookup.GetString(1159766264)))
		{
			info = 2;
		}
		else if (m < 0)
		{
			info = 3;
		}
		else if (n < 0)
		{
			info = 4;
		}
		else if (k < 0)
		{
			info = 5;
		}
		else if (lda < Math.Max(1, rowsA))
		{
			info = 8;
		}
		else if (ldb < Math.Max(1, rowsB))
		{
			info = 10;
		}
		else if (ldc < Math.Max(1, m))
		{
			info = 13;
		}
		if (info != 0)
		{
			errors.Report(StringLookup.GetString(1159773865), info);
			return;
		}

		// Returns early when C cannot change: empty result, or beta is 1 with nothing to add.
		if (m == 0 || n == 0 || (alpha == 0d || k == 0) && beta == 1d)
		{
			return;
		}

		if (alpha == 0d)
		{
			for (int j = 1; j <= n; j++)
			{
				int cColumn = j * ldc + cShift;
				for (int i = 1; i <= m; i++)
				{
					if (beta == 0d)
					{
						c[i + cColumn] = 0d;
					}
					else
					{
						c[i + cColumn] *= beta;
					}
				}
			}
			return;
		}

		for (int j = 1; j <= n; j++)
		{
			int cColumn = j * ldc + cShift;
			if (notA)
			{
				// Scales the column of C by beta before accumulating, so beta = 0 also clears
				// whatever was in C.
				if (beta == 0d)
				{
					for (int i = 1; i <= m; i++)
					{
						c[i + cColumn] = 0d;
					}
				}
				else if (beta != 1d)
				{
					for (int i = 1; i <= m; i++)
					{
						c[i + cColumn] *= beta;
					}
				}

				for (int l = 1; l <= k; l++)
				{
					double factor = notB ? b[l + j * ldb + bShift] : b[j + l * ldb + bShift];
					// Skips columns whose factor is zero, saving a full pass over m rows.
					if (factor != 0d)
					{
						double temp = alpha * factor;
						int aColumn = l * lda + aShift;
						for (int i = 1; i <= m; i++)
						{
							c[i + cColumn] += temp * a[i + aColumn];
						}
					}
				}
			}
			else
			{
				// The transposed A path forms each entry as a dot product over k.
				for (int i = 1; i <= m; i++)
				{
					double sum = 0d;
					int aColumn = i * lda + aShift;
					for (int l = 1; l <= k; l++)
					{
						double factor = notB ? b[l + j * ldb + bShift] : b[j + l * ldb + bShift];
						sum += a[l + aColumn] * factor;
					}
					if (beta == 0d)
					{
						c[i + cColumn] = alpha * sum;
					}
					else
					{
						c[i + cColumn] = alpha * sum + beta * c[i + cColumn];
					}
				}
			}
		}
	}
}
