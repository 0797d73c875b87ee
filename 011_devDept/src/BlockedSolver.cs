/*
 * Drives a blocked factorization over a one-based, column-major array. After checking arguments
 * and answering workspace queries, it takes row panels of the leading min(rows, columns) rows from
 * the bottom upward. Each panel is factored with core.Factor, and when rows lie above it, a block
 * built by columnSolver is applied to those rows by assembler. Whatever is left at the top left is
 * then factored in one unblocked call. Block size, crossover point and minimum block size come
 * from bufferPool.ResolveParameter with selectors 1, 3 and 2, and work[workOffset] receives the
 * optimal size first and the used size at the end.
 */
using System;

internal sealed class BlockedSolver
{
	private BlockSolverCore core;

	private Assembler2 assembler;

	private ColumnSolver columnSolver;

	private ErrorLog errorLog;

	private BufferPool2 bufferPool;

	public BlockedSolver(BlockSolverCore core, Assembler2 assembler, ColumnSolver columnSolver, ErrorLog errorLog, BufferPool2 bufferPool)
	{
		this.core = core;
		this.assembler = assembler;
		this.columnSolver = columnSolver;
		this.errorLog = errorLog;
		this.bufferPool = bufferPool;
	}

	/// <summary>
	/// Builds the whole helper graph itself: one StringMatcher, ErrorLog and Context instance are
	/// shared by every helper that takes one, and that same ErrorLog is the one this solver reports
	/// to.
	/// </summary>
	public BlockedSolver()
	{
		StringMatcher matcher = new StringMatcher();
		ErrorLog log = new ErrorLog();
		Context context = new Context();
		MagnitudeCalculator magnitude = new MagnitudeCalculator();
		VectorMath4 vectorMath = new VectorMath4();
		MatrixColumnScaler scaler = new MatrixColumnScaler();
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timer = new TimerSource();
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
		MachineParameters machine = new MachineParameters(context);
		ArrayReader reader = new ArrayReader(context);
		LevelEstimator estimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machine, reader, estimator);
		Dispatcher2 dispatcher = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitude, vectorMath, scaler);
		BlockSolverCore solverCore = new BlockSolverCore(updater, dispatcher, log);
		Builder builder = new Builder(matcher, log);
		GradientCalc gradient = new GradientCalc(matcher, log);
		Assembler2 assembler2 = new Assembler2(matcher, workspace, builder, gradient);
		TriangularSolver2 triangular = new TriangularSolver2(matcher, log);
		ColumnSolver solver = new ColumnSolver(multiplier, triangular, matcher);
		BufferPool2 pool = new BufferPool2(arrayPool, timer);
		core = solverCore;
		assembler = assembler2;
		columnSolver = solver;
		errorLog = log;
		bufferPool = pool;
	}

	/// <summary>
	/// On return, info is 0 on success or -k when argument k is invalid (1 rows, 2 columns, 4
	/// leadingDimension, 7 workLength). A workLength of -1 asks only for the workspace size.
	/// </summary>
	public void ComputeBlockedUpdate(int rows, int columns, ref double[] matrix, int matrixOffset, int leadingDimension, ref double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info)
	{
		bool isQuery = false;
		int blockSize = 0;
		int lastBlockStart = 0;
		int blockStart = 0;
		int minDimension = 0;
		int workRows = 0;
		int blockedCount = 0;
		int blockWidth = 0;
		int optimalWork = 0;
		int crossover = 0;
		int innerInfo = 0;
		int remainingRows = 0;
		int remainingColumns = 0;
		// The shifts turn one-based indices into array positions: element (i, j) is matrix[i +
		// j*leadingDimension + matrixShift], which equals matrix[matrixOffset + (i-1) +
		// (j-1)*leadingDimension]; for example, with offset 0 and leadingDimension 5, element (2,
		// 3) maps to 11.
		int matrixShift = -1 - leadingDimension + matrixOffset;
		int tauShift = -1 + tauOffset;
		int workShift = -1 + workOffset;
		info = 0;
		isQuery = workLength == -1;
		if (rows < 0)
		{
			info = -1;
		}
		else if (columns < 0)
		{
			info = -2;
		}
		else if (leadingDimension < Math.Max(1, rows))
		{
			info = -4;
		}
		if (info == 0)
		{
			minDimension = Math.Min(rows, columns);
			// The optimal workspace is rows times the block size. blockSize is assigned inside
			// this expression, so it stays 0 when either dimension is 0, and the answer is then 1.
			optimalWork = ((minDimension == 0) ? 1 : (rows * (blockSize = bufferPool.ResolveParameter(1, StringResources.GetString(923160226), StringResources.GetString(923160859), rows, columns, -1, -1))));
			work[1 + workShift] = optimalWork;
			if (workLength < Math.Max(1, rows) && !isQuery)
			{
				info = -7;
			}
		}
		// Invalid arguments are reported with the positive argument position, and nothing is
		// computed.
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923160226), -info);
		}
		else
		{
			if (isQuery)
			{
				return;
			}
			if (minDimension == 0)
			{
				return;
			}
			int minBlockSize = 2;
			crossover = 1;
			int workspaceSize = rows;
			// Blocking is considered only when the block size is above 1 and below minDimension;
			// otherwise the whole matrix goes to the unblocked call with a workspace of rows.
			if (blockSize > 1 && blockSize < minDimension)
			{
				crossover = Math.Max(0, bufferPool.ResolveParameter(3, StringResources.GetString(923160226), StringResources.GetString(923160859), rows, columns, -1, -1));
				if (crossover < minDimension)
				{
					workRows = rows;
					workspaceSize = workRows * blockSize;
					// If workLength cannot hold rows*blockSize, the block shrinks to what fits,
					// and a minimum block size from selector 2 (at least 2) decides below whether
					// blocking is still used; for example, rows 100, blockSize 32 and workLength
					// 1000 give blockSize 10.
					if (workLength < workspaceSize)
					{
						blockSize = workLength / workRows;
						minBlockSize = Math.Max(2, bufferPool.ResolveParameter(2, StringResources.GetString(923160226), StringResources.GetString(923160859), rows, columns, -1, -1));
					}
				}
			}
			if (blockSize >= minBlockSize && blockSize < minDimension && crossover < minDimension)
			{
				// Example: minDimension 10, crossover 2 and blockSize 3 give lastBlockStart
				// (7/3)*3 = 6, blockedCount 9 and blockStart 8, so panels start at 8, 5 and 2, and
				// the loop stops at -1.
				lastBlockStart = (minDimension - crossover - 1) / blockSize * blockSize;
				blockedCount = Math.Min(minDimension, lastBlockStart + blockSize);
				blockStart = minDimension - blockedCount + lastBlockStart + 1;
				// blockSize is at least 2 here, so the step -blockSize is negative and the ternary
				// always takes the count-down comparison.
				while ((-blockSize >= 0) ? (blockStart <= minDimension - blockedCount + 1) : (blockStart >= minDimension - blockedCount + 1))
				{
					// Only the bottom panel can be narrower than blockSize, when fewer rows remain
					// from blockStart to minDimension.
					blockWidth = Math.Min(minDimension - blockStart + 1, blockSize);
					// Factors a blockWidth-row panel that starts at row rows - minDimension +
					// blockStart, column 1, and spans columns - minDimension + blockStart +
					// blockWidth - 1 columns; its tau values start at blockStart.
					core.Factor(blockWidth, columns - minDimension + blockStart + blockWidth - 1, ref matrix, rows - minDimension + blockStart + leadingDimension + matrixShift, leadingDimension, ref tau, blockStart + tauShift, ref work, workOffset, ref innerInfo);
					// Rows above the panel exist only when its first row is past row 1, so the
					// topmost panel skips the update.
					if (rows - minDimension + blockStart > 1)
					{
						// columnSolver gets the panel and its tau slice together with work at
						// workOffset and leading dimension workRows. ApplyPanelUpdate then reads
						// work from that same place to update the rows - minDimension + blockStart
						// - 1 rows above the panel in place, with work from workOffset +
						// blockWidth onward as further space.
						columnSolver.SolveTriangular(StringResources.GetString(923160085), StringResources.GetString(923160375), columns - minDimension + blockStart + blockWidth - 1, blockWidth, ref matrix, rows - minDimension + blockStart + leadingDimension + matrixShift, leadingDimension, tau, blockStart + tauShift, ref work, workOffset, workRows);
						assembler.ApplyPanelUpdate(StringResources.GetString(923160509), StringResources.GetString(923160699), StringResources.GetString(923160085), StringResources.GetString(923160375), rows - minDimension + blockStart - 1, columns - minDimension + blockStart + blockWidth - 1, blockWidth, matrix, rows - minDimension + blockStart + leadingDimension + matrixShift, leadingDimension, work, workOffset, workRows, ref matrix, matrixOffset, leadingDimension, ref work, blockWidth + 1 + workShift, workRows);
					}
					blockStart += -blockSize;
				}
				// After the loop, blockStart is one step past the last panel (-1 in the example
				// above), so with rows 10 and columns 12 the unblocked call gets 1 row and 3
				// columns at the top left.
				remainingRows = rows - minDimension + blockStart + blockSize - 1;
				remainingColumns = columns - minDimension + blockStart + blockSize - 1;
			}
			else
			{
				remainingRows = rows;
				remainingColumns = columns;
			}
			if (remainingRows > 0 && remainingColumns > 0)
			{
				core.Factor(remainingRows, remainingColumns, ref matrix, matrixOffset, leadingDimension, ref tau, tauOffset, ref work, workOffset, ref innerInfo);
			}
			// Reports the workspace the blocked path asked for, rows * blockSize computed before
			// any shrink, or rows if blocking was not set up.
			work[1 + workShift] = workspaceSize;
		}
	}
}
