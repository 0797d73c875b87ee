/*
 * Applies k reflectors stored in the rows of a, each scaled by its tau entry, to the matrix c from
 * the left or the right and in forward or reverse order. It hands one reflector per step to the
 * dispatcher. Arguments are checked first. A bad argument is reported to the error log by
 * position, and the method then returns without touching c.
 */
using System;

internal sealed class EmitterService
{
	private StringMatcher matcher;

	private Dispatcher dispatcher;

	private ErrorLog errorLog;

	public EmitterService(StringMatcher matcher, Dispatcher dispatcher, ErrorLog errorLog)
	{
		this.matcher = matcher;
		this.dispatcher = dispatcher;
		this.errorLog = errorLog;
	}

	/// <summary>
	/// Builds its own collaborators so that one StringMatcher and one ErrorLog are shared by the
	/// dispatcher's multipliers and this service.
	/// </summary>
	public EmitterService()
	{
		StringMatcher stringMatcher = new StringMatcher();
		Buffer3 buffer = new Buffer3();
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		ErrorLog log = new ErrorLog();
		MatrixMultiplier matrixMultiplier = new MatrixMultiplier(stringMatcher, log);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		Dispatcher reflectorDispatcher = new Dispatcher(buffer, workspace, matrixMultiplier, bandMultiplier, stringMatcher);
		matcher = stringMatcher;
		dispatcher = reflectorDispatcher;
		errorLog = log;
	}

	public void Transform(string side, string trans, int m, int n, int k, int l, double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] c, int cOffset, int ldc, ref double[] work, int workOffset, ref int info)
	{
		bool left = false;
		bool notrans = false;
		int i = 0;
		int i1 = 0;
		int i2 = 0;
		int i3 = 0;
		int ic = 0;
		int ja = 0;
		int jc = 0;
		int mi = 0;
		int ni = 0;
		int nq = 0;
		// The shifts turn 1-based column-major (row, column) pairs into flat indices. With aOffset
		// 0 and lda 4, element (1,1) maps to index 0 and (2,3) maps to 9.
		int aShift = -1 - lda + aOffset;
		int tauShift = -1 + tauOffset;
		int cShift = -1 - ldc + cOffset;
		// Only the first character of side and trans is compared, and an empty string makes
		// Substring throw.
		side = side.Substring(0, 1);
		trans = trans.Substring(0, 1);
		info = 0;
		left = matcher.IsSameInitial(side, StringResources.GetString(923160904));
		notrans = matcher.IsSameInitial(trans, StringResources.GetString(923160896));
		if (left)
		{
			nq = m;
		}
		else
		{
			nq = n;
		}
		// Each error code is the negated position of the offending argument, and checking stops at
		// the first failure.
		if (!left && !matcher.IsSameInitial(side, StringResources.GetString(923160765)))
		{
			info = -1;
		}
		else if (!notrans && !matcher.IsSameInitial(trans, StringResources.GetString(923160620)))
		{
			info = -2;
		}
		else if (m < 0)
		{
			info = -3;
		}
		else if (n < 0)
		{
			info = -4;
		}
		else if (k < 0 || k > nq)
		{
			info = -5;
		}
		else if (l < 0 || (left && l > m) || (!left && l > n))
		{
			info = -6;
		}
		else if (lda < Math.Max(1, k))
		{
			info = -8;
		}
		else if (ldc < Math.Max(1, m))
		{
			info = -11;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159019), -info);
			return;
		}
		// There is nothing to apply when m, n or the reflector count k is zero.
		if (m == 0 || n == 0 || k == 0)
		{
			return;
		}
		// Reflectors run from 1 up to k when applied from the left with transpose or from the
		// right without it, and from k down to 1 otherwise. With k 3 the second order visits 3, 2,
		// 1.
		if ((left && !notrans) || (!left && notrans))
		{
			i1 = 1;
			i2 = k;
			i3 = 1;
		}
		else
		{
			i1 = k;
			i2 = 1;
			i3 = -1;
		}
		if (left)
		{
			ni = n;
			// ja is the column of a where the l trailing entries of each reflector begin. With m 5
			// and l 2 it is column 4.
			ja = m - l + 1;
			jc = 1;
		}
		else
		{
			mi = m;
			ja = n - l + 1;
			ic = 1;
		}
		i = i1;
		while (i3 >= 0 ? i <= i2 : i >= i2)
		{
			if (left)
			{
				// Reflector i works on rows i through m of c from the left, or on columns i
				// through n from the right. For example, m 5 and i 2 give a 4-row block starting
				// at row 2.
				mi = m - i + 1;
				ic = i;
			}
			else
			{
				ni = n - i + 1;
				jc = i;
			}
			dispatcher.ApplyReflector(side, mi, ni, l, a, i + ja * lda + aShift, lda, tau[i + tauShift], ref c, ic + jc * ldc + cShift, ldc, ref work, workOffset);
			i += i3;
		}
	}
}
