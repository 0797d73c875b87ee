/// <summary>
/// Applies a run of reflectors from the last row upward to reduce a trapezoid to triangular form.
/// </summary>
internal sealed class SeriesApplier
{
	public SeriesApplier(ReflectorGenerator generator, ReflectorApplier applier)
	{
		this.generator = generator;
		this.applier = applier;
	}

	public SeriesApplier()
	{
		FirstLetterComparer comparer = new FirstLetterComparer();
		SettingsStore settings = new SettingsStore();
		ErrorSink errorSink = new ErrorSink();
		NumericHelper numeric = new NumericHelper();
		PrecisionHelper precision = new PrecisionHelper();
		ArrayScaler scaler = new ArrayScaler();
		StridedAxpy axpy = new StridedAxpy();
		WorkspaceBuffer scratch = new WorkspaceBuffer();
		EdgeTable edges = new EdgeTable(settings);
		SeriesSolver series = new SeriesSolver(settings);
		VertexTable vertices = new VertexTable(settings);
		TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
		Evaluator2 evaluator = new Evaluator2(comparer, topology);
		ReflectorGenerator generator = new ReflectorGenerator(evaluator, numeric, precision, scaler);
		MatrixVectorKernel pipeline = new MatrixVectorKernel(comparer, errorSink);
		BandUpdater bandUpdater = new BandUpdater(errorSink);
		ReflectorApplier applier = new ReflectorApplier(axpy, scratch, pipeline, bandUpdater, comparer);
		this.generator = generator;
		this.applier = applier;
	}

	public void ApplyReflectorSeries(int rows, int columns, int length, ref double[] matrix, int matrixOffset, int lda, ref double[] tau, int tauOffset, ref double[] work, int workOffset)
	{
		int index = 0;
		// Same 1-based column-major shift as the other reduction routines.
		int shift = -1 - lda + matrixOffset;
		int tauShift = -1 + tauOffset;
		// No rows means no work.
		if (rows == 0)
		{
			return;
		}
		// A square input needs no reflectors: the first 'columns' tau entries are set to zero,
		// meaning identity transforms.
		if (rows == columns)
		{
			index = 1;
			while (index <= columns)
			{
				tau[index + tauShift] = 0.0;
				index++;
			}
			return;
		}
		index = rows;
		while (index >= 1)
		{
			// Each reflector spans the diagonal element plus the last 'length' columns of its row,
			// walking along the row with stride lda.
			this.generator.GenerateReflector(length + 1, ref matrix[index + index * lda + shift], ref matrix, index + (columns - length + 1) * lda + shift, lda, ref tau[index + tauShift]);
			// The transform is applied to the index-1 rows above it, so row 1 updates nothing.
			// work must hold that many entries.
			this.applier.Apply(StringLookup.GetString(1159774063), index - 1, columns - index + 1, length, matrix, index + (columns - length + 1) * lda + shift, lda, tau[index + tauShift], ref matrix, 1 + index * lda + shift, lda, ref work, workOffset);
			index--;
		}
	}

	private ReflectorGenerator generator;

	private ReflectorApplier applier;
}
