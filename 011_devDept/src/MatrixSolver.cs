/*
 * Checks the arguments for a blocked operation that combines matrix a and scalars tau with matrix
 * c, in column-major storage with one-based indices. It reports the optimal workspace in work and
 * hands a reduced problem to reducer or finalizer, depending on the mode flag. The parameterless
 * constructor builds its collaborators itself and passes one StringMatcher and one ErrorLog to
 * each component that takes them.
 */
using System;

internal sealed class MatrixSolver
{
	private StringMatcher matcher;
	private BufferPool2 buffers;
	private BandedKernelRunner reducer;
	private Finalizer finalizer;
	private ErrorLog errorLog;

	public MatrixSolver(StringMatcher matcher, BufferPool2 buffers, BandedKernelRunner reducer, Finalizer finalizer, ErrorLog errorLog)
	{
		this.matcher = matcher;
		this.buffers = buffers;
		this.reducer = reducer;
		this.finalizer = finalizer;
		this.errorLog = errorLog;
	}

	public MatrixSolver()
	{
		StringMatcher stringMatcher = new StringMatcher();
		ArrayPool pool = new ArrayPool();
		ErrorLog log;
		BufferPool2 bufferPool;
		Assembler2 assembler;
		ColumnSolver columnSolver;
		MatrixUpdater updater;
		TimerSource timer = new TimerSource();
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		log = new ErrorLog();
		bufferPool = new BufferPool2(pool, timer);
		Builder builder = new Builder(stringMatcher, log);
		GradientCalc gradient = new GradientCalc(stringMatcher, log);
		assembler = new Assembler2(stringMatcher, workspace, builder, gradient);
		MatrixMultiplier multiplier = new MatrixMultiplier(stringMatcher, log);
		TriangularSolver2 triangular = new TriangularSolver2(stringMatcher, log);
		columnSolver = new ColumnSolver(multiplier, triangular, stringMatcher);
		BandMatrixMultiplier band = new BandMatrixMultiplier(log);
		updater = new MatrixUpdater(multiplier, band, stringMatcher);
		DenseSolver dense = new DenseSolver(stringMatcher, updater, log);
		BandedKernelRunner blockReducer = new BandedKernelRunner(stringMatcher, bufferPool, assembler, columnSolver, dense, log);
		Balancer balancer = new Balancer(stringMatcher, updater, log);
		Finalizer last = new Finalizer(stringMatcher, bufferPool, assembler, columnSolver, balancer, log);
		matcher = stringMatcher;
		buffers = bufferPool;
		reducer = blockReducer;
		finalizer = last;
		errorLog = log;
	}

