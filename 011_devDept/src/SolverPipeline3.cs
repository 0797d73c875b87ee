/*
 * Processes an n-by-n matrix a, whose stored triangle is chosen by uplo, into values in w and,
 * when jobz asks for it, overwrites a with a second result. It validates arguments, answers
 * workspace-size queries and handles n of 0 or 1 directly. It scales a when its norm lies outside
 * a safe range, runs the blocked reduction into sections of work, and then takes either the filter
 * path or the factorizer-plus-reducer path. Finally it undoes the scaling on w. Bad arguments are
 * reported to the error log by position, and the method then returns.
 */
using System;

internal sealed class SolverPipeline3
{
	private StringMatcher matcher;

	private BufferPool2 bufferPool;

	private AdapterFactory adapterFactory;

	private MatrixNormCalculator normCalculator;

	private Initializer initializer;

	private Factorizer factorizer;

	private MatrixColumnScaler columnScaler;

	private Reducer reducer;

	private Filter filter;

	private BlockedSolver2 blockedSolver;

	private ErrorLog errorLog;

	public SolverPipeline3(StringMatcher matcher, BufferPool2 bufferPool, AdapterFactory adapterFactory, MatrixNormCalculator normCalculator, Initializer initializer, Factorizer factorizer, MatrixColumnScaler columnScaler, Reducer reducer, Filter filter, BlockedSolver2 blockedSolver, ErrorLog errorLog)
	{
		this.matcher = matcher;
		this.bufferPool = bufferPool;
		this.adapterFactory = adapterFactory;
		this.normCalculator = normCalculator;
		this.initializer = initializer;
		this.factorizer = factorizer;
		this.columnScaler = columnScaler;
		this.reducer = reducer;
		this.filter = filter;
		this.blockedSolver = blockedSolver;
		this.errorLog = errorLog;
	}

	/// <summary>
	/// Wires the whole object graph by hand. Single instances of StringMatcher, ErrorLog, Context,
	/// WorkspaceBuffer, MatrixColumnScaler and BufferPool2 are shared by every component that takes
	/// them.
	/// </summary>
	public SolverPipeline3()
	{
		StringMatcher stringMatcher = new StringMatcher();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timerSource = new TimerSource();
		Context context = new Context();
		SumOfSquaresHelper sumOfSquares = new SumOfSquaresHelper();
		ErrorLog log = new ErrorLog();
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		MatrixColumnScaler scaler = new MatrixColumnScaler();
		MagnitudeCalculator magnitude = new MagnitudeCalculator();
		Counter counter = new Counter();
		SymmetricRotationSolver rotationSolver = new SymmetricRotationSolver();
		VectorSwapper swapper = new VectorSwapper();
		Buffer3 buffer = new Buffer3();
		VectorMath4 vectorMath4 = new VectorMath4();
		VectorMath2 vectorMath2 = new VectorMath2();
		BufferPool2 pool = new BufferPool2(arrayPool, timerSource);
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader arrayReader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
		AdapterFactory adapters = new AdapterFactory(stringMatcher, pipeline);
		MatrixNormCalculator norms = new MatrixNormCalculator(sumOfSquares, stringMatcher);
		Initializer init = new Initializer(stringMatcher, adapters, log);
		Builder builder = new Builder(stringMatcher, log);
		GradientCalc gradientCalc = new GradientCalc(stringMatcher, log);
		Assembler2 assembler = new Assembler2(stringMatcher, workspace, builder, gradientCalc);
		MatrixMultiplier matrixMultiplier = new MatrixMultiplier(stringMatcher, log);
		TriangularSolver2 triangularSolver = new TriangularSolver2(stringMatcher, log);
		ColumnSolver columnSolver = new ColumnSolver(matrixMultiplier, triangularSolver, stringMatcher);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		MatrixUpdater matrixUpdater = new MatrixUpdater(matrixMultiplier, bandMultiplier, stringMatcher);
		LeastSquaresSolver leastSquares = new LeastSquaresSolver(matrixUpdater, scaler, log);
		BlockReflector blockReflector = new BlockReflector(assembler, columnSolver, leastSquares, log, pool);
		QrDecomposer qrDecomposer = new QrDecomposer(matrixUpdater, scaler, log);
		OrderingOptions orderingOptions = new OrderingOptions(assembler, columnSolver, qrDecomposer, log, pool);
		Factorizer factorize = new Factorizer(stringMatcher, pool, blockReflector, orderingOptions, log);
		Aggregator aggregator = new Aggregator(stringMatcher, sumOfSquares);
		SignalRotator signalRotator = new SignalRotator(adapters);
		AuxiliaryRoutines auxiliary = new AuxiliaryRoutines(stringMatcher);
		SolverHelper solverHelper = new SolverHelper(stringMatcher, log);
		Normalizer normalizer = new Normalizer(stringMatcher, log);
		Reducer reduce = new Reducer(stringMatcher, adapters, aggregator, magnitude, counter, rotationSolver, signalRotator, init, auxiliary, solverHelper, normalizer, swapper, log);
		Filter eigenFilter = new Filter(adapters, aggregator, magnitude, counter, init, normalizer, log);
		Dispatcher2 dispatcher = new Dispatcher2(adapters, magnitude, vectorMath4, scaler);
		TriangularMultiplier triangularMultiplier = new TriangularMultiplier(stringMatcher, log);
		JacobianBuilder jacobianBuilder = new JacobianBuilder(buffer, matrixMultiplier, dispatcher, scaler, triangularMultiplier, stringMatcher, vectorMath2);
		SymmetricRankUpdater rankUpdater = new SymmetricRankUpdater(stringMatcher, log);
		BandMatrixUpdater bandUpdater = new BandMatrixUpdater(stringMatcher, log);
		BandReducer2 bandReducer = new BandReducer2(buffer, dispatcher, triangularMultiplier, bandUpdater, log, stringMatcher, vectorMath2);
		BlockedSolver2 blocked = new BlockedSolver2(jacobianBuilder, rankUpdater, bandReducer, log, stringMatcher, pool);
		matcher = stringMatcher;
		bufferPool = pool;
		adapterFactory = adapters;
		normCalculator = norms;
		initializer = init;
		factorizer = factorize;
		columnScaler = scaler;
		reducer = reduce;
		filter = eigenFilter;
		blockedSolver = blocked;
		errorLog = log;
	}

