/*
 * Runs a two-matrix factorization in stages. It validates the job flags and dimensions, then
 * derives tolerances for A and B from their norms and two machine parameters. It calls
 * Solver.Preprocess and then ValueSolver.Solve on the same arrays. Finally it sorts a copy of part
 * of the alpha results in work and records the swaps in iwork. The parameterless constructor
 * builds the whole dependency graph once, and only the objects the method uses are kept as fields.
 */
using System;

internal sealed class SolverStagePipeline
{
	private StringMatcher matcher;

	private AdapterFactory adapterFactory;

	private NormCalculator normCalculator;

	private WorkspaceBuffer workspace;

	private Solver solver;

	private ValueSolver valueSolver;

	private ErrorLog errorLog;

	public SolverStagePipeline(StringMatcher matcher, AdapterFactory adapterFactory, NormCalculator normCalculator, WorkspaceBuffer workspace, Solver solver, ValueSolver valueSolver, ErrorLog errorLog)
	{
		this.matcher = matcher;
		this.adapterFactory = adapterFactory;
		this.normCalculator = normCalculator;
		this.workspace = workspace;
		this.solver = solver;
		this.valueSolver = valueSolver;
		this.errorLog = errorLog;
	}

	/// <summary>
	/// Several collaborators receive the same instances (context, matcher, errorLog, updater,
	/// dispatcher, adapterFactory, scaler), so any state those instances keep is shared across
	/// stages.
	/// </summary>
	public SolverStagePipeline()
	{
		StringMatcher matcher = new StringMatcher();
		Context context = new Context();
		SumOfSquaresHelper sumOfSquares = new SumOfSquaresHelper();
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		ErrorLog errorLog = new ErrorLog();
		MagnitudeCalculator magnitude = new MagnitudeCalculator();
		VectorMath4 vectorMath = new VectorMath4();
		MatrixColumnScaler scaler = new MatrixColumnScaler();
		VectorSwapper swapper = new VectorSwapper();
		PivotFinder pivotFinder = new PivotFinder();
		PermutationApplier permutation = new PermutationApplier();
		VectorMath2 dotProduct = new VectorMath2();
		Buffer3 buffer = new Buffer3();
		BlasRoutines blas = new BlasRoutines();
		BoundsChecker bounds = new BoundsChecker();
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader reader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, reader, levelEstimator);
		AdapterFactory adapterFactory = new AdapterFactory(matcher, pipeline);
		NormCalculator normCalculator = new NormCalculator(sumOfSquares, matcher);
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, errorLog);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(errorLog);
		MatrixUpdater updater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
		Dispatcher2 dispatcher = new Dispatcher2(adapterFactory, magnitude, vectorMath, scaler);
		DecompositionDriver decomposition = new DecompositionDriver(updater, dispatcher, errorLog);
		Balancer balancer = new Balancer(matcher, updater, errorLog);
		PathPlanner planner = new PathPlanner(decomposition, updater, dispatcher, balancer, swapper, errorLog, pivotFinder, adapterFactory, vectorMath);
		BlockSolverCore blockSolver = new BlockSolverCore(updater, dispatcher, errorLog);
		LayoutConverter layout = new LayoutConverter(matcher);
		AuxiliaryRoutines auxiliary = new AuxiliaryRoutines(matcher);
		QrDecomposer qr = new QrDecomposer(updater, scaler, errorLog);
		TriangularSolverDriver triangular = new TriangularSolverDriver(matcher, updater, errorLog);
		Solver solver = new Solver(matcher, planner, decomposition, blockSolver, layout, permutation, auxiliary, qr, balancer, triangular, errorLog);
		SignalRotator rotator = new SignalRotator(adapterFactory);
		Adapter adapter = new Adapter(adapterFactory);
		ModelBinder binder = new ModelBinder(rotator, adapter);
		StepSolver stepSolver = new StepSolver(dotProduct, buffer, dispatcher, blas);
		ValueSolver valueSolver = new ValueSolver(matcher, workspace, binder, stepSolver, rotator, auxiliary, bounds, scaler, errorLog);
		this.matcher = matcher;
		this.adapterFactory = adapterFactory;
		this.normCalculator = normCalculator;
		this.workspace = workspace;
		this.solver = solver;
		this.valueSolver = valueSolver;
		this.errorLog = errorLog;
	}

	public void ComputeFactors(string jobU, string jobV, string jobQ, int m, int p, int n, ref int k, ref int l, ref double[] a, int offsetA, int lda, ref double[] b, int offsetB, int ldb, ref double[] alpha, int offsetAlpha, ref double[] beta, int offsetBeta, ref double[] u, int offsetU, int ldu, ref double[] v, int offsetV, int ldv, ref double[] q, int offsetQ, int ldq, ref double[] work, int offsetWork, ref int[] iwork, int offsetIwork, ref int info)
	{
		bool wantQ = false;
		bool wantU = false;
		bool wantV = false;
		int i = 0;
		int j = 0;
		int limit = 0;
		int ncycle = 0;
		int maxIndex = 0;
		double tolA = 0.0;
		double tolB = 0.0;
		double normA = 0.0;
		double normB = 0.0;
		double value = 0.0;
		double maxValue = 0.0;
		double safeMin = 0.0;
		double ulp = 0.0;
		int workOffset = -1 + offsetWork;
		int iworkOffset = -1 + offsetIwork;
		// Only the first character of each job string is compared. The wantU, wantV and wantQ
		// flags record whether each factor is requested, and the other accepted initial means it
		// is not.
		jobU = jobU.Substring(0, 1);
		jobV = jobV.Substring(0, 1);
		jobQ = jobQ.Substring(0, 1);
		wantU = matcher.IsSameInitial(jobU, StringResources.GetString(923160912));
		wantV = matcher.IsSameInitial(jobV, StringResources.GetString(923160813));
		wantQ = matcher.IsSameInitial(jobQ, StringResources.GetString(923160234));
		info = 0;
		if (!wantU && !matcher.IsSameInitial(jobU, StringResources.GetString(923160896)))
		{
			info = -1;
		}
		else if (!wantV && !matcher.IsSameInitial(jobV, StringResources.GetString(923160896)))
		{
			info = -2;
		}
		else if (!wantQ && !matcher.IsSameInitial(jobQ, StringResources.GetString(923160896)))
		{
			info = -3;
		}
		else if (m < 0)
		{
			info = -4;
		}
		else if (n < 0)
		{
			info = -5;
		}
		else if (p < 0)
		{
			info = -6;
		}
		else if (lda < Math.Max(1, m))
		{
			info = -10;
		}
		else if (ldb < Math.Max(1, p))
		{
			info = -12;
		}
		else if (ldu < 1 || (wantU && ldu < m))
		{
			info = -16;
		}
		else if (ldv < 1 || (wantV && ldv < p))
		{
			info = -18;
		}
		else if (ldq < 1 || (wantQ && ldq < n))
		{
			info = -20;
		}
		// The checks stop at the first failure. info is then negative, its magnitude goes to the
		// error log, and the method returns before any array is read or written.
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159834), -info);
			return;
		}
		// Both norm computations use work as scratch space, so work is overwritten before the
		// preprocessing stage receives it.
		normA = normCalculator.ComputeNorm(StringResources.GetString(923159821), m, n, a, offsetA, lda, ref work, offsetWork);
		normB = normCalculator.ComputeNorm(StringResources.GetString(923159821), p, n, b, offsetB, ldb, ref work, offsetWork);
		ulp = adapterFactory.GetParameter(StringResources.GetString(923159813));
		safeMin = adapterFactory.GetParameter(StringResources.GetString(923159797));
		// Each tolerance is the larger dimension times the norm times the first parameter. The
		// norm is raised to at least the second parameter, so a zero matrix still gets a nonzero
		// bound whenever that parameter is positive. For example, m = 4, n = 3, normA = 2 and a
		// first parameter of 1e-16 give tolA = 8e-16.
		tolA = Math.Max(m, n) * Math.Max(normA, safeMin) * ulp;
		tolB = Math.Max(p, n) * Math.Max(normB, safeMin) * ulp;
		// work is handed to Preprocess as two slices: one starting at offsetWork and one starting
		// n entries later.
		solver.Preprocess(jobU, jobV, jobQ, m, p, n, ref a, offsetA, lda, ref b, offsetB, ldb, tolA, tolB, ref k, ref l, ref u, offsetU, ldu, ref v, offsetV, ldv, ref q, offsetQ, ldq, ref iwork, offsetIwork, ref work, offsetWork, ref work, n + 1 + workOffset, ref info);
		// Preprocess sets k and l, and they are passed to Solve by value.
		valueSolver.Solve(jobU, jobV, jobQ, m, p, n, k, l, ref a, offsetA, lda, ref b, offsetB, ldb, tolA, tolB, ref alpha, offsetAlpha, ref beta, offsetBeta, ref u, offsetU, ldu, ref v, offsetV, ldv, ref q, offsetQ, ldq, ref work, offsetWork, ref ncycle, ref info);
		// alpha is copied into work, so the sort below reorders the copy and leaves alpha in its
		// original order.
		workspace.Copy(n, alpha, offsetAlpha, 1, ref work, offsetWork, 1);
		// Only entries k+1 through k+limit are sorted, where limit = min(l, m - k). When limit is
		// zero or negative, nothing here writes to iwork.
		limit = Math.Min(l, m - k);
		i = 1;
		// This is a selection sort into descending order. Each pass swaps the largest remaining
		// value into slot i and stores in iwork[k+i] the 1-based position it came from, so iwork
		// holds swaps to replay in order. For k = 0 and values 0.2, 0.9, 0.5: pass 1 swaps 1 and 2
		// (iwork 2), pass 2 swaps 2 and 3 (iwork 3), and pass 3 keeps 3, giving 0.9, 0.5, 0.2.
		while (i <= limit)
		{
			maxIndex = i;
			maxValue = work[k + i + workOffset];
			j = i + 1;
			while (j <= limit)
			{
				value = work[k + j + workOffset];
				// The strict > keeps the earliest of equal values, so a tie leaves iwork[k+i] =
				// k+i.
				if (value > maxValue)
				{
					maxIndex = j;
					maxValue = value;
				}
				j++;
			}
			if (maxIndex != i)
			{
				work[k + maxIndex + workOffset] = work[k + i + workOffset];
				work[k + i + workOffset] = maxValue;
				iwork[k + i + iworkOffset] = k + maxIndex;
			}
			else
			{
				iwork[k + i + iworkOffset] = k + i;
			}
			i++;
		}
	}
}
