using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Geometry;
internal sealed class FinishStep
{
	private StringMatcher stringMatcher;
	private BufferPool2 parameterResolver;
	private Assembler2 panelAssembler;
	private ColumnSolver columnSolver;
	private TriangularSolverDriver solverDriver;
	private ErrorLog errorLog;
	private double[] workBuffer = new double[4160];
	public FinishStep(StringMatcher matcher, BufferPool2 resolver, Assembler2 assembler, ColumnSolver solver, TriangularSolverDriver driver, ErrorLog log)
	{
		stringMatcher = matcher;
		parameterResolver = resolver;
		panelAssembler = assembler;
		columnSolver = solver;
		solverDriver = driver;
		errorLog = log;
	}
	public FinishStep()
	{
		StringMatcher matcher = new StringMatcher();
		ArrayPool pool = new ArrayPool();
		TimerSource timer = new TimerSource();
		WorkspaceBuffer buffer = new WorkspaceBuffer();
		ErrorLog log = new ErrorLog();
		BufferPool2 resolver = new BufferPool2(pool, timer);
		Builder builder = new Builder(matcher, log);
		GradientCalc gradient = new GradientCalc(matcher, log);
		Assembler2 assembler = new Assembler2(matcher, buffer, builder, gradient);
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
		TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, log);
		ColumnSolver solver = new ColumnSolver(multiplier, triangularSolver, matcher);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
		TriangularSolverDriver driver = new TriangularSolverDriver(matcher, updater, log);
		stringMatcher = matcher;
		parameterResolver = resolver;
		panelAssembler = assembler;
		columnSolver = solver;
		solverDriver = driver;
		errorLog = log;
	}
	/// <summary>
	/// Applies the orthogonal factor stored as reflectors in a to c, one block at a time. A work
	/// length of -1 only writes the optimal size into work and returns. Error codes are the negated
	/// argument positions when the offset parameters are not counted.
	/// </summary>
	public void MultiplyBlocked(string side, string trans, int rows, int columns, int reflectors, ref double[] a, int aOffset, int lda, double[] tau, int tauOffset, ref double[] c, int cOffset, int ldc, ref double[] work, int workOffset, int workLength, ref int info)
	{
		int blockSize = 0;
		int optimalWork = 0;
		int rowCount = 0;
		int columnCount = 0;
		int orderQ, workRows;
		int unblockedInfo = 0;
		string transT = new string(' ', 1);
		int aBase = -1 - lda + aOffset;
		int tauBase = -1 + tauOffset;
		int workBase = -1 + workOffset;
		side = side.Substring(0, 1);
		trans = trans.Substring(0, 1);
		info = 0;
		bool left = stringMatcher.IsSameInitial(side, StringResources.GetString(923160904));
		bool noTrans = stringMatcher.IsSameInitial(trans, StringResources.GetString(923160896));
		bool workspaceQuery = workLength == -1;
		if (left)
		{
			orderQ = rows;
			workRows = Math.Max(1, columns);
		}
		else
		{
			orderQ = columns;
			workRows = Math.Max(1, rows);
		}
		if (!left && !stringMatcher.IsSameInitial(side, StringResources.GetString(923160765)))
		{
			info = -1;
		}
		else if (!noTrans && !stringMatcher.IsSameInitial(trans, StringResources.GetString(923160620)))
		{
			info = -2;
		}
		else if (rows < 0)
		{
			info = -3;
		}
		else if (columns < 0)
		{
			info = -4;
		}
		else if (reflectors < 0 || reflectors > orderQ)
		{
			info = -5;
		}
		else if (lda < Math.Max(1, reflectors))
		{
			info = -7;
		}
		else if (ldc < Math.Max(1, rows))
		{
			info = -10;
		}
		if (info == 0)
		{
			if (rows == 0 || columns == 0)
			{
				optimalWork = 1;
			}
			else
			{
				// The block is capped at 64 because workBuffer holds one 64-column triangular
				// factor with leading dimension 65 (65 * 64 = 4160).
				blockSize = Math.Min(64, parameterResolver.ResolveParameter(1, StringResources.GetString(923160213), side + trans, rows, columns, reflectors, -1));
				optimalWork = workRows * blockSize;
			}
			work[1 + workBase] = optimalWork;
			if (workLength < workRows && !workspaceQuery)
			{
				info = -12;
			}
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923160213), -info);
			return;
		}
		if (workspaceQuery)
		{
			return;
		}
		if (rows == 0 || columns == 0)
		{
			return;
		}
		int minBlock = 2;
		int ldWork = workRows;
		if (blockSize > 1 && blockSize < reflectors)
		{
			int requiredWork = workRows * blockSize;
			// If work is too small for the full block, the block shrinks to what fits. If it falls
			// below the minimum block size, the unblocked path is used.
			if (workLength < requiredWork)
			{
				blockSize = workLength / ldWork;
				minBlock = Math.Max(2, parameterResolver.ResolveParameter(2, StringResources.GetString(923160213), side + trans, rows, columns, reflectors, -1));
			}
		}
		if (blockSize < minBlock || blockSize >= reflectors)
		{
			solverDriver.SolveTriangularSystem(side, trans, rows, columns, reflectors, ref a, aOffset, lda, tau, tauOffset, ref c, cOffset, ldc, ref work, workOffset, ref unblockedInfo);
		}
		else
		{
			int firstBlock, lastBlock, step;
			if (left && !noTrans || !left & noTrans)
			{
				firstBlock = 1;
				lastBlock = reflectors;
				step = blockSize;
			}
			else
			{
				// Backward order starts at the last block boundary. For example, 150 reflectors
				// with a block of 64 run blocks at 129, 65 and 1, and the first block is 22 wide.
				firstBlock = (reflectors - 1) / blockSize * blockSize + 1;
				lastBlock = 1;
				step = -blockSize;
			}
			if (left)
			{
				columnCount = columns;
			}
			else
			{
				rowCount = rows;
			}
			// transT always holds the accepted trans letter that was not passed.
			if (noTrans)
			{
				MathUtil.SetMid(ref transT, StringResources.GetString(923160620));
			}
			else
			{
				MathUtil.SetMid(ref transT, StringResources.GetString(923160896));
			}
			int start = firstBlock;
			while (step >= 0 ? start <= lastBlock : start >= lastBlock)
			{
				int currentBlock = Math.Min(blockSize, reflectors - start + 1);
				columnSolver.SolveTriangular(StringResources.GetString(923160085), StringResources.GetString(923160375), orderQ - reflectors + start + currentBlock - 1, currentBlock, ref a, start + lda + aBase, lda, tau, start + tauBase, ref workBuffer, 0, 65);
				if (left)
				{
					// Each block only touches the leading rows (or columns) of c up to its last
					// reflector.
					rowCount = rows - reflectors + start + currentBlock - 1;
				}
				else
				{
					columnCount = columns - reflectors + start + currentBlock - 1;
				}
				panelAssembler.ApplyPanelUpdate(side, transT, StringResources.GetString(923160085), StringResources.GetString(923160375), rowCount, columnCount, currentBlock, a, start + lda + aBase, lda, workBuffer, 0, 65, ref c, cOffset, ldc, ref work, workOffset, ldWork);
				start += step;
			}
		}
		// The optimal size is written again because the blocked updates use work as scratch space.
		work[1 + workBase] = optimalWork;
	}
}
