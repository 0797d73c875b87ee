/*
 * Checks the arguments of a bounded solve and divides tolerance and threshold by a common scale.
 * It runs the solver and then the result processor over shared scratch arrays, undoes the scaling
 * and hands rank information to the writer. The components are either passed in or, by the
 * parameterless constructor, built and wired together. Arrays are indexed one-based through base
 * offsets, and info carries the status from the checks into each later call.
 */
#pragma warning disable 1591

internal sealed class ComputationPipeline {

	private WorkspaceBuffer workspace;
	private ResultWriter writer;
	private Initializer initializer;
	private TransientSolver solver;
	private ResultProcessor processor;
	private ErrorLog errorLog;
	#region Constructors
	public ComputationPipeline(WorkspaceBuffer workspace, ResultWriter writer, Initializer initializer, TransientSolver solver, ResultProcessor processor, ErrorLog errorLog) {
		this.workspace = workspace;
		this.writer = writer;
		this.initializer = initializer;
		this.solver = solver;
		this.processor = processor;
		this.errorLog = errorLog;
	}
	#endregion Constructors

	/// <summary>
	/// Builds its own component graph, creating shared instances such as context, matcher,
	/// adapters, errorLog and workspace once and handing them to every component that takes them.
	/// </summary>
	public ComputationPipeline() {
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		ResultWriter writer = new ResultWriter();
		StringMatcher matcher = new StringMatcher();
		Context context = new Context();
		ErrorLog errorLog = new ErrorLog();
		BoundsChecker bounds = new BoundsChecker();
		MagnitudeCalculator magnitude = new MagnitudeCalculator();
		EigenPairSolver eigen = new EigenPairSolver();
		VectorMath2 vector2 = new VectorMath2();
		VectorMath4 vector4 = new VectorMath4();
		MachineParameters machine = new MachineParameters(context);
		ArrayReader reader = new ArrayReader(context);
		LevelEstimator levels = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machine, reader, levels);
		AdapterFactory adapters = new AdapterFactory(matcher, pipeline);
		Initializer initializer = new Initializer(matcher, adapters, errorLog);
		TransientSolver solver = new TransientSolver(workspace, writer, bounds, errorLog, adapters, magnitude);
		Driver driver = new Driver(new ChannelSource(adapters), eigen, adapters);
		AuxiliaryRoutines auxiliary = new AuxiliaryRoutines(matcher);
		ResultProcessor processor = new ResultProcessor(workspace, initializer, driver, auxiliary, errorLog, vector2, context, vector4);
		this.workspace = workspace;
		this.writer = writer;
		this.initializer = initializer;
		this.solver = solver;
		this.processor = processor;
		this.errorLog = errorLog;
	}

	public void RunSimulation(int mode, int rows, int cols, int option, ref double[] values, int valuesOffset, ref double[] lower, int lowerOffset, ref double[] upper, int upperOffset, ref double tolerance, ref double threshold, ref int[] flags, int flagsOffset, ref int[] indices, int indicesOffset, ref int indexCount, ref int[] pivots, int pivotsOffset, int pivotCapacity, ref double[] coefficients, int coefficientsOffset, int leadingDimension, ref double[] jacobian, int jacobianOffset, ref double[] residuals, int residualsOffset, ref double[] gradient, int gradientOffset, ref double[] steps, int stepsOffset, ref int rank, ref double firstNorm, ref double secondNorm, ref double[] work, int workOffset, ref int[] intWork, int intWorkOffset, ref int info) {
		int size;
		double scale;
		int workBase;
		int index = 0;
		int diagonalStart;
		int firstStart;
		int intFirstStart = 0;
		int secondStart;
		int blockSize;
		int valuesBase;
		int intSecondStart = 0;
		diagonalStart = 0;
		secondStart = 0;
		int thirdStart = 0;
		firstStart = 0;
		blockSize = 0;
		size = 0;
		int rankCount = 0;
		int deficiency = 0;
		scale = 0.0;
		// Each base is the offset minus one, so index 1 in values[index + valuesBase] reads
		// values[valuesOffset]. jacobianBase also subtracts one column, so element (i, j) sits at
		// i + j * leadingDimension + jacobianBase.
		valuesBase = -1 + valuesOffset;
		int jacobianBase = -1 - leadingDimension + jacobianOffset;
		workBase = -1 + workOffset;
		int intWorkBase = -1 + intWorkOffset;
		info = 0;

		// Example: rows 2 and cols 3 give size 6, and option 1 makes blockSize 7.
		size = rows + cols + 1;
		blockSize = size + option;

		// check input values
		if (mode < 0 || mode > 1) {
			info = -1;
		} else if (rows < 1) {
			info = -2;
		} else if (cols < 1) {
			info = -3;
		} else if (option < 0 || option > 1) {
			info = -4;
		} else if (pivotCapacity < size) {
			info = -14;
		} else if (leadingDimension < size) {
			info = -16;
		}

		if (info != 0) {
			// On an invalid argument nothing is scaled or solved, and the error log receives the
			// positive position.
			this.errorLog.ReportIllegalValue(StringResources.GetString(923159297), -info);
		} else {
			// set up the pointers for scratch storage
			diagonalStart = 1;
			firstStart = diagonalStart + size;
			secondStart = firstStart + blockSize;
			thirdStart = secondStart + blockSize;
			intFirstStart = 1;
			intSecondStart = intFirstStart + size + size;

			// The scale is the largest absolute value among tolerance, threshold and the first
			// size values. The entry at position rows + 1 is zeroed first, so it never raises the
			// scale. Tolerance 1e-8, threshold 0.5 and largest value 4 give scale 4.
			scale = System.Math.Max(System.Math.Abs(tolerance), System.Math.Abs(threshold));
			values[rows + 1 + valuesBase] = 0.0;
			for (index = 1; index <= size; ++index) {
				if (System.Math.Abs(values[index + valuesBase]) > scale)
					scale = System.Math.Abs(values[index + valuesBase]);
			}
			// The same call runs again after the processor with the two factors swapped, so the
			// solve happens between the two calls.
			this.initializer.Scale(StringResources.GetString(923160835), 0, 0, scale, 1.0, size, 1, ref values, valuesOffset, size, ref info);

			// With scale 4, threshold 0.5 becomes 0.125.
			tolerance = tolerance / scale;
			threshold = threshold / scale;

			this.solver.tsl(mode, rows, cols, option, ref rank, ref values, valuesOffset, ref steps, stepsOffset, ref work, firstStart + workBase, ref lower, lowerOffset, ref work, secondStart + workBase, ref upper, upperOffset, ref work, thirdStart + workBase, tolerance, threshold, ref work, diagonalStart + workBase, ref intWork, intFirstStart + intWorkBase, ref intWork, intSecondStart + intWorkBase, ref flags, flagsOffset, ref indices, indicesOffset, ref indexCount, ref pivots, pivotsOffset, pivotCapacity, ref coefficients, coefficientsOffset, leadingDimension, ref firstNorm, ref secondNorm, ref info);

			// Reads rank and the diagonal and first work blocks after tsl has written them, so it
			// must follow the solver.
			this.processor.qip(mode, rank, ref values, valuesOffset, ref steps, stepsOffset, ref lower, lowerOffset, ref upper, upperOffset, ref residuals, residualsOffset, ref gradient, gradientOffset, leadingDimension, ref work, diagonalStart + workBase, ref work, firstStart + workBase, ref info);

			// In mode 1, values and the diagonal block go to workspace.uwq with the starts of
			// jacobian columns 1 and 2. Note that 1 + leadingDimension + jacobianBase equals
			// jacobianOffset.
			if (mode == 1) {
				this.workspace.uwq(rank, values, valuesOffset, 1, ref jacobian, 1 + leadingDimension + jacobianBase, 1);
				this.workspace.uwq(rank, work, diagonalStart + workBase, 1, ref jacobian, 1 + 2 * leadingDimension + jacobianBase, 1);
			}

			this.initializer.Scale(StringResources.GetString(923160835), 0, 0, 1.0, scale, size, 1, ref values, valuesOffset, size, ref info);

			rankCount = rank;
			// Size 6 with rank 4 gives deficiency 2.
			deficiency = size - rank;

			this.writer.fqd(rankCount, deficiency, values, valuesOffset, 1, -1, ref flags, flagsOffset);
		}
	}
}
