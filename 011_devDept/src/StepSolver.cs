/// <summary>
/// Reduces two vectors x and y of length count with GenerateReflector and passes three of the
/// resulting entries to ComputeSingularValues, returning its first output in result. Both vectors
/// are overwritten. The parameterless constructor builds its collaborators and shares one Context
/// among the machine parameters, reader, estimator and pipeline.
/// </summary>
internal sealed class StepSolver
{
	private VectorMath2 vectorMath;
	private Buffer3 buffer;
	private Dispatcher2 dispatcher;
	private BlasRoutines blas;

	public StepSolver(VectorMath2 vectorMath, Buffer3 buffer, Dispatcher2 dispatcher, BlasRoutines blas)
	{
		this.vectorMath = vectorMath;
		this.buffer = buffer;
		this.dispatcher = dispatcher;
		this.blas = blas;
	}

	public StepSolver()
	{
		VectorMath2 vectors = new VectorMath2();
		Buffer3 buffers = new Buffer3();
		StringMatcher matcher = new StringMatcher();
		Context context = new Context();
		MagnitudeCalculator magnitude = new MagnitudeCalculator();
		VectorMath4 vectors4 = new VectorMath4();
		MatrixColumnScaler scaler = new MatrixColumnScaler();
		BlasRoutines routines = new BlasRoutines();
		MachineParameters machine = new MachineParameters(context);
		ArrayReader reader = new ArrayReader(context);
		LevelEstimator estimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machine, reader, estimator);
		Dispatcher2 dispatch = new Dispatcher2(new AdapterFactory(matcher, pipeline), magnitude, vectors4, scaler);
		vectorMath = vectors;
		buffer = buffers;
		dispatcher = dispatch;
		blas = routines;
	}

	public void ComputeResidual(int count, ref double[] x, int xOffset, int incX, ref double[] y, int yOffset, int incY, ref double result)
	{
		int xBase, yBase;
		double alpha = 0d;
		double diagonal = 0d;
		double offDiagonal = 0d;
		double scale = 0d;
		double tau;
		double extra = 0d;
		tau = 0d;
		xBase = -1 + xOffset;
		yBase = -1 + yOffset;
		// Fewer than two elements give a result of 0 and leave x and y untouched.
		if (count <= 1)
		{
			result = 0d;
			return;
		}
		dispatcher.GenerateReflector(count, ref x[1 + xBase], ref x, 1 + incX + xBase, incX, ref tau);
		alpha = x[1 + xBase];
		// x[xOffset] is read as alpha and then set to 1, so x acts as a vector v. The scale
		// -tau·(v·y) is passed with v and y to buffer.Apply.
		x[1 + xBase] = 1d;
		scale = -tau * vectorMath.DotProduct(count, x, xOffset, incX, y, yOffset, incY);
		buffer.Apply(count, scale, x, xOffset, incX, ref y, yOffset, incY);
		// The second reduction covers y from its second element onward, count - 1 entries.
		dispatcher.GenerateReflector(count - 1, ref y[1 + incY + yBase], ref y, 1 + 2 * incY + yBase, incY, ref tau);
		diagonal = y[1 + yBase];
		offDiagonal = y[1 + incY + yBase];
		// The inputs are alpha, y[yOffset] and y[yOffset + incY], and extra is discarded.
		blas.ComputeSingularValues(alpha, diagonal, offDiagonal, ref result, ref extra);
	}
}
