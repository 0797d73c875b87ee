/*
 * Solves a tridiagonal system A·X = B in place for one or more right-hand sides. It uses Gaussian
 * elimination that pivots between each pair of adjacent rows, then back substitution. The three
 * diagonals are overwritten with the factors, and each column of B is overwritten with its
 * solution. Bad arguments go to the error log; a zero pivot is reported only through info.
 */
using System;

internal sealed class BandedSolver3
{
	/// <summary>
	/// Receives argument errors; the parameterless constructor creates its own log.
	/// </summary>
	private ErrorLog errorLog;

	public BandedSolver3(ErrorLog errorBox)
	{
		this.errorLog = errorBox;
	}

	public BandedSolver3()
	{
		ErrorLog errorBox = new ErrorLog();
		this.errorLog = errorBox;
	}

	/// <summary>
	/// Arrays are read 1-based from their start offsets: c is the sub-diagonal, d the diagonal, s
	/// the super-diagonal, and b is column-major with leading dimension ldb. info ends as 0 on
	/// success, as minus the position of a bad argument, or as k when pivot k is exactly zero, in
	/// which case the arrays are left partly updated.
	/// </summary>
	public void SolveBanded(int m, int nrhs, ref double[] c, int cpos, ref double[] d, int dpos, ref double[] s, int spos, ref double[] b, int bpos, int ldb, ref int info)
	{
		int k = 0;
		int i = 0;
		int ptrc;
		int ptrd;
		double mult = 0.0;
		int ptrs;
		double t1 = 0.0;
		int ptrb;
		int ptrx = 0;
		ptrc = -1 + cpos;
		ptrd = -1 + dpos;
		ptrs = -1 + spos;
		// Row r of column i maps to b[bpos + (r-1) + (i-1)*ldb]; the extra -ldb lets column
		// numbers start at 1.
		ptrb = -1 - ldb + bpos;
		info = 0;
		if (m < 0)
		{
			info = -1;
		}
		else if (nrhs < 0)
		{
			info = -2;
		}
		else if (ldb < Math.Max(1, m))
		{
			info = -7;
		}
		// The checks are chained, so only the first bad argument is reported.
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159765), -info);
			return;
		}
		if (m == 0)
			return;
		if (nrhs == 1)
		{
			// SINGLE RIGHT-HAND SIDE
			for (k = 1; k <= m - 2; k++)
			{
				// Pivots on the larger of the diagonal entry and the sub-diagonal entry below it.
				if (Math.Abs(d[k + ptrd]) >= Math.Abs(c[k + ptrc]))
				{
					// NO INTERCHANGE
					if (d[k + ptrd] != 0.0)
					{
						mult = c[k + ptrc] / d[k + ptrd];
						d[k + 1 + ptrd] = d[k + 1 + ptrd] + -mult * s[k + ptrs];
						b[k + 1 + ldb + ptrb] = b[k + 1 + ldb + ptrb] + -mult * b[k + ldb + ptrb];
					}
					else
					{
						// Here both entries in column k are zero, so the matrix is singular.
						info = k;
						return;
					}
					// No fill-in occurs in this branch, so the slot is zeroed for its later role
					// as the second super-diagonal read by back substitution.
					c[k + ptrc] = 0.0;
				}
				else
				{
					// INTERCHANGE ROWS K AND K+1
					mult = d[k + ptrd] / c[k + ptrc];
					d[k + ptrd] = c[k + ptrc];
					t1 = d[k + 1 + ptrd];
					d[k + 1 + ptrd] = s[k + ptrs] - mult * t1;
					// The swap moves row k+1's super-diagonal entry two columns right of the
					// diagonal; c now stores that fill-in and s[k+1] the updated entry below it.
					c[k + ptrc] = s[k + 1 + ptrs];
					s[k + 1 + ptrs] = -mult * c[k + ptrc];
					s[k + ptrs] = t1;
					t1 = b[k + ldb + ptrb];
					b[k + ldb + ptrb] = b[k + 1 + ldb + ptrb];
					b[k + 1 + ldb + ptrb] = t1 - mult * b[k + 1 + ldb + ptrb];
				}
			}
			if (m > 1)
			{
				// The last step is kept apart because row m has no super-diagonal, so no fill-in
				// arises.
				k = m - 1;
				if (Math.Abs(d[k + ptrd]) >= Math.Abs(c[k + ptrc]))
				{
					// NO INTERCHANGE
					if (d[k + ptrd] != 0.0)
					{
						mult = c[k + ptrc] / d[k + ptrd];
						d[k + 1 + ptrd] = d[k + 1 + ptrd] + -mult * s[k + ptrs];
						b[k + 1 + ldb + ptrb] = b[k + 1 + ldb + ptrb] + -mult * b[k + ldb + ptrb];
					}
					else
					{
						info = k;
						return;
					}
				}
				else
				{
					// INTERCHANGE ROWS K AND K+1
					mult = d[k + ptrd] / c[k + ptrc];
					// Example with m=2, d=[1,4], c=[2], s=[3]: |1|<|2|, so the rows swap,
					// mult=0.5, d becomes [2,1] since 3-0.5*4=1, and s becomes [4], giving
					// [[2,4],[0,1]].
					d[k + ptrd] = c[k + ptrc];
					t1 = d[k + 1 + ptrd];
					d[k + 1 + ptrd] = s[k + ptrs] - mult * t1;
					s[k + ptrs] = t1;
					t1 = b[k + ldb + ptrb];
					b[k + ldb + ptrb] = b[k + 1 + ldb + ptrb];
					b[k + 1 + ldb + ptrb] = t1 - mult * b[k + 1 + ldb + ptrb];
				}
			}
			// The last pivot is never compared with a sub-diagonal entry, so it is tested on its
			// own.
			if (d[m + ptrd] == 0.0)
			{
				info = m;
				return;
			}
		}
		else
		{
			// MULTIPLE RIGHT-HAND SIDES
			for (k = 1; k <= m - 2; k++)
			{
				if (Math.Abs(d[k + ptrd]) >= Math.Abs(c[k + ptrc]))
				{
					// NO INTERCHANGE
					if (d[k + ptrd] != 0.0)
					{
						mult = c[k + ptrc] / d[k + ptrd];
						d[k + 1 + ptrd] = d[k + 1 + ptrd] + -mult * s[k + ptrs];
						for (i = 1; i <= nrhs; i++)
						{
							b[k + 1 + i * ldb + ptrb] = b[k + 1 + i * ldb + ptrb] + -mult * b[k + i * ldb + ptrb];
						}
					}
					else
					{
						info = k;
						return;
					}
					c[k + ptrc] = 0.0;
				}
				else
				{
					// INTERCHANGE ROWS K AND K+1
					mult = d[k + ptrd] / c[k + ptrc];
					d[k + ptrd] = c[k + ptrc];
					t1 = d[k + 1 + ptrd];
					d[k + 1 + ptrd] = s[k + ptrs] - mult * t1;
					c[k + ptrc] = s[k + 1 + ptrs];
					s[k + 1 + ptrs] = -mult * c[k + ptrc];
					s[k + ptrs] = t1;
					for (i = 1; i <= nrhs; i++)
					{
						t1 = b[k + i * ldb + ptrb];
						b[k + i * ldb + ptrb] = b[k + 1 + i * ldb + ptrb];
						b[k + 1 + i * ldb + ptrb] = t1 - mult * b[k + 1 + i * ldb + ptrb];
					}
				}
			}
			if (m > 1)
			{
				k = m - 1;
				if (Math.Abs(d[k + ptrd]) >= Math.Abs(c[k + ptrc]))
				{
					// NO INTERCHANGE
					if (d[k + ptrd] != 0.0)
					{
						mult = c[k + ptrc] / d[k + ptrd];
						d[k + 1 + ptrd] = d[k + 1 + ptrd] + -mult * s[k + ptrs];
						for (i = 1; i <= nrhs; i++)
						{
							b[k + 1 + i * ldb + ptrb] = b[k + 1 + i * ldb + ptrb] + -mult * b[k + i * ldb + ptrb];
						}
					}
					else
					{
						info = k;
						return;
					}
				}
				else
				{
					// INTERCHANGE ROWS K AND K+1
					mult = d[k + ptrd] / c[k + ptrc];
					d[k + ptrd] = c[k + ptrc];
					t1 = d[k + 1 + ptrd];
					d[k + 1 + ptrd] = s[k + ptrs] - mult * t1;
					s[k + ptrs] = t1;
					for (i = 1; i <= nrhs; i++)
					{
						t1 = b[k + i * ldb + ptrb];
						b[k + i * ldb + ptrb] = b[k + 1 + i * ldb + ptrb];
						b[k + 1 + i * ldb + ptrb] = t1 - mult * b[k + 1 + i * ldb + ptrb];
					}
				}
			}
			if (d[m + ptrd] == 0.0)
			{
				info = m;
				return;
			}
		}
		// Both branches run the same back substitution over columns 1 to nrhs. Rows m and m-1 come
		// first because the general formula also reads c[k] and the row two below.
		if (nrhs <= 2)
		{
			i = 1;
			for (; ; )
			{
				b[m + i * ldb + ptrb] = b[m + i * ldb + ptrb] / d[m + ptrd];
				if (m > 1)
				{
					b[m - 1 + i * ldb + ptrb] = (b[m - 1 + i * ldb + ptrb] - s[m - 1 + ptrs] * b[m + i * ldb + ptrb]) / d[m - 1 + ptrd];
				}
				ptrx = i * ldb + ptrb;
				k = m - 2;
				while (k >= 1)
				{
					// Computes x_k = (b_k - s_k*x_{k+1} - c_k*x_{k+2}) / d_k, with c holding the
					// second super-diagonal left by elimination.
					b[k + ptrx] = (b[k + ptrx] - s[k + ptrs] * b[k + 1 + ptrx] - c[k + ptrc] * b[k + 2 + ptrx]) / d[k + ptrd];
					k = k - 1;
				}
				if (i >= nrhs)
				{
					break;
				}
				i = i + 1;
			}
		}
		else
		{
			i = 1;
			for (; i <= nrhs; i++)
			{
				b[m + i * ldb + ptrb] = b[m + i * ldb + ptrb] / d[m + ptrd];
				if (m > 1)
				{
					b[m - 1 + i * ldb + ptrb] = (b[m - 1 + i * ldb + ptrb] - s[m - 1 + ptrs] * b[m + i * ldb + ptrb]) / d[m - 1 + ptrd];
				}
				ptrx = i * ldb + ptrb;
				k = m - 2;
				for (; k >= 1; k = k - 1)
				{
					b[k + ptrx] = (b[k + ptrx] - s[k + ptrs] * b[k + 1 + ptrx] - c[k + ptrc] * b[k + 2 + ptrx]) / d[k + ptrd];
				}
			}
		}
	}
}
