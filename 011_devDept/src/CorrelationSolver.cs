/*
 * Computes X with A·X ≈ B using a rank estimate of A, and writes X over the first cols rows of B.
 * ComputeSpectrum checks the arguments and the workspace size, scales A and B into the range
 * [smlnum, bignum], and factorizes A, recording the column order in jpvt. It then grows the rank
 * one column at a time while the condition test against rcond holds. After that it processes the
 * trailing block when rank < cols, applies transforms and a triangular solve to B, restores the
 * column order and undoes the scaling. The default constructor builds every collaborator and
 * shares one matcher, error log, workspace and buffer pool among them.
 */
using System;

internal sealed class CorrelationSolver
{
	private BufferPool2 bufferPool;
	private AdapterFactory adapterFactory;
	private NormCalculator normCalculator;
	private WorkspaceBuffer workspace;
	private BandedFactorizer2 factorizer;
	private ScaleNormalizer scaleNormalizer;
	private RotationSolver rotationSolver;
	private Initializer initializer;
	private AuxiliaryRoutines auxiliary;
	private Finalizer finalizer;
	private BlockProcessor blockProcessor;
	private SplitHelper splitHelper;
	private BlockMatrixSolver blockSolver;
	private ErrorLog errorLog;
	public CorrelationSolver(BufferPool2 bufferPool, AdapterFactory adapterFactory, NormCalculator normCalculator, WorkspaceBuffer workspace, BandedFactorizer2 factorizer, ScaleNormalizer scaleNormalizer, RotationSolver rotationSolver, Initializer initializer, AuxiliaryRoutines auxiliary, Finalizer finalizer, BlockProcessor blockProcessor, SplitHelper splitHelper, BlockMatrixSolver blockSolver, ErrorLog errorLog)
	{
		this.bufferPool = bufferPool;
		this.adapterFactory = adapterFactory;
		this.normCalculator = normCalculator;
		this.workspace = workspace;
		this.factorizer = factorizer;
		this.scaleNormalizer = scaleNormalizer;
		this.rotationSolver = rotationSolver;
		this.initializer = initializer;
		this.auxiliary = auxiliary;
		this.finalizer = finalizer;
		this.blockProcessor = blockProcessor;
		this.splitHelper = splitHelper;
		this.blockSolver = blockSolver;
		this.errorLog = errorLog;
	}
	/// <summary>
	/// Builds the dependency graph bottom-up, creating each object before anything that takes it.
	/// The single matcher, errorLog, workspace and bufferPool instances are passed to every object
	/// that needs them.
	/// </summary>
	public CorrelationSolver()
	{
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timerSource = new TimerSource();
		StringMatcher matcher = new StringMatcher();
		Context context = new Context();
		SumOfSquaresHelper sumOfSquares = new SumOfSquaresHelper();
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		ErrorLog errorLog = new ErrorLog();
		MagnitudeCalculator magnitude = new MagnitudeCalculator();
		VectorMath4 vectorMath4 = new VectorMath4();
		MatrixColumnScaler columnScaler = new MatrixColumnScaler();
		VectorSwapper swapper = new VectorSwapper();
		PivotFinder pivotFinder = new PivotFinder();
		ScaleNormalizer scaleNormalizer = new ScaleNormalizer();
		VectorMath2 vectorMath2 = new VectorMath2();
		Buffer3 buffer3 = new Buffer3();
		BufferPool2 bufferPool = new BufferPool2(arrayPool, timerSource);
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader arrayReader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
		AdapterFactory adapterFactory = new AdapterFactory(matcher, pipeline);
		NormCalculator normCalculator = new NormCalculator(sumOfSquares, matcher);
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, errorLog);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(errorLog);
		MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
		Dispatcher2 dispatcher2 = new Dispatcher2(adapterFactory, magnitude, vectorMath4, columnScaler);
		DecompositionDriver decompositionDriver = new DecompositionDriver(updater, dispatcher2, errorLog);
		Builder builder = new Builder(matcher, errorLog);
		GradientCalc gradientCalc = new GradientCalc(matcher, errorLog);
		Assembler2 assembler = new Assembler2(matcher, workspace, builder, gradientCalc);
		TriangularSolver2 triangularSolver = new TriangularSolver2(matcher, errorLog);
		ColumnSolver columnSolver = new ColumnSolver(multiplier, triangularSolver, matcher);
		BandCalc bandCalc = new BandCalc(decompositionDriver, assembler, columnSolver, errorLog, bufferPool);
		TailSolver tailSolver = new TailSolver(updater, dispatcher2, swapper, pivotFinder, adapterFactory, vectorMath4);
		SolverKernel solverKernel = new SolverKernel(builder, multiplier, dispatcher2, swapper, pivotFinder, adapterFactory, vectorMath4);
		Balancer balancer = new Balancer(matcher, updater, errorLog);
		Finalizer finalizer = new Finalizer(matcher, bufferPool, assembler, columnSolver, balancer, errorLog);
		BandedFactorizer2 factorizer = new BandedFactorizer2(bandCalc, tailSolver, solverKernel, finalizer, swapper, errorLog, bufferPool, vectorMath4);
		RotationSolver rotationSolver = new RotationSolver(vectorMath2, adapterFactory);
		Initializer initializer = new Initializer(matcher, adapterFactory, errorLog);
		AuxiliaryRoutines auxiliary = new AuxiliaryRoutines(matcher);
		WriterService writerService = new WriterService(matcher, workspace, builder, gradientCalc, errorLog);
		ReaderService readerService = new ReaderService(multiplier, triangularSolver, errorLog, matcher);
		Dispatcher dispatcher = new Dispatcher(buffer3, workspace, multiplier, bandMultiplier, matcher);
		EmitterService emitter = new EmitterService(matcher, dispatcher, errorLog);
		BlockProcessor blockProcessor = new BlockProcessor(matcher, bufferPool, writerService, readerService, emitter, errorLog);
		SplitHelper splitHelper = new SplitHelper(matcher, errorLog);
		ReflectorSweep reflectorSweep = new ReflectorSweep(dispatcher2, dispatcher);
		BlockMatrixSolver blockSolver = new BlockMatrixSolver(writerService, readerService, reflectorSweep, errorLog, bufferPool);
		this.bufferPool = bufferPool;
		this.adapterFactory = adapterFactory;
		this.normCalculator = normCalculator;
		this.workspace = workspace;
		this.factorizer = factorizer;
		this.scaleNormalizer = scaleNormalizer;
		this.rotationSolver = rotationSolver;
		this.initializer = initializer;
		this.auxiliary = auxiliary;
		this.finalizer = finalizer;
		this.blockProcessor = blockProcessor;
		this.splitHelper = splitHelper;
		this.blockSolver = blockSolver;
		this.errorLog = errorLog;
	}

	public void ComputeSpectrum(int rows, int cols, int nrhs, ref double[] a, int offsetA, int lda, ref double[] b, int offsetB, int ldb, ref int[] jpvt, int offsetJpvt, double rcond, ref int rank, ref double[] work, int offsetWork, int lwork, ref int info)
	{
		int i, j;
		int columnOffset;
		int iascl = 0;
		int ibscl = 0;
		int lwkmin = 0;
		int lwkopt = 0;
		double anrm, bnrm, smlnum, bignum;
		double smax, smin;
		double sminpr = 0d;
		double smaxpr = 0d;
		double s1 = 0d;
		double s2 = 0d;
		double c1 = 0d;
		double c2 = 0d;
		// These offsets turn 1-based indices into flat positions: A(i,j) is a[i + j*lda +
		// aOffset], B(i,j) is b[i + j*ldb + bOffset], and work(k) is work[k + workOffset].
		int aOffset = -1 - lda + offsetA;
		int bOffset = -1 - ldb + offsetB;
		int jpvtOffset = -1 + offsetJpvt;
		int workOffset = -1 + offsetWork;
		int mn = Math.Min(rows, cols);
		// Two condition vectors, each mn long, live after the first mn slots of work: ismin starts
		// at mn + 1 and ismax at 2*mn + 1.
		int ismin = mn + 1;
		int ismax = 2 * mn + 1;
		info = 0;
		// lwork = -1 makes the call a size query: the arguments are still validated and lwkopt is
		// written to work(1), but nothing else is computed.
		bool lquery = lwork == -1;
		if (rows < 0)
		{
			info = -1;
		}
		else if (cols < 0)
		{
			info = -2;
		}
		else if (nrhs < 0)
		{
			info = -3;
		}
		else if (lda < Math.Max(1, rows))
		{
			info = -5;
		}
		else if (ldb < Math.Max(1, Math.Max(rows, cols)))
		{
			// B needs room for max(rows, cols) rows, because the right-hand sides have rows rows
			// and the solution written back has cols rows.
			info = -7;
		}
		if (info == 0)
		{
			if (mn == 0 || nrhs == 0)
			{
				lwkmin = 1;
				lwkopt = 1;
			}
			else
			{
				int nb1 = bufferPool.ResolveParameter(1, StringResources.GetString(923160361), StringResources.GetString(923160859), rows, cols, -1, -1);
				int nb2 = bufferPool.ResolveParameter(1, StringResources.GetString(923160226), StringResources.GetString(923160859), rows, cols, -1, -1);
				int nb3 = bufferPool.ResolveParameter(1, StringResources.GetString(923160348), StringResources.GetString(923160859), rows, cols, nrhs, -1);
				int nb4 = bufferPool.ResolveParameter(1, StringResources.GetString(923160213), StringResources.GetString(923160859), rows, cols, nrhs, -1);
				int nb = Math.Max(nb1, Math.Max(nb2, Math.Max(nb3, nb4)));
				// Example: rows = 4, cols = 3, nrhs = 2 gives mn = 3 and lwkmin = 3 + max(6, 4, 5)
				// = 9. lwkopt also counts the largest block size nb returned by the four
				// ResolveParameter calls.
				lwkmin = mn + Math.Max(2 * mn, Math.Max(cols + 1, mn + nrhs));
				lwkopt = Math.Max(lwkmin, Math.Max(mn + 2 * cols + nb * (cols + 1), 2 * mn + nb * nrhs));
			}
			work[1 + workOffset] = lwkopt;
			if (lwork < lwkmin && !lquery)
			{
				// -12 is lwork's position in the argument list when offsets are not counted, the
				// same numbering the other codes use.
				info = -12;
			}
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923160200), -info);
			return;
		}
		if (lquery)
		{
			return;
		}
		if (mn == 0 || nrhs == 0)
		{
			rank = 0;
			return;
		}
		// smlnum is the ratio of two machine parameters fetched by name, and bignum is its
		// reciprocal. Normalize adjusts both before they bound the rescaling below.
		smlnum = adapterFactory.GetParameter(StringResources.GetString(923160720)) / adapterFactory.GetParameter(StringResources.GetString(923160888));
		bignum = 1d / smlnum;
		scaleNormalizer.Normalize(ref smlnum, ref bignum);
		anrm = normCalculator.ComputeNorm(StringResources.GetString(923160843), rows, cols, a, offsetA, lda, ref work, offsetWork);
		iascl = 0;
		// A is rescaled only when its norm lies outside [smlnum, bignum]. iascl records which
		// bound was used (1 for small, 2 for large) so the same factor can be reversed at the end.
		if (anrm > 0d && anrm < smlnum)
		{
			initializer.Scale(StringResources.GetString(923160835), 0, 0, anrm, smlnum, rows, cols, ref a, offsetA, lda, ref info);
			iascl = 1;
		}
		else if (anrm > bignum)
		{
			initializer.Scale(StringResources.GetString(923160835), 0, 0, anrm, bignum, rows, cols, ref a, offsetA, lda, ref info);
			iascl = 2;
		}
		else if (anrm == 0d)
		{
			// A zero matrix gives rank 0 and an all-zero solution in max(rows, cols) rows of every
			// right-hand side.
			auxiliary.FillBand(StringResources.GetString(923160757), Math.Max(rows, cols), nrhs, 0d, 0d, ref b, offsetB, ldb);
			rank = 0;
			work[1 + workOffset] = lwkopt;
			return;
		}
		bnrm = normCalculator.ComputeNorm(StringResources.GetString(923160843), rows, nrhs, b, offsetB, ldb, ref work, offsetWork);
		ibscl = 0;
		if (bnrm > 0d && bnrm < smlnum)
		{
			initializer.Scale(StringResources.GetString(923160835), 0, 0, bnrm, smlnum, rows, nrhs, ref b, offsetB, ldb, ref info);
			ibscl = 1;
		}
		else if (bnrm > bignum)
		{
			initializer.Scale(StringResources.GetString(923160835), 0, 0, bnrm, bignum, rows, nrhs, ref b, offsetB, ldb, ref info);
			ibscl = 2;
		}
		// The factorizer gets work(1) as one output area and work(mn + 1), with lwork - mn
		// entries, as a second one. ismin and ismax lie inside that second area and are reset
		// right after this call.
		factorizer.ComputeBandedFactor(rows, cols, ref a, offsetA, lda, ref jpvt, offsetJpvt, ref work, 1 + workOffset, ref work, mn + 1 + workOffset, lwork - mn, ref info);
		work[ismin + workOffset] = 1d;
		work[ismax + workOffset] = 1d;
		// The rank search starts from the first diagonal entry of the factored A. If that entry is
		// exactly zero, the rank is 0 and B is zeroed instead of solved.
		smax = Math.Abs(a[1 + lda + aOffset]);
		smin = smax;
		if (Math.Abs(a[1 + lda + aOffset]) == 0d)
		{
			rank = 0;
			auxiliary.FillBand(StringResources.GetString(923160757), Math.Max(rows, cols), nrhs, 0d, 0d, ref b, offsetB, ldb);
		}
		else
		{
			rank = 1;
			while (rank < mn)
			{
				i = rank + 1;
				// Each step computes the condition estimates sminpr and smaxpr for the leading
				// (rank + 1) block from column i above the diagonal and its diagonal entry.
				rotationSolver.ComputeRotation(2, rank, work, ismin + workOffset, smin, a, 1 + i * lda + aOffset, a[i + i * lda + aOffset], ref sminpr, ref s1, ref c1);
				rotationSolver.ComputeRotation(1, rank, work, ismax + workOffset, smax, a, 1 + i * lda + aOffset, a[i + i * lda + aOffset], ref smaxpr, ref s2, ref c2);
				// Column rank + 1 is accepted while smaxpr * rcond <= sminpr. Example: rcond =
				// 0.01, smaxpr = 10 and sminpr = 0.05 give 0.1 > 0.05, so the loop stops with rank
				// unchanged. A NaN estimate also stops it, because the negated test is then true.
				if (!(smaxpr * rcond <= sminpr))
				{
					break;
				}
				// Accepting the column updates both stored vectors: old entries are multiplied by
				// s1 and s2, and c1 and c2 become the new last entries.
				for (i = 1; i <= rank; i++)
				{
					work[ismin + i - 1 + workOffset] *= s1;
					work[ismax + i - 1 + workOffset] *= s2;
				}
				work[ismin + rank + workOffset] = c1;
				work[ismax + rank + workOffset] = c2;
				smin = sminpr;
				smax = smaxpr;
				rank = rank + 1;
			}
			if (rank < cols)
			{
				// The trailing cols - rank columns are handled by blockSolver. Its output goes to
				// work(mn + 1), which reuses the ismin area now that the loop is over, and it
				// takes scratch space from 2*mn + 1.
				blockSolver.ComputeBlocks(rank, cols, ref a, offsetA, lda, ref work, mn + 1 + workOffset, ref work, 2 * mn + 1 + workOffset, lwork - 2 * mn, ref info);
			}
			// Applies the factor data held in work(1..mn) to B before the triangular solve on the
			// leading rank rows.
			finalizer.ApplyFilter(StringResources.GetString(923160654), StringResources.GetString(923160564), rows, nrhs, mn, ref a, offsetA, lda, work, 1 + workOffset, ref b, offsetB, ldb, ref work, 2 * mn + 1 + workOffset, lwork - 2 * mn, ref info);
			splitHelper.SolveTriangular(StringResources.GetString(923160654), StringResources.GetString(923160591), StringResources.GetString(923160699), StringResources.GetString(923160579), rank, nrhs, 1d, a, offsetA, lda, ref b, offsetB, ldb);
			// Rows rank + 1 through cols of each solution column start at zero before
			// blockProcessor's step.
			for (j = 1; j <= nrhs; j++)
			{
				columnOffset = j * ldb + bOffset;
				for (i = rank + 1; i <= cols; i++)
				{
					b[i + columnOffset] = 0d;
				}
			}
			if (rank < cols)
			{
				blockProcessor.ProcessBlock(StringResources.GetString(923160654), StringResources.GetString(923160564), cols, nrhs, rank, cols - rank, a, offsetA, lda, work, mn + 1 + workOffset, ref b, offsetB, ldb, ref work, 2 * mn + 1 + workOffset, lwork - 2 * mn, ref info);
			}
			// Restores the original column order: entry i of each solution column moves to
			// work(jpvt(i)) and is then copied back. Example: jpvt = (3,1,2) sends b(1) to
			// work(3).
			for (j = 1; j <= nrhs; j++)
			{
				columnOffset = j * ldb + bOffset;
				for (i = 1; i <= cols; i++)
				{
					work[jpvt[i + jpvtOffset] + workOffset] = b[i + columnOffset];
				}
				workspace.CopyVector(cols, work, 1 + workOffset, 1, ref b, 1 + j * ldb + bOffset, 1);
			}
			// Undoes the scaling. For A only the leading rank-by-rank block is rescaled, with the
			// two norms swapped relative to the earlier call.
			if (iascl == 1)
			{
				initializer.Scale(StringResources.GetString(923160835), 0, 0, anrm, smlnum, cols, nrhs, ref b, offsetB, ldb, ref info);
				initializer.Scale(StringResources.GetString(923160912), 0, 0, smlnum, anrm, rank, rank, ref a, offsetA, lda, ref info);
			}
			else if (iascl == 2)
			{
				initializer.Scale(StringResources.GetString(923160835), 0, 0, anrm, bignum, cols, nrhs, ref b, offsetB, ldb, ref info);
				initializer.Scale(StringResources.GetString(923160912), 0, 0, bignum, anrm, rank, rank, ref a, offsetA, lda, ref info);
			}
			if (ibscl == 1)
			{
				initializer.Scale(StringResources.GetString(923160835), 0, 0, smlnum, bnrm, cols, nrhs, ref b, offsetB, ldb, ref info);
			}
			else if (ibscl == 2)
			{
				initializer.Scale(StringResources.GetString(923160835), 0, 0, bignum, bnrm, cols, nrhs, ref b, offsetB, ldb, ref info);
			}
		}
		// work(1) is written again here because the steps above used it as scratch.
		work[1 + workOffset] = lwkopt;
	}
}
