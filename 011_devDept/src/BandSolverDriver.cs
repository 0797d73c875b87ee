/*
 * Checks arguments, then overwrites a 1-based column-major array with a matrix generated from
 * stored vector data, in one of two modes chosen by the first character of vect. The first failing
 * argument sets info to minus its position, and the error log reports it. A work query only stores
 * the optimal workspace size. Otherwise the array goes whole to a blocked routine, or is first
 * shifted by one column or row and passed on as its trailing block.
 */
using System;

internal sealed class BandSolverDriver
{
	private StringMatcher matcher;
	private BufferPool2 bufferPool;
	private SolverPipeline pipeline;
	private OrderingOptions ordering;
	private ErrorLog errorLog;

	public BandSolverDriver(StringMatcher matcher, BufferPool2 bufferPool, SolverPipeline pipeline, OrderingOptions ordering, ErrorLog errorLog)
	{
		this.matcher = matcher;
		this.bufferPool = bufferPool;
		this.pipeline = pipeline;
		this.ordering = ordering;
		this.errorLog = errorLog;
	}

	/// <summary>
	/// Builds the whole component graph itself. One matcher, error log and buffer pool instance are
	/// reused wherever those types are needed. The assembler and column solver are shared by the
	/// pipeline and ordering paths, and one updater feeds both the update stage and the QR
	/// decomposer.
	/// </summary>
	public BandSolverDriver()
	{
		StringMatcher stringMatcher = new StringMatcher();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timer = new TimerSource();
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		ErrorLog log = new ErrorLog();
		MatrixColumnScaler scaler = new MatrixColumnScaler();
		BufferPool2 pool = new BufferPool2(arrayPool, timer);
		Builder builder = new Builder(stringMatcher, log);
		GradientCalc gradient = new GradientCalc(stringMatcher, log);
		Assembler2 assembler = new Assembler2(stringMatcher, workspace, builder, gradient);
		MatrixMultiplier multiplier = new MatrixMultiplier(stringMatcher, log);
		TriangularSolver2 triangularSolver = new TriangularSolver2(stringMatcher, log);
		ColumnSolver columnSolver = new ColumnSolver(multiplier, triangularSolver, stringMatcher);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, stringMatcher);
		TriangularInverter2 updateStage = new TriangularInverter2(updater, scaler, log);
		SolverPipeline solverPipeline = new SolverPipeline(assembler, columnSolver, updateStage, log, pool);
		QrDecomposer qrDecomposer = new QrDecomposer(updater, scaler, log);
		OrderingOptions orderingOptions = new OrderingOptions(assembler, columnSolver, qrDecomposer, log, pool);

