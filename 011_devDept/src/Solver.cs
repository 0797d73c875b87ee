/*
 * Reduces a matrix pair A (rowsA×cols) and B (rowsB×cols), stored column-major in flat arrays, to
 * an upper staircase shape. It counts the numerical rank L of B and K of A by comparing diagonal
 * magnitudes with tolB and tolA. If requested, it also builds the left factors U and V and the
 * right factor Q. Solver.ApplyBandUpdate calls its collaborators in a fixed order, so each step
 * works on the previous step's output. OrderingOptions.ApplyBlockedUpdate processes the reflector
 * columns of A in blocks from the last one back, falling back to one unblocked call when blocking
 * does not pay. CornerSet only holds four preallocated points.
 */
using System;
using devDept.Geometry;

/// <summary>
/// Holds no state of its own beyond its collaborators, so one instance can be reused between calls.
/// </summary>
internal sealed class Solver
{
	private StringMatcher stringMatcher;
	private PathPlanner pathPlanner;
	private DecompositionDriver decompositionDriver;
	private BlockSolverCore blockSolverCore;
	private LayoutConverter layoutConverter;
	private PermutationApplier permutationApplier;
	private AuxiliaryRoutines auxiliaryRoutines;
	private QrDecomposer qrDecomposer;
	private Balancer balancer;
	private TriangularSolverDriver triangularSolverDriver;
	private ErrorLog errorLog;

	/// <summary>
    /// Init instance
    /// </summary>
    public Solver(StringMatcher matcher, PathPlanner planner, DecompositionDriver decomposition, BlockSolverCore blockSolver, LayoutConverter layout, PermutationApplier permutation, AuxiliaryRoutines auxiliary, QrDecomposer qr, Balancer householder, TriangularSolverDriver triangular, ErrorLog log)
	{
		stringMatcher = matcher;
		pathPlanner = planner;
		decompositionDriver = decomposition;
		blockSolverCore = blockSolver;
		layoutConverter = layout;
		permutationApplier = permutation;
		auxiliaryRoutines = auxiliary;
		qrDecomposer = qr;
		balancer = householder;
		triangularSolverDriver = triangular;
		errorLog = log;
	}

	/// <summary>
    /// Init instance
    /// </summary>
    public Solver()
	{
		// Builds the collaborator graph by hand. A single StringMatcher, ErrorLog and
		// MatrixUpdater are created and handed to every collaborator that takes one, so they are
		// shared across the whole solver.
		var matcher = new StringMatcher();
		var log = new ErrorLog();
		var context = new Context();
		var magnitude = new MagnitudeCalculator();
		var vectorMath = new VectorMath4();
		var scaler = new MatrixColumnScaler();
		var swapper = new VectorSwapper();
		var pivotFinder = new PivotFinder();
		var permutation = new PermutationApplier();
		var multiplier = new MatrixMultiplier(matcher, log);
		var bandMultiplier = new BandMatrixMultiplier(log);
		var updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
		var machineParameters = new MachineParameters(context);
		var reader = new ArrayReader(context);
		var levelEstimator = new LevelEstimator(context);
		var pipeline = new Pipeline(context, machineParameters, reader, levelEstimator);
		var adapterFactory = new AdapterFactory(matcher, pipeline);
		var dispatcher = new Dispatcher2(adapterFactory, magnitude, vectorMath, scaler);
		var decomposition = new DecompositionDriver(updater, dispatcher, log);
		var householder = new Balancer(matcher, updater, log);
		var planner = new PathPlanner(decomposition, updater, dispatcher, householder, swapper, log, pivotFinder, adapterFactory, vectorMath);
		var blockSolver = new BlockSolverCore(updater, dispatcher, log);
		var layout = new LayoutConverter(matcher);
		var auxiliary = new AuxiliaryRoutines(matcher);
		var qr = new QrDecomposer(updater, scaler, log);
		var triangular = new TriangularSolverDriver(matcher, updater, log);
		stringMatcher = matcher;
		pathPlanner = planner;
		decompositionDriver = decomposition;
		blockSolverCore = blockSolver;
		layoutConverter = layout;
		permutationApplier = permutation;
		auxiliaryRoutines = auxiliary;
		qrDecomposer = qr;
		balancer = householder;
		triangularSolverDriver = triangular;
		errorLog = log;
	}

