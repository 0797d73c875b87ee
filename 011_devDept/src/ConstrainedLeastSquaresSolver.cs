using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
internal sealed class ConstrainedLeastSquaresSolver
{
	private readonly Buffer3 buffer;

	private readonly WorkspaceBuffer workspace;

	private readonly MatrixMultiplier multiplier;

	private readonly SolverDriver solverDriver;

	private readonly Finalizer finalizer;

	private readonly FinishStep finishStep;

	private readonly TriangularSolver2 triangularSolver;

	private readonly BoundaryChecker boundaryChecker;

	private readonly ErrorLog errorLog;

	private readonly BufferPool2 bufferPool;

	public ConstrainedLeastSquaresSolver(Buffer3 buffer, WorkspaceBuffer workspace, MatrixMultiplier multiplier, SolverDriver solverDriver, Finalizer finalizer, FinishStep finishStep, TriangularSolver2 triangularSolver, BoundaryChecker boundaryChecker, ErrorLog errorLog, BufferPool2 bufferPool)
	{
		this.buffer = buffer;
		this.workspace = workspace;
		this.multiplier = multiplier;
		this.solverDriver = solverDriver;
		this.finalizer = finalizer;
		this.finishStep = finishStep;
		this.triangularSolver = triangularSolver;
		this.boundaryChecker = boundaryChecker;
		this.errorLog = errorLog;
		this.bufferPool = bufferPool;
	}

