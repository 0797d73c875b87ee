/*
 * Factors a general m-by-n column-major matrix in place as P·L·U with partial row pivoting, one
 * column at a time. Injected helpers do the pivot search, row swaps, scaling and the trailing
 * rank-one update. The parameterless constructor builds its own helpers, and the update helper
 * shares the same error log.
 */
using System;

internal sealed class BandedFactorizer
{
	private AdapterFactory adapter;

	private PivotFinder pivotFinder;

	private BandMatrixMultiplier multiplier;

	private MatrixColumnScaler scaler;

	private VectorSwapper swapper;

	private ErrorLog errorLog;

	public BandedFactorizer(AdapterFactory dgemv, PivotFinder idamax, BandMatrixMultiplier dger, MatrixColumnScaler dscal, VectorSwapper dswap, ErrorLog xerbla)
	{
		adapter = dgemv;
		pivotFinder = idamax;
		multiplier = dger;
		scaler = dscal;
		swapper = dswap;
		errorLog = xerbla;
	}

	public BandedFactorizer()
	{
		StringMatcher matcher = new StringMatcher();
		Context context = new Context();
		PivotFinder finder = new PivotFinder();
		ErrorLog log = new ErrorLog();
		MatrixColumnScaler columnScaler = new MatrixColumnScaler();
		VectorSwapper vectorSwapper = new VectorSwapper();
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader arrayReader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
		AdapterFactory adapterFactory = new AdapterFactory(matcher, pipeline);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		adapter = adapterFactory;
		pivotFinder = finder;
		multiplier = bandMultiplier;
		scaler = columnScaler;
		swapper = vectorSwapper;
		errorLog = log;
	}

	public void FactorLu(int m, int n, ref double[] a, int aOffset, int lda, ref int[] ipiv, int ipivOffset, ref int info)
	{
		double safeMin = 0.0;
		int i = 0;
		int j = 0;
		int columnStart = 0;
		int pivot = 0;
		// These shifts let the loops use 1-based (row, column) indices: element (i, j) sits at a[i
		// + j*lda + aShift], so (1, 1) maps to aOffset.
		int aShift = -1 - lda + aOffset;
		int ipivShift = -1 + ipivOffset;
		info = 0;
		if (m < 0)
		{
			info = -1;
		}
		else if (n < 0)
		{
			info = -2;
		}
		else if (lda < Math.Max(1, m))
		{
			info = -4;
		}
		// A bad argument is reported by its position (info -4 reports argument 4), and a and ipiv
		// are left untouched.
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.Resolve(923159972), -info);
			return;
		}
		if (m == 0 || n == 0)
		{
			return;
		}
		safeMin = adapter.GetParameter(StringResources.Resolve(923160720));
		for (j = 1; j <= Math.Min(m, n); j++)
		{
			pivot = j - 1 + pivotFinder.FindPivotIndex(m - j + 1, a, j + j * lda + aShift, 1);
			// Pivots are stored as 1-based row numbers.
			ipiv[j + ipivShift] = pivot;
			if (a[pivot + j * lda + aShift] != 0.0)
			{
				if (pivot != j)
				{
					// Whole rows are swapped across all n columns, starting at column 1, so L
					// entries already computed move with the pivot row.
					swapper.SwapVectors(n, ref a, j + lda + aShift, lda, ref a, pivot + lda + aShift, lda);
				}
				if (j < m)
				{
					// Below the safe minimum the column is divided element by element, which
					// avoids forming a reciprocal that could overflow.
					if (Math.Abs(a[j + j * lda + aShift]) >= safeMin)
					{
						scaler.ScaleColumns(m - j, 1.0 / a[j + j * lda + aShift], ref a, j + 1 + j * lda + aShift, 1);
					}
					else
					{
						columnStart = j * lda + aShift;
						for (i = 1; i <= m - j; i++)
						{
							a[j + i + columnStart] /= a[j + j * lda + aShift];
						}
					}
				}
			}
			else if (info == 0)
			{
				info = j;
			}
			if (j < Math.Min(m, n))
			{
				multiplier.AccumulateBandProduct(m - j, n - j, -1.0, a, j + 1 + j * lda + aShift, 1, a, j + (j + 1) * lda + aShift, lda, ref a, j + 1 + (j + 1) * lda + aShift, lda);
			}
		}
	}
}