    /// <summary>
    /// Every matrix argument is a flat array plus a start offset and a leading dimension. Results
    /// overwrite matA and matB in place. The ranks come back in rankK and rankL, and argument
    /// errors come back as negative info values.
    /// </summary>
    public void ApplyBandUpdate(string jobU, string jobV, string jobQ, int rowsA, int rowsB, int cols, ref double[] matA, int aOffset, int lda, ref double[] matB, int bOffset, int ldb, double tolA, double tolB, ref int rankK, ref int rankL, ref double[] matU, int uOffset, int ldu, ref double[] matV, int vOffset, int ldv, ref double[] matQ, int qOffset, int ldq, ref int[] iwork, int iworkOffset, ref double[] tau, int tauOffset, ref double[] work, int workOffset, ref int info)
	{
		int i;
		int j; 
		int aShift; 
		bool wantQ;
		int aColumn; 
		bool wantU; 
		int bShift; 
		bool forward;
		bool wantV;
		int bColumn; 
		int uShift; 
		int vShift; 
		int iworkShift;
		forward = false;
		wantQ = false;
		wantU = false;
		wantV = false;
	
		i = 0;
		j = 0;
		bColumn = 0;
		aColumn = 0;
	
		// Each shift turns 1-based (i,j) into a flat index i + j*ld + shift = offset + (i-1) +
		// (j-1)*ld. For example, offset 0 and lda 4 put (2,3) at 2 + 12 - 5 = 9.
		aShift = -1 - lda + aOffset;
		bShift = -1 - ldb + bOffset;
		uShift = -1 - ldu + uOffset;
		vShift = -1 - ldv + vOffset;
		iworkShift = -1 + iworkOffset;

	
		// Only the first character of each job string is compared, so any longer text after it is
		// ignored.
		jobU = jobU.Substring(0,1);
		jobV = jobV.Substring(0,1);
		jobQ = jobQ.Substring(0,1);
		wantU = stringMatcher.IsSameInitial(jobU, StringResources.GetString(923160912));
		wantV = stringMatcher.IsSameInitial(jobV, StringResources.GetString(923160813));
		wantQ = stringMatcher.IsSameInitial(jobQ, StringResources.GetString(923160234));
	
		forward = true;
	
		info = 0;
	
		// Checks run in argument order, and only the first failure is recorded. Its negated code
		// is the position of the bad argument, which is reported before returning with nothing
		// modified.
		if (!wantU && !stringMatcher.IsSameInitial(jobU, StringResources.GetString(923160896)))
		{
			info = -1; //Abnormal exit
		}
		else if (!wantV && !stringMatcher.IsSameInitial(jobV, StringResources.GetString(923160896)))
		{
			info = -2; //Abnormal exit
		}
		else if (!wantQ && !stringMatcher.IsSameInitial(jobQ, StringResources.GetString(923160896)))
		{
			info = -3; //Abnormal exit
		}
		else if (rowsA < 0)
		{
			info = -4; //Abnormal exit
		}
		else if (rowsB < 0)
		{
			info = -5; //Abnormal exit
		}
		else if (cols < 0)
		{
			info = -6; //Abnormal exit
		}
		else if (lda < Math.Max(1, rowsA))
		{
			info = -8; //Abnormal exit
		}
		else if (ldb < Math.Max(1, rowsB))
		{
			info = -10; //Abnormal exit
		}
		else if (ldu < 1 || (wantU && ldu < rowsA))
		{
			info = -16; //Abnormal exit
		}
		else if (ldv < 1 || (wantV && ldv < rowsB))
		{
			info = -18; //Abnormal exit
		}
		else if (ldq < 1 || (wantQ && ldq < cols))
		{
			info = -20; //Abnormal exit
		}
	
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159778), -info);
			return; //Abnormal exit
		}
	
		// Zero entries in iwork leave every column free to move during the pivoted factorization
		// of B.
		for(i=1; i<=cols; i++)
		{
			iwork[i+iworkShift] = 0;
		}
	
		pathPlanner.Factorize(rowsB, cols, ref matB, bOffset, ldb, ref iwork, iworkOffset, ref tau, tauOffset, ref work, workOffset, ref info);
	
		// Applies the column order that the B factorization left in iwork to A as well, so both
		// matrices keep the same column ordering.
		permutationApplier.ApplyPermutation(forward, rowsA, cols, ref matA, aOffset, lda, ref iwork, iworkOffset);
	
		// rankL counts diagonal entries of the factored B whose magnitude exceeds tolB. For
		// example, diagonals 5, 1e-3 and 0 with tolB = 1e-2 give rankL = 1.
		rankL = 0;
		for(i=1; i<=Math.Min(rowsB, cols); i++)
		{
			if (Math.Abs(matB[(i + (i * ldb)) + bShift]) > tolB)
			{
				rankL++;
			}
		}
	
		// V is cleared, the sub-diagonal part of B below row 1 is copied into it, and ApplyQ then
		// expands that data in place into V.
		if (wantV)
		{
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), rowsB, rowsB, 0.00000, 0.00000, ref matV, vOffset, ldv);
	
			if (rowsB > 1)
			{
				layoutConverter.Copy(StringResources.GetString(923160643), (rowsB - 1), cols, matB, (2 + ldb + bShift), ldb, ref matV, (2 + ldv + vShift), ldv);
			}
	
			qrDecomposer.ApplyQ(rowsB, rowsB, Math.Min(rowsB, cols), ref matV, vOffset, ldv, tau, tauOffset, ref work, workOffset, ref info);
		}
	
		// Clears the strictly lower part of the leading rankL columns of B; the copy into V has
		// already been taken.
		for(j=1; j<=rankL - 1; j++)
		{
			bColumn = (j * ldb) + bShift;
			for(i= j + 1; i<=rankL; i++)
			{
				matB[i+bColumn] = 0.00000;
			}
		}
	
		// Rows beyond rankL are treated as negligible, so they are cleared across all columns.
		if (rowsB > rankL)
		{
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), rowsB - rankL, cols, 0.00000, 0.00000, ref matB, ((rankL + 1) + ldb + bShift), ldb);
		}
	
		// Q is filled with 1.0 as the second value (other FillBand calls pass 0.0) and then
		// column-permuted with the same iwork order used for A.
		if (wantQ)
		{
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), cols, cols, 0.00000, 1.00000, ref matQ, qOffset, ldq);
	
			permutationApplier.ApplyPermutation(forward, cols, cols, ref matQ, qOffset, ldq, ref iwork, iworkOffset);
		}
	
		// Runs only when B has more columns than its rank. It compresses B's leading rankL rows
		// into its last rankL columns and applies the same transform to A and, if wanted, to Q.
		if (rowsB >= rankL && cols != rankL)
		{
			blockSolverCore.Factor(rankL, cols, ref matB, bOffset, ldb, ref tau, tauOffset, ref work, workOffset, ref info);
	
			triangularSolverDriver.SolveTriangularSystem(StringResources.GetString(923160509), StringResources.GetString(923160564), rowsA, cols, rankL, ref matB, bOffset, ldb, tau, tauOffset, ref matA, aOffset, lda, ref work, workOffset, ref info);
	
			if (wantQ)
			{
				triangularSolverDriver.SolveTriangularSystem(StringResources.GetString(923160509), StringResources.GetString(923160564), cols, cols, rankL, ref matB, bOffset, ldb, tau, tauOffset, ref matQ, qOffset, ldq, ref work, workOffset, ref info);
			}
	
			// Clears the leading cols-rankL columns of B's top rankL rows, because that content
			// has moved to the right.
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), rankL, cols - rankL, 0.00000, 0.00000, ref matB, (1 + ldb + bShift), ldb);
	
			// Clears below a staircase in the last rankL columns. With cols=5 and rankL=2, column
			// 4 clears row 2 and column 5 clears nothing. This leaves an upper triangular
			// rankL×rankL block.
			for(j=cols - rankL + 1; j<=cols; j++)
			{
				bColumn = (j * ldb) + bShift;
				for(i=((1 + j) - cols) + rankL; i<=rankL; i++)
				{
					matB[i+bColumn] = 0.00000;
				}
			}
		}
	
		// Frees only the first cols-rankL pivot slots, because the next factorization covers only
		// those columns of A.
		for(i=1; i<=cols - rankL; i++)
		{
			iwork[i+iworkShift] = 0;
		}
	
		pathPlanner.Factorize(rowsA, cols - rankL, ref matA, aOffset, lda, ref iwork, iworkOffset, ref tau, tauOffset, ref work, workOffset, ref info);
	
		// rankK is counted the same way as rankL, using tolA over min(rowsA, cols-rankL)
		// diagonals.
		rankK = 0;
		for(i=1; i<=Math.Min(rowsA, cols - rankL); i++)
		{
			if (Math.Abs(matA[(i + (i * lda)) + aShift]) > tolA)
			{
				rankK++;
			}
		}
	
		// Carries the transform from factoring A's left part over to A's trailing rankL columns,
		// which start at column cols-rankL+1.
		balancer.ApplyHouseholder(StringResources.GetString(923160654), StringResources.GetString(923160564), rowsA, rankL, Math.Min(rowsA, cols - rankL), ref matA, aOffset, lda, tau, tauOffset, ref matA, (1 + ((cols - rankL + 1) * lda) + aShift), lda, ref work, workOffset, ref info);
	
		// Builds U from A's left block in the same way V was built from B.
		if (wantU)
		{
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), rowsA, rowsA, 0.00000, 0.00000, ref matU, uOffset, ldu);
			if (rowsA > 1)
			{
				layoutConverter.Copy(StringResources.GetString(923160643), rowsA - 1, cols - rankL, matA, 2 + lda + aShift, lda, ref matU, (2 + ldu) + uShift, ldu);
			}
			qrDecomposer.ApplyQ(rowsA, rowsA, Math.Min(rowsA, cols - rankL), ref matU, uOffset, ldu, tau, tauOffset, ref work, workOffset, ref info);
		}
	
		// Applies the new pivot order to only the first cols-rankL columns of Q; the last rankL
		// columns stay as they are.
		if (wantQ)
		{
			permutationApplier.ApplyPermutation(forward, cols, cols - rankL, ref matQ, qOffset, ldq, ref iwork, iworkOffset);
		}
	
		// Clears the strictly lower triangle of A's leading rankK columns and the rows below rankK
		// in the left block.
		for(j=1; j<=rankK - 1; j++)
		{
			aColumn = (j * lda) + aShift;
			for(i= j + 1; i<=rankK; i++)
			{
				matA[i+aColumn] = 0.00000;
			}
		}
	
		if (rowsA > rankK)
		{
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), rowsA - rankK, cols - rankL, 0.00000, 0.00000, ref matA, ((1 + rankK) + lda + aShift), lda);
		}
	
		// Mirrors the B step. When A's left block is wider than rankK, its rank is compressed into
		// the rightmost rankK columns of that block.
		if (cols - rankL > rankK)
		{
			blockSolverCore.Factor(rankK, cols - rankL, ref matA, aOffset, lda, ref tau, tauOffset, ref work, workOffset, ref info);
			if (wantQ)
			{
				triangularSolverDriver.SolveTriangularSystem(StringResources.GetString(923160509), StringResources.GetString(923160564), cols, cols - rankL, rankK, ref matA, aOffset, lda, tau, tauOffset, ref matQ, qOffset, ldq, ref work, workOffset, ref info);
			}
	
			auxiliaryRoutines.FillBand(StringResources.GetString(923160291), rankK, cols - rankL - rankK, 0.00000, 0.00000, ref matA, aOffset, lda);
	
			// Uses the staircase rule again, with the row start shifted down by rankK. The
			// triangular rankK block ends just left of column cols-rankL+1.
			for(j=cols - rankL - rankK + 1; j<=(cols - rankL); j++)
			{
				aColumn = (j * lda) + aShift;
				for(i=(((1 + j) - cols) + rankL) + rankK; i<=rankK; i++)
				{
					matA[i+aColumn] = 0.00000;
				}
			}
		}
	
		// Factors the remaining (rowsA-rankK)×rankL block of A, which starts at (rankK+1,
		// cols-rankL+1). If wanted, the result is applied to U's columns rankK+1 onward.
		if (rowsA > rankK)
		{
			decompositionDriver.FactorizeBand(rowsA - rankK, rankL, ref matA, ((1 + rankK) + ((cols - rankL + 1) * lda) + aShift), lda, ref tau, tauOffset, ref work, workOffset, ref info);
	
			if (wantU)
			{
				balancer.ApplyHouseholder(StringResources.GetString(923160509), StringResources.GetString(923160699), rowsA, rowsA - rankK, Math.Min(rowsA - rankK, rankL), ref matA, ((1 + rankK) + ((cols - rankL + 1) * lda) + aShift), lda, tau, tauOffset, ref matU, (1 + ((1 + rankK) * ldu) + uShift), ldu, ref work, workOffset, ref info);
			}
	
			// Clears everything below the resulting staircase in A's last rankL columns, down to
			// row rowsA.
			for(j=cols - rankL +1; j<=cols; j++)
			{
				aColumn = (j * lda) + aShift;
				for(i=((1 + j) - cols) + rankK + rankL; i<=rowsA; i++)
				{
					matA[i+aColumn] = 0.00000;
				}
			}
		}
	}
}

