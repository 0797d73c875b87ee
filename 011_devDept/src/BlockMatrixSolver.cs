using devDept.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
internal sealed class BlockMatrixSolver
{
	private WriterService writer;

	private ReaderService reader;

	private ReflectorSweep sweep;

	private ErrorLog errorLog;

	private BufferPool2 bufferPool;

	public BlockMatrixSolver(WriterService writer, ReaderService reader, ReflectorSweep sweep, ErrorLog errorLog, BufferPool2 bufferPool)
	{
		this.writer = writer;
		this.reader = reader;
		this.sweep = sweep;
		this.errorLog = errorLog;
		this.bufferPool = bufferPool;
	}

	/// <summary>
	/// Builds the full dependency graph. One StringMatcher and one ErrorLog are shared by every
	/// service. The same MatrixMultiplier goes to both the reader and the dispatcher, and the same
	/// WorkspaceBuffer to both the writer and the dispatcher.
	/// </summary>
	public BlockMatrixSolver()
	{
		StringMatcher matcher = new StringMatcher();
		ErrorLog log;
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		log = new ErrorLog();
		Context context = new Context();
		MatrixMultiplier multiplier;
		MagnitudeCalculator magnitude = new MagnitudeCalculator();
		VectorMath4 vectorMath = new VectorMath4();
		MatrixColumnScaler columnScaler = new MatrixColumnScaler();
		Buffer3 buffer = new Buffer3();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timerSource = new TimerSource();
		Builder builder = new Builder(matcher, log);
		GradientCalc gradient = new GradientCalc(matcher, log);
		WriterService writerService = new WriterService(matcher, workspace, builder, gradient, log);
		multiplier = new MatrixMultiplier(matcher, log);
		TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, log);
		ReaderService readerService = new ReaderService(multiplier, triangularSolver, log, matcher);
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader arrayReader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
		Dispatcher2 dispatcher2 = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitude, vectorMath, columnScaler);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		Dispatcher dispatcher = new Dispatcher(buffer, workspace, multiplier, bandMultiplier, matcher);
		ReflectorSweep reflectorSweep = new ReflectorSweep(dispatcher2, dispatcher);
		BufferPool2 pool = new BufferPool2(arrayPool, timerSource);
		this.writer = writerService;
		this.reader = readerService;
		this.sweep = reflectorSweep;
		this.errorLog = log;
		this.bufferPool = pool;
	}

	/// <summary>
	/// Processes the rows-by-columns matrix (rows &lt;= columns) in place, in blocks of rows, and
	/// writes one tau value per row. Indices inside are 1-based. Passing workLength == -1 only
	/// stores the optimal workspace size in work[workOffset] and returns.
	/// </summary>
	public void ComputeBlocks(int rows, int columns, ref double[] matrix, int matrixOffset, int leadingDim, ref double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info)
	{
		int f2 = 0;

		int num = 0;

		int whileLoopStart = 0;

		int constant = 0;

		int blockSize = 0;

		int minBlockSize = 0;

		int crossover = 0;

		int ldwork = 0;

		int count = 0;

		int next = 0;

		int num2 = 0;

		int tempMax = 0;

		// Folds the 1-based row and column shift into one base, so element (i, j) is at i +
		// j*leadingDim + num3 = matrixOffset + (i-1) + (j-1)*leadingDim. num4 and num5 do the same
		// for tau and work.
		int num3 = -1 - leadingDim + matrixOffset;

		int num4 = -1 + tauOffset;

		int num5 = -1 + workOffset;

		info = 0;

		// workLength == -1 marks a size query. It skips the -7 check and returns once the optimum
		// is stored.
		bool flag = workLength == -1;

		// Only the first failing check is kept. info holds the negated argument position: -1 rows,
		// -2 columns, -4 leadingDim, -7 workLength.
		if (rows < 0)
		{
			info = -1;
		}
		else if (columns < rows)
		{
			info = -2;
		}
		else if (leadingDim < Math.Max(1, rows))
		{
			info = -4;
		}

		if (info == 0)
		{
			// Empty or square input uses no blocks, so the optimal workspace is reported as 1.
			if (rows == 0 || rows == columns)
			{
				constant = 1;
			}
			else
			{
				// Spec 1 asks for the tuned block size. On the branch above blockSize stays 0.
				blockSize = bufferPool.ResolveParameter(1, StringResources.GetString(923160226), StringResources.GetString(923160859), rows, columns, -1, -1);

				// One rows-long column per block row, e.g. rows = 100 and blockSize = 32 give
				// 3200.
				constant = rows * blockSize;
			}

			// Stored before the size check so a size query receives it. It is stored again at the
			// end because the blocked steps use work as scratch.
			work[1 + num5] = constant;

			if (workLength < Math.Max(1, rows) && !flag && rows != columns)
			{
				info = -7;
			}
		}

		if (info != 0)
		{
			// Reports the positive argument position. info stays negative for the caller.
			errorLog.ReportIllegalValue(StringResources.GetString(923158655), -info);

			return;
		}

		if (flag)
		{
			return;
		}

		if (rows == 0)
		{
			return;
		}

		// With rows == columns there are no trailing columns to eliminate. Every tau entry is
		// zeroed and the matrix is left untouched.
		if (rows == columns)
		{
			tempMax = 1;

			for (; tempMax <= columns; tempMax++)
			{
				tau[tempMax + num4] = 0.0;
			}

			return;
		}

		// Defaults are a minimum block of 2, a crossover of 1 and num2 of rows workspace entries.
		minBlockSize = 2;

		crossover = 1;

		num2 = rows;

		// Blocking is tried only when the tuned block is at least 2 and smaller than rows. Spec 3
		// gives the crossover, clamped to at least 0.
		if (blockSize > 1 && blockSize < rows)
		{
			crossover = Math.Max(0, bufferPool.ResolveParameter(3, StringResources.GetString(923160226), StringResources.GetString(923160859), rows, columns, -1, -1));

			if (crossover < rows)
			{
				ldwork = rows;

				num2 = ldwork * blockSize;

				// Too little workspace shrinks the block to what fits, e.g. workLength = 1000 with
				// ldwork = 100 gives blockSize 10. Spec 2 then sets the smallest block still used,
				// at least 2.
				if (workLength < num2)
				{
					blockSize = workLength / ldwork;

					minBlockSize = Math.Max(2, bufferPool.ResolveParameter(2, StringResources.GetString(923160226), StringResources.GetString(923160859), rows, columns, -1, -1));
				}
			}
		}

		// If any of these fails, all rows go through the single unblocked sweep below.
		if (blockSize >= minBlockSize && blockSize < rows && crossover < rows)
		{
			// First column after the leading rows-by-rows part, where the columns - rows trailing
			// columns start.
			next = Math.Min(rows + 1, columns);

			// Blocks run from the bottom rows upward, and whatever sits above the last block is
			// left for the unblocked pass. Example: rows = 100, crossover = 10, blockSize = 32
			// give num = 64, whileLoopStart = 96 and a first tempMax of 69. Blocks then start at
			// rows 69, 37 and 5.
			num = (rows - crossover - 1) / blockSize * blockSize;

			whileLoopStart = Math.Min(rows, num + blockSize);

			tempMax = rows - whileLoopStart + num + 1;

			// The step is -blockSize and blockSize >= 2 here, so only the >= test applies.
			while (-blockSize >= 0 ? tempMax <= rows - whileLoopStart + 1 : tempMax >= rows - whileLoopStart + 1)
			{
				// The bottom block can be short, e.g. with crossover = 0 on 100 rows the first
				// block starts at 97 and has 4 rows.
				f2 = Math.Min(rows - tempMax + 1, blockSize);

				// Reduces this block's rows first, because the tau values it writes feed the
				// factor built next.
				sweep.Sweep(f2, columns - tempMax + 1, columns - rows, ref matrix, (tempMax + tempMax * leadingDim) + num3, leadingDim, ref tau, tempMax + num4, ref work, workOffset);

				// Rows 1..tempMax-1 above the block must receive this block's transformation
				// before later iterations reduce them. The top block has no rows above it.
				if (tempMax > 1)
				{
					// The factor goes into work at workOffset with leading dimension ldwork. The
					// update below reads it there and uses work from position f2 + 1 on as
					// scratch.
					reader.FormTriangularFactor(StringResources.GetString(923160085), StringResources.GetString(923160375), columns - rows, f2, matrix, (tempMax + next * leadingDim) + num3, leadingDim, tau, tempMax + num4, ref work, workOffset, ldwork);

					writer.ApplyBlockReflector(StringResources.GetString(923160509), StringResources.GetString(923160699), StringResources.GetString(923160085), StringResources.GetString(923160375), tempMax - 1, columns - tempMax + 1, f2, columns - rows, matrix, (tempMax + next * leadingDim) + num3, leadingDim, work, workOffset, ldwork, ref matrix, 1 + (tempMax * leadingDim) + num3, leadingDim, ref work, f2 + 1 + num5, ldwork);
				}

				tempMax += -blockSize;
			}

			// Number of top rows no block covered: 4 in the first example above and 0 with
			// crossover = 0.
			count = tempMax + blockSize - 1;
		}
		else
		{
			count = rows;
		}

		// The leftover top rows take one unblocked sweep over the full column range. When blocking
		// was skipped, that is all rows.
		if (count > 0)
		{
			sweep.Sweep(count, columns, columns - rows, ref matrix, matrixOffset, leadingDim, ref tau, tauOffset, ref work, workOffset);
		}

		// Restores the optimal size, which the blocked steps may have overwritten.
		work[1 + num5] = constant;
	}
}
