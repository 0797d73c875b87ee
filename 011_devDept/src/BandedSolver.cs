/*
 * Rewrites a square matrix in place. It shifts the stored columns between low and high one column
 * to the right and turns the columns outside that range into identity columns. It then passes the
 * central block, with the tau values, to the ordering object's ApplyBlockedUpdate. FactorizeBlock
 * checks its arguments and answers a workspace-size query before it touches the matrix.
 */
using System;

internal sealed class BandedSolver
{
	private OrderingOptions ordering;

	private ErrorLog errorLog;

	private BufferPool2 bufferPool;

	public BandedSolver(OrderingOptions ordering, ErrorLog errorLog, BufferPool2 bufferPool)
	{
		this.ordering = ordering;
		this.errorLog = errorLog;
		this.bufferPool = bufferPool;
	}

	/// <summary>
	/// Creates its own collaborators. One StringMatcher and one ErrorLog are shared by the
	/// components built here, and the same log and pool are stored both inside the OrderingOptions
	/// and in this instance's fields.
	/// </summary>
	public BandedSolver()
	{
		ErrorLog log;
		StringMatcher matcher = new StringMatcher();
		BufferPool2 pool;
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		log = new ErrorLog();
		MatrixColumnScaler scaler = new MatrixColumnScaler();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timer = new TimerSource();
		Builder builder = new Builder(matcher, log);
		GradientCalc gradient = new GradientCalc(matcher, log);
		Assembler2 assembler = new Assembler2(matcher, workspace, builder, gradient);
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
		TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, log);
		ColumnSolver columnSolver = new ColumnSolver(multiplier, triangularSolver, matcher);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		QrDecomposer decomposer = new QrDecomposer(new MatrixUpdater(multiplier, bandMultiplier, matcher), scaler, log);
		pool = new BufferPool2(arrayPool, timer);
		OrderingOptions options = new OrderingOptions(assembler, columnSolver, decomposer, log, pool);
		this.ordering = options;
		this.errorLog = log;
		this.bufferPool = pool;
	}

	/// <summary>
	/// size is the matrix order. low and high are 1-based with 1 &lt;= low &lt;= max(1,size) and
	/// min(low,size) &lt;= high &lt;= size. Element (row, col) sits at matrixOffset + (row-1) +
	/// (col-1)*leadingDim; with leadingDim 4 and offset 0, element (2,3) is index 9. On a bad
	/// argument, info becomes minus that argument's position, and the position is reported to the
	/// error log.
	/// </summary>
	public void FactorizeBlock(int size, int low, int high, ref double[] matrix, int matrixOffset, int leadingDim, double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info)
	{
		int subInfo;
		int optimalWork = 0;
		int count;
		bool query = false;
		info = 0;
		// count is the order of the central block; for size 5, low 1 and high 5 it is 4.
		count = high - low;
		// A workLength of -1 is a size query: only the optimal workspace size is written to
		// work[workOffset], and the matrix is left unchanged.
		query = (workLength == -1);
		if (size < 0)
		{
			info = -1;
		}
		else if (low < 1 || low > Math.Max(1, size))
		{
			info = -2;
		}
		else if (high < Math.Min(low, size) || high > size)
		{
			info = -3;
		}
		else if (leadingDim < Math.Max(1, size))
		{
			info = -5;
		}
		else if (workLength < Math.Max(1, count) && !query)
		{
			info = -8;
		}
		if (info == 0)
		{
			// The optimal workspace is count (at least 1) times the block size resolved by the
			// buffer pool. It is stored before any matrix work, so a query receives it.
			int blockSize = this.bufferPool.ResolveParameter(1, StringResources.GetString(923160070), StringResources.GetString(923160859), count, count, count, -1);
			optimalWork = Math.Max(1, count) * blockSize;
			work[1 + (workOffset - 1)] = optimalWork;
		}
		if (info != 0)
		{
			this.errorLog.ReportIllegalValue(StringResources.GetString(923160471), -info);
			return;
		}
		if (query)
		{
			return;
		}
		if (size == 0)
		{
			work[1 + (workOffset - 1)] = 1.0;
			return;
		}
		// Columns are processed from high downward because each column copies from the column on
		// its left, which must still hold its original values when it is read.
		for (int col = high; col >= low + 1; col += -1)
		{
			int colStart = col * leadingDim + (-1 - leadingDim + matrixOffset);
			for (int row = 1; row <= col - 1; row++)
			{
				matrix[row + colStart] = 0.0;
			}
			colStart = col * leadingDim + (-1 - leadingDim + matrixOffset);
			int prevStart = (col - 1) * leadingDim + (-1 - leadingDim + matrixOffset);
			for (int row = col + 1; row <= high; row++)
			{
				matrix[row + colStart] = matrix[row + prevStart];
			}
			colStart = col * leadingDim + (-1 - leadingDim + matrixOffset);
			for (int row = high + 1; row <= size; row++)
			{
				matrix[row + colStart] = 0.0;
			}
		}
		// Columns 1..low here, and columns high+1..size in the next loop, become identity columns:
		// all zero except a 1 on the diagonal.
		for (int col = 1; col <= low; col++)
		{
			int colStart = col * leadingDim + (-1 - leadingDim + matrixOffset);
			for (int row = 1; row <= size; row++)
			{
				matrix[row + colStart] = 0.0;
			}
			matrix[col + col * leadingDim + (-1 - leadingDim + matrixOffset)] = 1.0;
		}
		for (int col = high + 1; col <= size; col++)
		{
			int colStart = col * leadingDim + (-1 - leadingDim + matrixOffset);
			for (int row = 1; row <= size; row++)
			{
				matrix[row + colStart] = 0.0;
			}
			matrix[col + col * leadingDim + (-1 - leadingDim + matrixOffset)] = 1.0;
		}
		if (count > 0)
		{
			subInfo = 0;
			// The block starts at element (low+1, low+1), and its tau values start at 1-based tau
			// index low.
			this.ordering.ApplyBlockedUpdate(count, count, count, ref matrix, low + 1 + (low + 1) * leadingDim + (-1 - leadingDim + matrixOffset), leadingDim, tau, low + (tauOffset - 1), ref work, workOffset, workLength, ref subInfo);
		}
		// The first work entry is set to the optimal size again after the update, so callers read
		// it after a successful call.
		work[1 + (workOffset - 1)] = optimalWork;
	}
}
