/*
 * Turns a one-based pair of diagonal and off-diagonal arrays into non-negative values written back
 * over the diagonal. Counts of zero, one and two are handled inline. When every off-diagonal entry
 * is zero, the absolute diagonal goes straight to the normalizer's SortInPlace. Otherwise both
 * arrays are interleaved into work, scaled, squared and handed to the processor, whose output is
 * square-rooted and scaled back. The parameterless constructor wires one matcher, error log and
 * adapter factory into every component that takes them.
 */
using System;

internal sealed class EigenSolver
{
	private WorkspaceBuffer workspace;
	private BlasRoutines blas;
	private Initializer initializer;
	private Processor processor;
	private Normalizer normalizer;
	private ErrorLog errorLog;
	private AdapterFactory adapters;

	public EigenSolver(WorkspaceBuffer workspaceBuffer, BlasRoutines blasRoutines, Initializer init, Processor proc, Normalizer norm, ErrorLog log, AdapterFactory factory)
	{
		workspace = workspaceBuffer;
		blas = blasRoutines;
		initializer = init;
		processor = proc;
		normalizer = norm;
		errorLog = log;
		adapters = factory;

	}

	/// <summary>
	/// Builds the whole collaborator graph itself, sharing one Context among the machine
	/// parameters, array reader, level estimator and pipeline.
	/// </summary>
	public EigenSolver()
	{
		WorkspaceBuffer workspaceBuffer = new WorkspaceBuffer();
		BlasRoutines blasRoutines = new BlasRoutines();

		StringMatcher matcher;
		matcher = new StringMatcher();

		Context context = new Context();

		ErrorLog log;
		log = new ErrorLog();

		RandomFactory randomFactory = new RandomFactory();

		LimitSet limits = new LimitSet();

		ArrayPool arrayPool = new ArrayPool();

		TimerSource timer = new TimerSource();

		MachineParameters machineParameters;
		machineParameters = new MachineParameters(context);

		ArrayReader arrayReader;
		arrayReader = new ArrayReader(context);

		LevelEstimator levelEstimator;
		levelEstimator = new LevelEstimator(context);

		Pipeline pipeline;
		// Each component is created after the ones its constructor takes: the pipeline before the
		// factory, and the factory before the initializer, spline calculator, evaluator and
		// processor.
		pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);

		AdapterFactory factory;
		factory = new AdapterFactory(matcher, pipeline);

		Initializer init;
		init = new Initializer(matcher, factory, log);

		SplineCoefficientCalculator splineCalculator = new SplineCoefficientCalculator(factory);

		Evaluator2 evaluator;
		evaluator = new Evaluator2(randomFactory, splineCalculator, limits, factory);

		Normalizer norm;
		norm = new Normalizer(matcher, log);

		BufferPool2 bufferPool;
		bufferPool = new BufferPool2(arrayPool, timer);

		Processor proc;
		proc = new Processor(evaluator, norm, log, factory, bufferPool);