	public ConstrainedLeastSquaresSolver()
	{
		Buffer3 buffer3 = new Buffer3();
		WorkspaceBuffer workspaceBuffer = new WorkspaceBuffer();
		StringMatcher matcher = new StringMatcher();
		ErrorLog log = new ErrorLog();
		Context context = new Context();
		MagnitudeCalculator magnitude = new MagnitudeCalculator();
		VectorMath4 vectorMath = new VectorMath4();
		MatrixColumnScaler columnScaler = new MatrixColumnScaler();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timer = new TimerSource();
		MatrixMultiplier matrixMultiplier = new MatrixMultiplier(matcher, log);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		MatrixUpdater updater = new MatrixUpdater(matrixMultiplier, bandMultiplier, matcher);
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader arrayReader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
		Dispatcher2 dispatcher = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitude, vectorMath, columnScaler);
		DecompositionDriver decomposition = new DecompositionDriver(updater, dispatcher, log);
		Builder builder = new Builder(matcher, log);
		GradientCalc gradient = new GradientCalc(matcher, log);
		Assembler2 assembler = new Assembler2(matcher, workspaceBuffer, builder, gradient);
		TriangularSolver2 triangular = new TriangularSolver2(matcher, log);
		ColumnSolver columnSolver = new ColumnSolver(matrixMultiplier, triangular, matcher);
		BufferPool2 pool = new BufferPool2(arrayPool, timer);
		BandCalc bandCalc = new BandCalc(decomposition, assembler, columnSolver, log, pool);
		BlockedSolver blockedSolver = new BlockedSolver(new BlockSolverCore(updater, dispatcher, log), assembler, columnSolver, log, pool);
		TriangularSolverDriver triangularDriver = new TriangularSolverDriver(matcher, updater, log);
		FinishStep finish = new FinishStep(matcher, pool, assembler, columnSolver, triangularDriver, log);
		SolverDriver driver = new SolverDriver(bandCalc, blockedSolver, finish, log, pool);
		Balancer balancer = new Balancer(matcher, updater, log);
		Finalizer finalizerStep = new Finalizer(matcher, pool, assembler, columnSolver, balancer, log);
		SplitHelper splitHelper = new SplitHelper(matcher, log);
		BoundaryChecker checker = new BoundaryChecker(matcher, splitHelper, log);
		buffer = buffer3;
		workspace = workspaceBuffer;
		multiplier = matrixMultiplier;
		solverDriver = driver;
		finalizer = finalizerStep;
		finishStep = finish;
		triangularSolver = triangular;
		boundaryChecker = checker;
		errorLog = log;
		bufferPool = pool;
	}

	/// <summary>
	/// Solves min ||c - A*x|| subject to B*x = d, with A m-by-n and B p-by-n, using 1-based
	/// column-major index arithmetic over the given offsets. Needs p &lt;= n &lt;= m + p; info &lt;
	/// 0 marks the bad argument by position, 1 or 2 mean a singular triangular factor.
	/// </summary>
	public void Compute(int m, int n, int p, ref double[] a, int aOffset, int lda, ref double[] b, int bOffset, int ldb, ref double[] c, int cOffset, ref double[] d, int dOffset, ref double[] x, int xOffset, ref double[] work, int workOffset, int lwork, ref int info)
	{
		int minWork = 0;
		int optimalWork = 0;
		int workSize = 0;
		int rows = 0;
		// The shifts fold the 1-based row and column into a flat offset, so element (i,j) of A
		// sits at a[i + j*lda + aShift].
		int aShift = -1 - lda + aOffset;
		int bShift = -1 - ldb + bOffset;
		int cShift = -1 + cOffset;
		int dShift = -1 + dOffset;
		int xShift = -1 + xOffset;
		int workShift = -1 + workOffset;
		// lwork == -1 is a size query: only work[1] is set, to the optimal length, and nothing is
		// solved.
		bool query = lwork == -1;
		int minMN = Math.Min(m, n);
		info = 0;
		if (m < 0)
		{
			info = -1;
		}
		else if (n < 0)
		{
			info = -2;
		}
		else if (p < 0 || p > n || p < n - m)
		{
			info = -3;
		}
		else if (lda < Math.Max(1, m))
		{
			info = -5;
		}
		else if (ldb < Math.Max(1, p))
		{
			info = -7;
		}
		if (info == 0)
		{
			if (n == 0)
			{
				minWork = 1;
				optimalWork = 1;
			}
			else
			{
				int blockSize1 = bufferPool.jcg(1, StringResources.GetString(923160361), StringResources.GetString(923160859), m, n, -1, -1);
				int blockSize2 = bufferPool.jcg(1, StringResources.GetString(923160226), StringResources.GetString(923160859), m, n, -1, -1);
				int blockSize3 = bufferPool.jcg(1, StringResources.GetString(923160348), StringResources.GetString(923160859), m, n, p, -1);
				int blockSize4 = bufferPool.jcg(1, StringResources.GetString(923160213), StringResources.GetString(923160859), m, n, p, -1);
				int blockSize = Math.Max(blockSize1, Math.Max(blockSize2, Math.Max(blockSize3, blockSize4)));
				// For example m=10, n=6, p=2 gives a minimum of 18 entries; the optimum adds room
				// for the largest block size over all factorisation steps.
				minWork = m + n + p;
				optimalWork = p + minMN + Math.Max(m, n) * blockSize;
			}
			// The optimal size is written before the lwork check so a caller sees it even when
			// info comes back as -12.
			work[1 + workShift] = optimalWork;
			if (lwork < minWork && !query)
			{
				info = -12;
			}
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159873), -info);
			return;
		}
		if (query)
		{
			return;
		}
		if (n == 0)
		{
			return;
		}
		// Factors B and A together. The first p entries of work hold one set of reflector scalars
		// and the next minMN entries hold the other, and the rest is scratch. Every later call
		// relies on this layout.
		solverDriver.Compute(p, m, n, ref b, bOffset, ldb, ref work, workOffset, ref a, aOffset, lda, ref work, p + 1 + workShift, ref work, p + minMN + 1 + workShift, lwork - p - minMN, ref info);
		// The scratch head holds the optimal scratch size each step reports. The largest is kept
		// so the final work[1] covers every step.
		workSize = (int)work[p + minMN + 1 + workShift];
		// Applies the transformation from the factorisation of A to c, so c is expressed in the
		// same basis as the factored system.
		finalizer.khl(StringResources.GetString(923160654), StringResources.GetString(923160564), m, 1, minMN, ref a, aOffset, lda, work, p + 1 + workShift, ref c, cOffset, Math.Max(1, m), ref work, p + minMN + 1 + workShift, lwork - p - minMN, ref info);
		workSize = Math.Max(workSize, Convert.ToInt32(Math.Truncate(work[p + minMN + 1 + workShift])));
		if (p > 0)
		{
			// Solves the p-by-p triangle of the factored B for d. A zero diagonal makes B
			// rank-deficient, reported as info = 1.
			boundaryChecker.zhv(StringResources.GetString(923160591), StringResources.GetString(923160699), StringResources.GetString(923160579), p, 1, b, 1 + (n - p + 1) * ldb + bShift, ldb, ref d, dOffset, p, ref info);
			if (info > 0)
			{
				info = 1;
				return;
			}
			// The constrained part of x is the last p entries, copied from d before d is reused.
			workspace.uwq(p, d, dOffset, 1, ref x, n - p + 1 + xShift, 1);
			// Moves the contribution of the fixed last p unknowns to the right-hand side, giving
			// c1 -= A12 * x2.
			multiplier.Multiply(StringResources.GetString(923160699), n - p, p, -1.0, a, 1 + (n - p + 1) * lda + aShift, lda, d, dOffset, 1, 1.0, ref c, cOffset, 1);
		}
		if (n > p)
		{
			// Solves the leading (n-p) triangle of the factored A. A zero diagonal means [A; B] is
			// rank-deficient, reported as info = 2.
			boundaryChecker.zhv(StringResources.GetString(923160591), StringResources.GetString(923160699), StringResources.GetString(923160579), n - p, 1, a, aOffset, lda, ref c, cOffset, n - p, ref info);
			if (info > 0)
			{
				info = 2;
				return;
			}
			workspace.uwq(n - p, c, cOffset, 1, ref x, xOffset, 1);
		}
		if (m < n)
		{
			// When m < n only m + p - n rows of the residual are coupled to d. For example m=4,
			// n=6, p=3 gives 1.
			rows = m + p - n;
			if (rows > 0)
			{
				multiplier.Multiply(StringResources.GetString(923160699), rows, n - m, -1.0, a, n - p + 1 + (m + 1) * lda + aShift, lda, d, rows + 1 + dShift, 1, 1.0, ref c, n - p + 1 + cShift, 1);
			}
		}
		else
		{
			rows = p;
		}
		if (rows > 0)
		{
			// d is overwritten with the triangular solve, and the result is then subtracted from
			// the trailing part of c, which holds the residual.
			triangularSolver.SolveTriangular(StringResources.GetString(923160591), StringResources.GetString(923160699), StringResources.GetString(923159907), rows, a, n - p + 1 + (n - p + 1) * lda + aShift, lda, ref d, dOffset, 1);
			buffer.jiz(rows, -1.0, d, dOffset, 1, ref c, n - p + 1 + cShift, 1);
		}
		// Undoes the orthogonal transformation from B's factorisation so x comes back in the
		// original coordinates.
		finishStep.gud(StringResources.GetString(923160654), StringResources.GetString(923160564), n, 1, p, ref b, bOffset, ldb, work, 1 + workShift, ref x, xOffset, n, ref work, p + minMN + 1 + workShift, lwork - p - minMN, ref info);
		// Reports the final optimal length as the reserved prefix plus the largest scratch request
		// from any step.
		work[1 + workShift] = p + minMN + Math.Max(workSize, Convert.ToInt32(Math.Truncate(work[p + minMN + 1 + workShift])));
	}
}
