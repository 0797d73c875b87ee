/*
 * Checks the arguments of a triangular solve, reports the first bad one through the error log, and
 * stops with info set to a diagonal position when nounit holds and that diagonal entry is zero.
 * Otherwise it passes the matrices to SplitHelper.SolveTriangular with a scale of 1.
 */
using System;

internal sealed class BoundaryChecker
{
	private StringMatcher matcher;
	private SplitHelper splitHelper;
	private ErrorLog errorLog;
	public BoundaryChecker(StringMatcher _matcher, SplitHelper _splitHelper, ErrorLog _errorLog)
	{
		matcher = _matcher;
		splitHelper = _splitHelper;
		errorLog = _errorLog;
	}
	public BoundaryChecker()
	{
		StringMatcher matcher = new StringMatcher();
		ErrorLog errorLog = new ErrorLog();
		SplitHelper splitHelper = new SplitHelper(matcher, errorLog);
		this.matcher = matcher;
		this.splitHelper = splitHelper;
		this.errorLog = errorLog;
	}

	public void CheckAndSolve(string uplo, string trans, string diag, int n, int nrhs, double[] a, int offsetA, int lda, ref double[] b, int offsetB, int ldb, ref int info)
	{
		bool nounit = false;
		// Shifts the base so that 1-based (i, j) maps to a[i + j*lda + aOffset]; for i = j = 1
		// that is offsetA.
		int aOffset = -1 - lda + offsetA;
		uplo = uplo.Substring(0, 1);
		trans = trans.Substring(0, 1);
		diag = diag.Substring(0, 1);
		info = 0;
		nounit = matcher.IsSameInitial(diag, StringResources.GetString(923160896));
		if (!matcher.IsSameInitial(uplo, StringResources.GetString(923160912)) && !matcher.IsSameInitial(uplo, StringResources.GetString(923160904)))
		{
			// Negative codes give the offending argument's position when the offset parameters are
			// not counted, so -6 and -8 never occur.
			info = -1;
		}
		else if (!matcher.IsSameInitial(trans, StringResources.GetString(923160896)) && !matcher.IsSameInitial(trans, StringResources.GetString(923160620)) && !matcher.IsSameInitial(trans, StringResources.GetString(923160612)))
		{
			info = -2;
		}
		else if (!nounit && !matcher.IsSameInitial(diag, StringResources.GetString(923160912)))
		{
			info = -3;
		}
		else if (n < 0)
		{
			info = -4;
		}
		else if (nrhs < 0)
		{
			info = -5;
		}
		else if (lda < Math.Max(1, n))
		{
			info = -7;
		}
		else if (ldb < Math.Max(1, n))
		{
			info = -9;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923158668), -info);
			return;
		}
		if (n == 0)
		{
			return;
		}
		if (nounit)
		{
			for (info = 1; info <= n; info++)
			{
				// info is the loop counter, so returning here leaves it as the 1-based index of
				// the first zero diagonal entry, e.g. 3 for a zero at (3,3), and no solve runs.
				if (a[info + info * lda + aOffset] == 0d)
				{
					return;
				}
			}
		}
		info = 0;
		splitHelper.SolveTriangular(StringResources.GetString(923160654), uplo, trans, diag, n, nrhs, 1d, a, offsetA, lda, ref b, offsetB, ldb);
	}
}
