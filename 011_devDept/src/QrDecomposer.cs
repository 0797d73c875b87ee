/*
 * Holds the three routines that ApplyQ uses, either injected or wired by the default constructor
 * around one shared ErrorLog and StringMatcher. ApplyQ checks its sizes, then fills Q from the
 * last reflector back to the first.
 */
using System;

internal sealed class QrDecomposer
{
	private MatrixUpdater updater;

	private MatrixColumnScaler columnScaler;

	private ErrorLog errorLog;

	public QrDecomposer(MatrixUpdater dgemmRoutine, MatrixColumnScaler dlarfgRoutine, ErrorLog xerblaRoutine)
	{
		updater = dgemmRoutine;
		columnScaler = dlarfgRoutine;
		errorLog = xerblaRoutine;
	}

	public QrDecomposer()
	{
		StringMatcher matcher = new StringMatcher();
		ErrorLog log = new ErrorLog();
		MatrixColumnScaler scaler = new MatrixColumnScaler();
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		MatrixUpdater matrixUpdater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
		updater = matrixUpdater;
		columnScaler = scaler;
		errorLog = log;
	}

	/// <summary>
	/// Builds the explicit M×N matrix Q with orthonormal columns from K reflectors stored in A and
	/// Tau, in the style of LAPACK dorg2r. Indices are 1-based through aOffset and tauOffset.
	/// </summary>
	public void ApplyQ(int M, int N, int K, ref double[] A, int IOffA, int JOffA, double[] Tau, int ITau, ref double[] Work, int WorkOffset, ref int Info)
	{
		int row = 0;
		int i = 0;
		int j = 0;
		int i2 = 0;
		// aOffset and tauOffset shift 1-based column-major indices onto the array offsets.
		int aOffset = -1 - JOffA + IOffA;
		int tauOffset = -1 + ITau;
		// Error codes follow the argument order: -1 for M, -2 for N outside 0..M, -3 for K outside
		// 0..N, -5 for a leading dimension JOffA below max(1, M). The log receives the code as a
		// positive position.
		Info = 0;
		if (M < 0)
		{
			Info = -1;
		}
		else if (N < 0 || N > M)
		{
			Info = -2;
		}
		else if (K < 0 || K > N)
		{
			Info = -3;
		}
		else if (JOffA < Math.Max(1, M))
		{
			Info = -5;
		}

		if (Info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159136), -Info);
			return;
		}

		if (N <= 0)
		{
			return;
		}

		// Columns past K belong to no reflector, so they start as unit columns.
		j = K + 1;
		while (j <= N)
		{
			i2 = j * JOffA + aOffset;
			row = 1;
			while (row <= M)
			{
				A[row + i2] = 0.0;
				row++;
			}

			A[j + j * JOffA + aOffset] = 1.0;
			j++;
		}

		// Going back from reflector K, each reflector is applied to the already formed columns to
		// its right.
		i = K;
		while (i >= 1)
		{
			if (i < N)
			{
				// The reflector's leading entry is implicitly 1, so A is set to 1 at that spot
				// before use and overwritten afterwards.
				A[i + i * JOffA + aOffset] = 1.0;
				updater.ApplyUpdate(StringResources.GetString(923160654), M - i + 1, N - i, A, i + i * JOffA + aOffset, 1, Tau[i + tauOffset], ref A, i + (i + 1) * JOffA + aOffset, JOffA, ref Work, WorkOffset);
			}

			if (i < M)
			{
				// Column i becomes −tau times the reflector below the diagonal, 1 − tau on it, and
				// zero above it, which is H(i) applied to the unit column.
				columnScaler.ScaleColumns(M - i, 0.0 - Tau[i + tauOffset], ref A, i + 1 + i * JOffA + aOffset, 1);
			}

			A[i + i * JOffA + aOffset] = 1.0 - Tau[i + tauOffset];
			j = i * JOffA + aOffset;
			row = 1;
			while (row <= i - 1)
			{
				A[row + j] = 0.0;
				row++;
			}

			i--;
		}
	}
}