	public void ComputeTransform(string side, string mode, string trans, int rows, int cols, ref double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] c, int cOffset, int ldc, ref double[] work, int workOffset, int lwork, ref int info)
	{
		bool left = false;
		int order, blockSize;
		bool useFirst;
		int innerRows, innerCols, otherDim;
		bool query = false;
		useFirst = false;
		int rowShift = 0;
		int colShift = 0;
		int optimal, workBase, aBase, cBase;
		int innerInfo = 0;
		optimal = 0;
		innerRows = 0;
		blockSize = 0;
		innerCols = 0;
		order = 0;
		otherDim = 0;
		// Base offsets give one-based indexing: element (i, j) of a is a[i + j*lda + aBase], so
		// (1, 1) maps to aOffset, and c and work follow the same scheme.
		aBase = -1 - lda + aOffset;
		cBase = -1 - ldc + cOffset;
		workBase = -1 + workOffset;
		// Only the first character of each flag matters, and an empty flag throws here.
		side = side.Substring(0, 1);
		mode = mode.Substring(0, 1);
		trans = trans.Substring(0, 1);
		info = 0;
		left = matcher.IsSameInitial(side, StringResources.GetString(923160904));
		useFirst = matcher.IsSameInitial(mode, StringResources.GetString(923160912));
		// An lwork of -1 is a workspace query: the arguments are still checked and the optimal
		// size is written to work[workOffset], and then the method returns.
		query = lwork == -1;
		if (left)
		{
			order = rows;
			otherDim = cols;
		}
		else
		{
			order = cols;
			otherDim = rows;
		}
		// The first failed check sets its own negative code, which is logged as a positive value
		// before returning. A query skips only the lwork check.
		if (!left && !matcher.IsSameInitial(side, StringResources.GetString(923160765)))
		{
			info = -1;
		}
		else if (!useFirst && !matcher.IsSameInitial(mode, StringResources.GetString(923160904)))
		{
			info = -2;
		}
		else if (!matcher.IsSameInitial(trans, StringResources.GetString(923160896)) && !matcher.IsSameInitial(trans, StringResources.GetString(923160620)))
		{
			info = -3;
		}
		else if (rows < 0)
		{
			info = -4;
		}
		else if (cols < 0)
		{
			info = -5;
		}
		else if (lda < Math.Max(1, order))
		{
			info = -7;
		}
		else if (ldc < Math.Max(1, rows))
		{
			info = -10;
		}
		else if (lwork < Math.Max(1, otherDim) && !query)
		{
			info = -12;
		}
		if (info == 0)
		{
			if (useFirst)
			{
				if (left)
				{
					blockSize = buffers.ResolveParameter(1, StringResources.GetString(923159045), side + trans, rows - 1, cols, rows - 1, -1);
				}
				else
				{
					blockSize = buffers.ResolveParameter(1, StringResources.GetString(923159045), side + trans, rows, cols - 1, cols - 1, -1);
				}
			}
			else if (left)
			{
				blockSize = buffers.ResolveParameter(1, StringResources.GetString(923160348), side + trans, rows - 1, cols, rows - 1, -1);
			}
			else
			{
				blockSize = buffers.ResolveParameter(1, StringResources.GetString(923160348), side + trans, rows, cols - 1, cols - 1, -1);
			}
			// Example: left with rows 5 and cols 3 gives order 5 and otherDim 3. A block size of
			// 32 then gives an optimal workspace of 96, while 3 is the smallest lwork accepted.
			optimal = Math.Max(1, otherDim) * blockSize;
			work[1 + workBase] = optimal;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923158993), -info);
			return;
		}
		if (query)
		{
			return;
		}
		// An empty c or an order of 1 needs no kernel, and a workspace of 1 is reported.
		if (rows == 0 || cols == 0 || order == 1)
		{
			work[1 + workBase] = 1d;
			return;
		}
		// The kernel sees c one row smaller when left or one column smaller when right, with order
		// - 1 as its inner count.
		if (left)
		{
			innerRows = rows - 1;
			innerCols = cols;
		}
		else
		{
			innerRows = rows;
			innerCols = cols - 1;
		}
		// The reducer path starts a at (1, 2). The finalizer path starts a at (2, 1), and starts c
		// at (2, 1) when left or (1, 2) when right.
		if (useFirst)
		{
			reducer.RunBlockedKernel(side, trans, innerRows, innerCols, order - 1, ref a, 1 + 2 * lda + aBase, lda, tau, tauOffset, ref c, cOffset, ldc, ref work, workOffset, lwork, ref innerInfo);
		}
		else
		{
			if (left)
			{
				rowShift = 2;
				colShift = 1;
			}
			else
			{
				rowShift = 1;
				colShift = 2;
			}
			finalizer.ApplyFilter(side, trans, innerRows, innerCols, order - 1, ref a, 2 + lda + aBase, lda, tau, tauOffset, ref c, rowShift + colShift * ldc + cBase, ldc, ref work, workOffset, lwork, ref innerInfo);
		}
		// The optimal size is written again after the kernel, which was handed the same work
		// array.
		work[1 + workBase] = optimal;
	}
}