/// <summary>
/// Holds four Point3D slots that are allocated up front. Count starts at 0 and is not tied to the
/// array length.
/// </summary>
internal sealed class CornerSet
{
	public int Count;
	public Point3D[] Corners;

	public CornerSet()
	{
		Count = 0;
		Corners = new Point3D[4];
	
		for (int i=0; i<4; ++i)
		{
			Corners[i] = new Point3D();
		}
	}
}

/// <summary>
/// Besides its collaborators it keeps no state; ApplyBlockedUpdate reads block-size parameters from
/// bufferPool on every call.
/// </summary>
internal sealed class OrderingOptions
{
	private Assembler2 assembler;
	private ColumnSolver columnSolver;
	private QrDecomposer qrDecomposer;
	private ErrorLog errorLog;
	private BufferPool2 bufferPool;

	public OrderingOptions(Assembler2 panelAssembler, ColumnSolver solver, QrDecomposer qr, ErrorLog log, BufferPool2 pool)
	{
		assembler = panelAssembler;
		columnSolver = solver;
		qrDecomposer = qr;
		errorLog = log;
		bufferPool = pool;
	}

	public OrderingOptions()
	{
		StringMatcher matcher = new StringMatcher();
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		ErrorLog log = new ErrorLog();
		MatrixColumnScaler scaler = new MatrixColumnScaler();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timer = new TimerSource();
		Builder builder = new Builder(matcher, log);
		GradientCalc gradient = new GradientCalc(matcher, log);
		Assembler2 panelAssembler = new Assembler2(matcher, workspace, builder, gradient);
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
		TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, log);
		ColumnSolver solver = new ColumnSolver(multiplier, triangularSolver, matcher);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		QrDecomposer qr = new QrDecomposer(new MatrixUpdater(multiplier, bandMultiplier, matcher), scaler, log);
		BufferPool2 pool = new BufferPool2(arrayPool, timer);
		assembler = panelAssembler;
		columnSolver = solver;
		qrDecomposer = qr;
		errorLog = log;
		bufferPool = pool;
	}

    /// <summary>
    /// When lwork is -1, the call only writes the suggested workspace size to work's first entry
    /// and returns.
    /// </summary>
    public void ApplyBlockedUpdate(int rows, int cols, int reflectors, ref double[] matA, int aOffset, int lda, double[] tau, int tauOffset, ref double[] work, int workOffset, int lwork, ref int info)
	{
		int i;
		int blockSize;
		int kk;
		int ib;
		int j;
		int aShift;
		int ldwork;
		int l;
		int crossover;
		int optimalWork;
		int column;
		int workShift;
		bool queryOnly;
		i = 0;
		ib = 0;
		int ki;
		int minBlock;
		int tauShift;
		int lworkOpt;
		int innerInfo;
		optimalWork = 0;
		j = 0;
		ki = 0;
		kk = 0;
		l = 0;
		ldwork = 0;
		lworkOpt = 0;
		blockSize = 0;
		minBlock = 0;
		crossover = 0;
		column = 0;
		innerInfo = 0;
		aShift = -1 - lda + aOffset;
		tauShift = -1 + tauOffset;
		workShift = -1 + workOffset;
	
		info = 0;
		// Reading the suggested block size before validation lets a workspace query return a size
		// even though nothing else is done.
		queryOnly = lwork == -1;
	
		blockSize = bufferPool.ResolveParameter(1, StringResources.GetString(923160070), StringResources.GetString(923160859), rows, cols, reflectors, -1);
		lworkOpt = Math.Max(1, cols) * blockSize;
		work[1 + workShift] = lworkOpt;
	
		// Requires rows ≥ cols ≥ reflectors ≥ 0. The negated info value names the failing
		// argument.
		if (rows < 0)
		{
			info = -1;
		}
		else if (cols < 0 || cols > rows)
		{
			info = -2;
		}
		else if (reflectors < 0 || reflectors > cols)
		{
			info = -3;
		}
		else if (lda < Math.Max(1, rows))
		{
			info = -5;
		}
		else if (lwork < Math.Max(1, cols) && !queryOnly)
		{
			info = -8;
		}
	
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923160070), -info);
			return; //Abnormal exit
		}
	
		if (queryOnly)
		{
			return;
		}
	
		// With no columns there is nothing to process, and the minimal workspace size of 1 is
		// reported.
		if (cols <= 0)
		{
			work[1 + workShift] = 1;
			return; //Return
		}
	
		minBlock = 2;
		crossover = 0;
		optimalWork = cols;
	
		// Blocking is considered only when blockSize is above 1 and below reflectors. Parameter 3
		// is a crossover: columns past it are handled unblocked. When lwork is too small,
		// blockSize shrinks to lwork/cols, and blocking stays on only if that reaches the minimum
		// from parameter 2. For example, cols=50 and lwork=100 give blockSize 2.
		if (blockSize > 1 && blockSize < reflectors)
		{
			crossover = Math.Max(0, bufferPool.ResolveParameter(3, StringResources.GetString(923160070), StringResources.GetString(923160859), rows, cols, reflectors, -1));
			if (crossover < reflectors)
			{
				ldwork = cols;
				optimalWork = ldwork * blockSize;
	
				if (lwork < optimalWork)
				{
					blockSize = lwork / ldwork;
					minBlock = Math.Max(2, bufferPool.ResolveParameter(2, StringResources.GetString(923160070), StringResources.GetString(923160859), rows, cols, reflectors, -1));
				}
			}
		}
	
		if (blockSize >= minBlock && blockSize < reflectors && crossover < reflectors)
		{
			// ki is the start of the last full block before the crossover, and kk is the number of
			// columns handled blockwise. With reflectors=10, crossover=0 and blockSize=4, ki=8 and
			// kk=10, so the blocks start at columns 9, 5 and 1.
			ki = ((((reflectors - crossover) - 1) / blockSize) * blockSize);
			kk = Math.Min(reflectors, ki + blockSize);
	
			// Clears the top kk rows of the columns beyond kk before the unblocked part overwrites
			// those columns.
			for(j=1+kk; j<=cols; j++)
			{
				column = (j * lda) + aShift;
				for(i=1; i<=kk; i++)
				{
					matA[i+column] = 0.00000;
				}
			}
		}
		else
		{
			kk = 0;
		}
	
		// Handles the trailing part, beyond kk, in one unblocked call on the lower-right
		// submatrix.
		if (kk < cols)
		{
			qrDecomposer.ApplyQ(rows - kk, cols - kk, reflectors - kk, ref matA, 1 + kk + ((1 + kk) * lda) + aShift, lda, tau, 1 + kk + tauShift, ref work, workOffset, ref innerInfo);
		}
	
		// Walks the blocks from the last one back to the first. Each block updates the columns to
		// its right before its own columns are expanded, which is why the order runs backward.
		if (kk > 0)
		{
			i = 1 + ki;
			while (i >= 1)
			{
				ib = Math.Min(blockSize, (reflectors - i) + 1);
				// Skips the panel update when no columns lie to the right of the block.
				if (i + ib <= cols)
				{
					columnSolver.SolveTriangular(StringResources.GetString(923160432), StringResources.GetString(923160418), (rows - i) + 1, ib, ref matA, i + (i * lda) + aShift, lda, tau, i + tauShift, ref work, workOffset, ldwork);
					assembler.ApplyPanelUpdate(StringResources.GetString(923160654), StringResources.GetString(923160699), StringResources.GetString(923160432), StringResources.GetString(923160418), (rows - i) + 1, (((cols - i) - ib) + 1), ib, matA, i + (i * lda) + aShift, lda, work, workOffset, ldwork, ref matA, i + ((i + ib) * lda) + aShift, lda, ref work, 1 + ib + workShift, ldwork);
				}
	
				qrDecomposer.ApplyQ((rows - i) + 1, ib, ib, ref matA, i + (i * lda) + aShift, lda, tau, i + tauShift, ref work, workOffset, ref innerInfo);
				// Clears the rows above the block in the block's columns.
				for(j=i; j<=(i + ib) - 1; j++)
				{
					column = (j * lda) + aShift;
					for(l=1; l<=i - 1; l++)
					{
						matA[l+column] = 0.00000;
					}
				}
				i = i - blockSize;
			}
		}
		// Reports the workspace size that was used for blocking (cols*blockSize), or cols when the
		// unblocked path ran.
		work[1 + workShift] = optimalWork;
	}
}
