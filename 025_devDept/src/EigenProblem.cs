/*
 * Checks the arguments of a triangular solve and reports the first bad one to an ErrorSink. When
 * the diagonal is not unit, it rejects a zero on the diagonal, and only then hands the work to
 * TriangularSolver. The default constructor gives the solver it creates the same comparer and sink
 * that this class uses.
 */
using System;

internal sealed class EigenProblem
{
	private FirstLetterComparer comparer;

	private TriangularSolver solver;

	private ErrorSink errorSink;

	public EigenProblem(FirstLetterComparer comparer, TriangularSolver solver, ErrorSink errorSink)
	{
		this.comparer = comparer;
		this.solver = solver;
		this.errorSink = errorSink;
	}

	public EigenProblem()
	{
		var firstLetterComparer = new FirstLetterComparer();
		var sink = new ErrorSink();
		var triangularSolver = new TriangularSolver(firstLetterComparer, sink);
		comparer = firstLetterComparer;
		solver = triangularSolver;
		errorSink = sink;
	}

	public void ValidateAndSolve(string uplo, string trans, string diag, int n, int nrhs, double[] a, int aOffset, int lda, ref double[] b, int bOffset, int ldb, ref int info)
	{
		var nonUnit = false;
		// The offset lets the diagonal loop below use 1-based row and column numbers on a
		// column-major array: element (i, i) sits at a[i + i*lda + offset], so with aOffset 0 and
		// lda 3, i = 2 reads a[4].
		var offset = -1 - lda + aOffset;
		uplo = uplo.Substring(0, 1);
		trans = trans.Substring(0, 1);
		diag = diag.Substring(0, 1);
		info = 0;
		nonUnit = comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766508));
		if (!comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766492)) && !comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766484)))
		{
			info = -1;
		} else if (!comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766508)) && !comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766264)) && !comparer.CompareFirstLetter(trans, StringLookup.GetString(1159766256)))
		{
			info = -2;
		} else if (!nonUnit && !comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766492)))
		{
			info = -3;
		} else if (n < 0)
		{
			info = -4;
		} else if (nrhs < 0)
		{
			info = -5;
		} else if (lda < Math.Max(1, n))
		{
			info = -7;
		} else if (ldb < Math.Max(1, n))
		{
			info = -9;
		}

		// A negative code names the bad argument by its position, for example -7 for lda and -9
		// for ldb, and the sink gets that position as a positive number.
		if (info != 0)
		{
			errorSink.ReportIllegalValue(StringLookup.GetString(1159772312), -info);
			return;
		}

		if (n == 0)
		{
			return;
		}

		// A zero on the diagonal returns at once, with info holding that 1-based row and b left
		// untouched.
		if (nonUnit)
		{
			info = 1;
			while (info <= n)
			{
				if (a[info + (info * lda) + offset] == 0.0)
				{
					return;
				}

				info++;
			}
		}

		info = 0;
		solver.SolveTriangular(StringLookup.GetString(1159766238), uplo, trans, diag, n, nrhs, 1.0, a, aOffset, lda, ref b, bOffset, ldb);
	}
}