		matcher = stringMatcher;
		bufferPool = pool;
		pipeline = solverPipeline;
		ordering = orderingOptions;
		errorLog = log;
	}

	public void FactorBandedMatrix(string vect, int m, int n, int k, ref double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] work, int workOffset, int lwork, ref int info)
	{
		int innerInfo = 0;
		int optimalWork = 0;
		// aShift makes a[row + column * lda + aShift] the 1-based element (row, column). For
		// example, (1,1) lands at aOffset. Likewise, work[1 + workShift] is work[workOffset].
		int aShift = -1 - lda + aOffset;
		int workShift = -1 + workOffset;
		int row, column, columnOffset, previousOffset;

		// vect must hold at least one character, since only the first one is kept and compared.
		vect = vect.Substring(0, 1);
		info = 0;
		bool wantQ = matcher.IsSameInitial(vect, StringResources.GetString(923160234));
		int minDimension = Math.Min(m, n);
		bool workQuery = lwork == -1;

		if (!wantQ && !matcher.IsSameInitial(vect, StringResources.GetString(923160888)))
		{
			info = -1;
		}
		else if (m < 0)
		{
			info = -2;
		}
		else if (n < 0 || (wantQ && (n > m || n < Math.Min(m, k)) || !wantQ && (m > n || m < Math.Min(n, k))))
		{
			info = -3;
		}
		else if (k < 0)
		{
			info = -4;
		}
		else if (lda < Math.Max(1, m))
		{
			info = -6;
		}
		else if (lwork < Math.Max(1, minDimension) && !workQuery)
		{
			info = -9;
		}

		if (info == 0)
		{
			int blockSize;
			if (wantQ)
			{
				blockSize = bufferPool.ResolveParameter(1, StringResources.GetString(923160070), StringResources.GetString(923160859), m, n, k, -1);
			}
			else
			{
				blockSize = bufferPool.ResolveParameter(1, StringResources.GetString(923160037), StringResources.GetString(923160859), m, n, k, -1);
			}
			// The optimal workspace is max(1, min(m, n)) times the resolved block size. For
			// example, m = 100, n = 80 and block size 32 give 2560. It is stored whenever the
			// arguments pass, so a work query sees it before returning.
			optimalWork = Math.Max(1, minDimension) * blockSize;
			work[1 + workShift] = optimalWork;
		}

		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159985), -info);
			return;
		}

		if (workQuery)
		{
			return;
		}

		// With an empty matrix there is nothing to generate, so the minimal size 1 is reported
		// instead.
		if (m == 0 || n == 0)
		{
			work[1 + workShift] = 1d;
			return;
		}

		if (wantQ)
		{
			if (m >= k)
			{
				ordering.ApplyBlockedUpdate(m, n, k, ref a, aOffset, lda, tau, tauOffset, ref work, workOffset, lwork, ref innerInfo);
			}
			else
			{
				// Moves the stored vectors one column to the right, zeroing row 1 of each moved
				// column. Columns are walked from m down to 2 so each source column is read before
				// it is overwritten.
				for (column = m; column >= 2; column--)
				{
					a[1 + column * lda + aShift] = 0d;
					columnOffset = column * lda + aShift;
					previousOffset = (column - 1) * lda + aShift;
					for (row = column + 1; row <= m; row++)
					{
						a[row + columnOffset] = a[row + previousOffset];
					}
				}

				// Column 1 becomes the unit vector. Only the trailing (m-1)-by-(m-1) block,
				// addressed from element (2,2), is left for the blocked routine; with m = 1
				// nothing remains.
				a[1 + lda + aShift] = 1d;
				columnOffset = lda + aShift;
				for (row = 2; row <= m; row++)
				{
					a[row + columnOffset] = 0d;
				}

				if (m > 1)
				{
					ordering.ApplyBlockedUpdate(m - 1, m - 1, m - 1, ref a, 2 + 2 * lda + aShift, lda, tau, tauOffset, ref work, workOffset, lwork, ref innerInfo);
				}
			}
		}
		else if (k < n)
		{
			pipeline.RunBlockedUpdate(m, n, k, ref a, aOffset, lda, tau, tauOffset, ref work, workOffset, lwork, ref innerInfo);
		}
		else
		{
			// Mirror case for the other mode. Column 1 becomes the unit vector, and each later
			// column's entries move down one row. Rows are walked upward so nothing is overwritten
			// before it is copied, and row 1 is zeroed afterwards.
			a[1 + lda + aShift] = 1d;
			columnOffset = lda + aShift;
			for (row = 2; row <= n; row++)
			{
				a[row + columnOffset] = 0d;
			}

			for (column = 2; column <= n; column++)
			{
				columnOffset = column * lda + aShift;
				for (row = column - 1; row >= 2; row--)
				{
					a[row + columnOffset] = a[row - 1 + columnOffset];
				}
				a[1 + column * lda + aShift] = 0d;
			}

			if (n > 1)
			{
				pipeline.RunBlockedUpdate(n - 1, n - 1, n - 1, ref a, 2 + 2 * lda + aShift, lda, tau, tauOffset, ref work, workOffset, lwork, ref innerInfo);
			}
		}

		// The inner routines received the same work array, so the first slot is set back to the
		// optimal size at the end.
		work[1 + workShift] = optimalWork;
	}
}