		workspace = workspaceBuffer;
		blas = blasRoutines;
		initializer = init;
		processor = proc;
		normalizer = norm;
		errorLog = log;
		adapters = factory;
	}

	/// <summary>
	/// Arrays are addressed one-based through offset minus one, for diagonal, offDiagonal and work
	/// alike. info ends as 0, as -2 for a negative count, or as whatever FitCoefficients leaves.
	/// When FitCoefficients reports non-zero, the diagonal keeps only its absolute values.
	/// </summary>
	public void SolveEigenProblem(int count, ref Double[] diagonal, int diagonalOffset, Double[] offDiagonal,
		int offDiagonalOffset, ref Double[] work, int workOffset, ref int info)
	{
		int i = 0;
		int diagonalShift;
		Double maxValue;
		int workShift;
		Double scale, safeMin;
		int offDiagonalShift;
		Double minValue;

		int status = 0;
		scale = 0;
		safeMin = 0;
		minValue = 0;
		maxValue = 0;
		// With diagonalOffset 0 the shift is -1, so index 1 maps to diagonal[0].
		diagonalShift = -1 + diagonalOffset;
		offDiagonalShift = -1 + offDiagonalOffset;
		workShift = -1 + workOffset;
		info = 0;


		if (count < 0)
		{
			info = -2;
			// The reported position is -info, that is 2.
			errorLog.ReportIllegalValue(StringResources.GetString(923159232), -info);
			return;
		}

		if (count == 0)
		{
			return;
		}
		else if (count == 1)
		{
			// A single value only loses its sign.
			diagonal[1 + diagonalShift] = Math.Abs(diagonal[1 + diagonalShift]);
			return;
		}
		else if (count == 2)
		{
			// ComputeSingularValues receives d1, e1 and d2 and returns minValue and maxValue by
			// reference; the larger is stored first.
			blas.ComputeSingularValues(diagonal[1 + diagonalShift], offDiagonal[1 + offDiagonalShift], diagonal[2 + diagonalShift],
				ref minValue, ref maxValue);
			diagonal[1 + diagonalShift] = maxValue;
			diagonal[2 + diagonalShift] = minValue;
			return;
		}

		maxValue = 0;
		i = 1;

		// offDiagonal has only count-1 entries, so the last diagonal entry is made absolute after
		// the loop.
		for (; i <= count - 1; i++)
		{
			diagonal[i + diagonalShift] = Math.Abs(diagonal[i + diagonalShift]);
			maxValue = Math.Max(maxValue, Math.Abs(offDiagonal[i + offDiagonalShift]));
		}

		diagonal[count + diagonalShift] = Math.Abs(diagonal[count + diagonalShift]);
		// No scaling happens on this path, and status from SortInPlace is not copied into info.
		if (maxValue == 0)
		{
			normalizer.SortInPlace(StringResources.GetString(923159460), count,
				ref diagonal, diagonalOffset, ref status);
			return;
		}

		i = 1;
		// maxValue becomes the largest magnitude over both arrays and serves as the scaling
		// reference.
		for (; i <= count; i++)
		{
			maxValue = Math.Max(maxValue, diagonal[i + diagonalShift]);
		}
		Double epsilon = adapters.GetParameter(StringResources.GetString(923159813));
		safeMin = adapters.GetParameter(StringResources.GetString(923160784));
		scale = Math.Sqrt(epsilon / safeMin);
		// Interleaves with stride 2: for count 3 and workOffset 1, work[1..5] holds d1, e1, d2,
		// e2, d3.
		workspace.CopyVector(count, diagonal, diagonalOffset, 1, ref work, 1 + workShift, 2);
		workspace.CopyVector(count - 1, offDiagonal, offDiagonalOffset, 1, ref work, 2 + workShift, 2);

		// Passes maxValue, then scale, for the 2*count-1 interleaved entries; the later call on
		// the diagonal passes the pair in the opposite order.
		initializer.Scale(StringResources.GetString(923160835), 0, 0, maxValue, scale, 2 * count - 1, 1, ref work, workOffset,
			2 * count - 1, ref status);

		i = 1;

		for (; i <= 2 * count - 1; i++)
		{
			work[i + workShift] = Math.Pow(work[i + workShift], 2);
		}

		// The slot after the last interleaved entry, work[6] in the count-3 example, is zeroed
		// before FitCoefficients reads the array.
		work[2 * count + workShift] = 0;
		processor.FitCoefficients(count, ref work, workOffset, ref info);
		// Only on success are the first count work entries square-rooted into the diagonal and
		// rescaled.
		if (info == 0)
		{
			i = 1;

			for (; i <= count; i++)
			{
				diagonal[i + diagonalShift] = Math.Sqrt(work[i + workShift]);
			}
			initializer.Scale(StringResources.GetString(923160835), 0, 0, scale,
				maxValue, count, 1, ref diagonal, diagonalOffset, count, ref status);
		}
	} //SolveEigenProblem
} // EigenSolver