	public void Solve(string jobz, string uplo, int n, ref double[] a, int aOffset, int lda, ref double[] w, int wOffset, ref double[] work, int workOffset, int lwork, ref int info)
	{
		bool wantz = false;
		bool lower = false;
		bool lquery = false;
		int iinfo = 0;
		int imax = 0;
		int inde = 0;
		int indtau = 0;
		int indwrk = 0;
		int iscale = 0;
		int llwork = 0;
		int lwkopt = 0;
		int nb = 0;
		double anrm = 0.0;
		double eps = 0.0;
		double rmax = 0.0;
		double rmin = 0.0;
		double sigma = 0.0;
		double smlnum = 0.0;
		// The shifts give 1-based column-major indexing. With aOffset 0, element (1,1) of a is
		// a[0], and work[1 + workShift] is work[workOffset].
		int aShift = -1 - lda + aOffset;
		int wShift = -1 + wOffset;
		int workShift = -1 + workOffset;
		jobz = jobz.Substring(0, 1);
		uplo = uplo.Substring(0, 1);
		wantz = matcher.IsSameInitial(jobz, StringResources.GetString(923160813));
		lower = matcher.IsSameInitial(uplo, StringResources.GetString(923160904));
		// An lwork of -1 asks only for the optimal workspace size.
		lquery = lwork == -1;
		info = 0;
		// Each error code is the negated position of the offending argument, and checking stops at
		// the first failure.
		if (!wantz && !matcher.IsSameInitial(jobz, StringResources.GetString(923160896)))
		{
			info = -1;
		}
		else if (!lower && !matcher.IsSameInitial(uplo, StringResources.GetString(923160912)))
		{
			info = -2;
		}
		else if (n < 0)
		{
			info = -3;
		}
		else if (lda < Math.Max(1, n))
		{
			info = -5;
		}
		if (info == 0)
		{
			// The block size nb comes from the buffer pool, giving an optimal workspace of (nb +
			// 2) × n. For example, nb 32 and n 10 give 340. The size is stored in work[1] before
			// lwork is checked, so a query receives it.
			nb = bufferPool.ResolveParameter(1, StringResources.GetString(923158902), uplo, n, -1, -1, -1);
			lwkopt = Math.Max(1, (nb + 2) * n);
			work[1 + workShift] = lwkopt;
			// The minimum workspace is 3n − 1, which is 29 for n 10. This check is skipped for a
			// query.
			if (lwork < Math.Max(1, 3 * n - 1) && !lquery)
			{
				info = -8;
			}
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923158889), -info);
			return;
		}
		if (lquery)
		{
			return;
		}
		if (n == 0)
		{
			return;
		}
		// For a 1-by-1 matrix, w takes a(1,1), work[1] is set to 2, and a becomes 1 when jobz asks
		// for the second result.
		if (n == 1)
		{
			w[1 + wShift] = a[1 + lda + aShift];
			work[1 + workShift] = 2.0;
			if (wantz)
			{
				a[1 + lda + aShift] = 1.0;
			}
			return;
		}
		double safmin = adapterFactory.GetParameter(StringResources.GetString(923160784));
		eps = adapterFactory.GetParameter(StringResources.GetString(923159813));
		// smlnum is safmin / eps and bignum is its reciprocal. Their square roots bound the
		// acceptable norm.
		smlnum = safmin / eps;
		double bignum = 1.0 / smlnum;
		rmin = Math.Sqrt(smlnum);
		rmax = Math.Sqrt(bignum);
		anrm = normCalculator.ComputeNorm(StringResources.GetString(923160843), uplo, n, a, aOffset, lda, ref work, workOffset);
		iscale = 0;
		// A norm in (0, rmin) is scaled up and one above rmax is scaled down, so an anrm of 4 ×
		// rmax gives a sigma of 0.25. A zero norm is left unscaled.
		if (anrm > 0.0 && anrm < rmin)
		{
			iscale = 1;
			sigma = rmin / anrm;
		}
		else if (anrm > rmax)
		{
			iscale = 1;
			sigma = rmax / anrm;
		}
		if (iscale == 1)
		{
			initializer.Scale(uplo, 0, 0, 1.0, sigma, n, n, ref a, aOffset, lda, ref info);
		}
		// Work is split into three consecutive sections. For n 4, inde is 1, indtau is 5 and
		// indwrk is 9, and the tail left for the routines is lwork − 8.
		inde = 1;
		indtau = inde + n;
		indwrk = indtau + n;
		llwork = lwork - indwrk + 1;
		blockedSolver.ComputeBlocked(uplo, n, ref a, aOffset, lda, ref w, wOffset, ref work, inde + workShift, ref work, indtau + workShift, ref work, indwrk + workShift, llwork, ref iinfo);
		// Without the second result, only w and the inde section go to the filter. Otherwise the
		// factorizer first uses the tau section to overwrite a, and the reducer then works on w,
		// the inde section and a.
		if (!wantz)
		{
			filter.ComputeEigenvalues(n, ref w, wOffset, ref work, inde + workShift, ref info);
		}
		else
		{
			factorizer.Factorize(uplo, n, ref a, aOffset, lda, work, indtau + workShift, ref work, indwrk + workShift, llwork, ref iinfo);
			reducer.ComputeSymmetricEigen(jobz, n, ref w, wOffset, ref work, inde + workShift, ref a, aOffset, lda, ref work, indtau + workShift, ref info);
		}
		// The scaling is undone on w: on success on all n entries, otherwise on the first info − 1
		// entries. For example, an info of 3 rescales 2 entries by 1/sigma.
		if (iscale == 1)
		{
			if (info == 0)
			{
				imax = n;
			}
			else
			{
				imax = info - 1;
			}
			columnScaler.ScaleColumns(imax, 1.0 / sigma, ref w, wOffset, 1);
		}
		// work[1] is restored to the optimal size because the routines above used the start of
		// work as scratch.
		work[1 + workShift] = lwkopt;
	}
}
