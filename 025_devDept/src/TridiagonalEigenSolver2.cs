/// <summary>
/// Computes n values from a diagonal array and an off-diagonal array and leaves the results in
/// diagonal. Small sizes are handled directly: n = 1 takes the absolute value and n = 2 uses
/// givensRotator.abfa. Larger inputs are interleaved into work, passed through eigenBisector.oww
/// with maxValue and scaleLimit, squared, and handed to vectorRefiner.adbr. Its results are
/// square-rooted back into diagonal and passed through oww again with the two factors swapped.
/// </summary>
sealed class TridiagonalEigenSolver2 {
	WorkspaceBuffer scratchBuffer;
	GivensRotator givensRotator;
	EigenBisector eigenBisector;
	VectorRefiner vectorRefiner;
	ZeroNormHandler zeroNormHandler;
	ErrorSink errorSink;
	Evaluator2 evaluator;
	public TridiagonalEigenSolver2(WorkspaceBuffer scratch, GivensRotator rotator, EigenBisector bisector, VectorRefiner refiner, ZeroNormHandler zeroNorm, ErrorSink errors, Evaluator2 eval) {
		scratchBuffer = scratch;
		givensRotator = rotator;
		eigenBisector = bisector;
		vectorRefiner = refiner;
		zeroNormHandler = zeroNorm;
		errorSink = errors;
		evaluator = eval;
	}
	public TridiagonalEigenSolver2() {
		WorkspaceBuffer scratch = new WorkspaceBuffer();
		GivensRotator rotator = new GivensRotator();
		FirstLetterComparer comparer = new FirstLetterComparer();
		SettingsStore settings = new SettingsStore();
		ErrorSink errors = new ErrorSink();
		PivotHelper pivotHelper = new PivotHelper();
		LineSearchStep lineSearch = new LineSearchStep();
		FloatingPointProbe probe = new FloatingPointProbe();
		SequenceBuilder sequence = new SequenceBuilder();
		EdgeTable edges = new EdgeTable(settings);
		SeriesSolver series = new SeriesSolver(settings);
		VertexTable vertices = new VertexTable(settings);
		TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
		Evaluator2 eval = new Evaluator2(comparer, topology);
		EigenBisector bisector = new EigenBisector(comparer, eval, errors);
		HouseholderReflector reflector = new HouseholderReflector(eval);
		PipelineRunner runner = new PipelineRunner(pivotHelper, reflector, lineSearch, eval);
		ZeroNormHandler zeroNorm = new ZeroNormHandler(comparer, errors);
		WorkspaceAllocator2 allocator = new WorkspaceAllocator2(probe, sequence);
		VectorRefiner refiner = new VectorRefiner(runner, zeroNorm, errors, eval, allocator);
		scratchBuffer = scratch;
		givensRotator = rotator;
		eigenBisector = bisector;
		vectorRefiner = refiner;
		zeroNormHandler = zeroNorm;
		errorSink = errors;
		evaluator = eval;
	}
	/// <summary>
	/// Arrays are 1-based through the Base offsets. For n above 2, work needs at least 2n entries
	/// from workOffset.
	/// </summary>
	public void ComputeEigenvalues(int n, ref double[] diagonal, int diagonalOffset, double[] offDiagonal, int offDiagonalOffset, ref double[] work, int workOffset, ref int info) {
		int i = 0;
		int diagonalBase = -1 + diagonalOffset;
		int offDiagonalBase = -1 + offDiagonalOffset;
		int workBase = -1 + workOffset;
		double scaleLimit = 0d;
		double safeMinimum = 0d;
		double minValue = 0d;
		double maxValue = 0d;
		int status = 0;
		info = 0;
		// A negative n sets info to -2 and reports parameter 2.
		if (n < 0) {
			info = -2;
			errorSink.ReportIllegalValue(StringLookup.GetString(1159772780), -info);
			return;
		}
		if (n == 0) {
			return;
		}
		if (n == 1) {
			diagonal[1 + diagonalBase] = System.Math.Abs(diagonal[1 + diagonalBase]);
			return;
		}
		// abfa returns the two results through minValue and maxValue, and the larger is stored
		// first.
		if (n == 2) {
			givensRotator.abfa(diagonal[1 + diagonalBase], offDiagonal[1 + offDiagonalBase], diagonal[2 + diagonalBase], ref minValue, ref maxValue);
			diagonal[1 + diagonalBase] = maxValue;
			diagonal[2 + diagonalBase] = minValue;
			return;
		}
		maxValue = 0d;
		// Takes absolute values of the diagonal and finds the largest off-diagonal magnitude.
		for (i = 1; i <= n - 1; i++) {
			diagonal[i + diagonalBase] = System.Math.Abs(diagonal[i + diagonalBase]);
			maxValue = System.Math.Max(maxValue, System.Math.Abs(offDiagonal[i + offDiagonalBase]));
		}
		diagonal[n + diagonalBase] = System.Math.Abs(diagonal[n + diagonalBase]);
		// When every off-diagonal entry is zero, only zeroNormHandler.tqy runs, on the absolute
		// diagonal.
		if (maxValue == 0d) {
			zeroNormHandler.tqy(StringLookup.GetString(1159773040), n, ref diagonal, diagonalOffset, ref status);
			return;
		}
		// maxValue becomes the largest magnitude over both arrays and is the factor given to oww.
		for (i = 1; i <= n; i++) {
			maxValue = System.Math.Max(maxValue, diagonal[i + diagonalBase]);
		}
		double epsilon = evaluator.abue(StringLookup.GetString(1159773207));
		safeMinimum = evaluator.abue(StringLookup.GetString(1159766108));
		scaleLimit = System.Math.Sqrt(epsilon / safeMinimum);
		// Stride 2 interleaves the two arrays: for n = 3, work holds d1, e1, d2, e2, d3 in
		// positions 1 to 5.
		scratchBuffer.CopyVector(n, diagonal, diagonalOffset, 1, ref work, 1 + workBase, 2);
		scratchBuffer.CopyVector(n - 1, offDiagonal, offDiagonalOffset, 1, ref work, 2 + workBase, 2);
		eigenBisector.oww(StringLookup.GetString(1159766033), 0, 0, maxValue, scaleLimit, 2 * n - 1, 1, ref work, workOffset, 2 * n - 1, ref status);
		// adbr receives the squared entries, and work[2n], the slot after the last one, is set to
		// zero.
		for (i = 1; i <= 2 * n - 1; i++) {
			work[i + workBase] = System.Math.Pow(work[i + workBase], 2d);
		}
		work[2 * n + workBase] = 0d;
		vectorRefiner.adbr(n, ref work, workOffset, ref info);
		// Square roots undo the squaring. On a nonzero info, diagonal keeps the absolute values
		// set above.
		if (info == 0) {
			for (i = 1; i <= n; i++) {
				diagonal[i + diagonalBase] = System.Math.Sqrt(work[i + workBase]);
			}
			eigenBisector.oww(StringLookup.GetString(1159766033), 0, 0, scaleLimit, maxValue, n, 1, ref diagonal, diagonalOffset, n, ref status);
		}
	}
}
