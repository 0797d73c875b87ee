/*
 * Builds a block of orthogonal rows in place from stored reflectors and tau scalars, using a
 * blocked pass followed by an unblocked pass. ComputeTransform validates arguments, answers
 * workspace-size queries and picks a block size from TuningProvider. It then applies reflector
 * blocks from the bottom up through SeriesApplier, and for each block above the first it builds a
 * triangular factor with TriangularFactorBuilder and updates the rows above through BlockUpdater.
 * Any leading rows the blocks leave over go through one final SeriesApplier call.
 */
using System;

internal sealed class TransformKernelHost
{
	private BlockUpdater blockUpdater;
	private TriangularFactorBuilder factorBuilder;
	private SeriesApplier seriesApplier;
	private ErrorSink display;
	private TuningProvider tuning;

	#region constructors
	public TransformKernelHost(BlockUpdater blockUpdater, TriangularFactorBuilder factorBuilder, SeriesApplier seriesApplier, ErrorSink display, TuningProvider tuning)
	{
		this.blockUpdater = blockUpdater;
		this.factorBuilder = factorBuilder;
		this.seriesApplier = seriesApplier;
		this.display = display;
		this.tuning = tuning;
	}

	/// <summary>
	/// Wires the full kernel graph by hand; one comparer, one ErrorSink, one WorkspaceBuffer and
	/// one SettingsStore are shared by every component that takes them.
	/// </summary>
	public TransformKernelHost()
	{
		FirstLetterComparer comparer = new FirstLetterComparer();
		ErrorSink errorSink;
		WorkspaceBuffer scratch = new WorkspaceBuffer();
		errorSink = new ErrorSink();
		SettingsStore store = new SettingsStore();
		MatrixVectorPipeline pipeline;
		NormKernel norm = new NormKernel();
		HypotCalculator hypot = new HypotCalculator();
		ArrayScaler scaler = new ArrayScaler();
		StridedAxpy axpy = new StridedAxpy();
		FloatingPointProbe probe = new FloatingPointProbe();
		EnvironmentChecker checker = new EnvironmentChecker();
		MatrixProductKernel multiplier = new MatrixProductKernel(comparer, errorSink);
		TriangularKernel triangular = new TriangularKernel(comparer, errorSink);
		BlockUpdater updater = new BlockUpdater(comparer, scratch, multiplier, triangular, errorSink);
		pipeline = new MatrixVectorPipeline(comparer, errorSink);
		TriangularMultiplier triangularMultiplier = new TriangularMultiplier(comparer, errorSink);
		TriangularFactorBuilder builder = new TriangularFactorBuilder(pipeline, triangularMultiplier, errorSink, comparer);
		EdgeTable edges = new EdgeTable(store);
		SeriesSolver solver = new SeriesSolver(store);
		VertexTable vertices = new VertexTable(store);
		TopologyContext topology = new TopologyContext(store, edges, solver, vertices);
		ReflectorGenerator generator = new ReflectorGenerator(new Evaluator2(comparer, topology), norm, hypot, scaler);
		BandUpdater bandUpdater = new BandUpdater(errorSink);
		ReflectorApplier applier = new ReflectorApplier(axpy, scratch, pipeline, bandUpdater, comparer);
		SeriesApplier series = new SeriesApplier(generator, applier);
		TuningProvider tuningProvider = new TuningProvider(probe, checker);
		blockUpdater = updater;
		factorBuilder = builder;
		seriesApplier = series;
		display = errorSink;
		tuning = tuningProvider;
	}
	#endregion

	#region dll methods
	public void ComputeTransform(int count, int order, ref double[] matrix, int matrixOffset, int leading, ref double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info)
	{
		int i, blockSize, workStride, blockWidth, crossover, blockStart, optimalWork, done, matrixShift;
		bool query = false;
		i = 0;
		blockWidth = 0;
		int minWork = 0;
		int rounded = 0;
		blockStart = 0;
		workStride = 0;
		optimalWork = 0;
		int column = 0;
		done = 0;
		blockSize = 0;
		int minBlock = 0;
		crossover = 0;
		// Shifts turn 1-based indices into absolute ones, as row + col*leading + matrixShift and i
		// + tauShift.
		matrixShift = -1 - leading + matrixOffset;
		int tauShift = -1 + tauOffset;
		int workShift = -1 + workOffset;
		info = 0;
		// A workLength of -1 only asks for the optimal workspace size: it is written to
		// work[workOffset] and the method returns.
		query = workLength == -1;
		if (count < 0)
		{
			info = -1;
		}
		else if (order < count)
		{
			info = -2;
		}
		else if (leading < Math.Max(1, count))
		{
			info = -4;
		}
		if (info == 0)
		{
			if (count == 0 || count == order)
			{
				// Square or empty input needs no blocking, so a workspace of one is optimal.
				optimalWork = 1;
			}
			else
			{
				blockSize = tuning.GetParameter(1, StringLookup.GetString(1159773810), StringLookup.GetString(1159766025), count, order, -1, -1);
				optimalWork = count * blockSize;
			}
			work[1 + workShift] = optimalWork;
			// The minimum workspace is max(1,count); the check is skipped for queries and when
			// count equals order.
			if (workLength < Math.Max(1, count) && !query && count != order)
			{
				info = -7;
			}
		}
		if (info != 0)
		{
			display.ReportError(StringLookup.GetString(1159772333), -info);
			return;
		}
		if (query)
		{
			return;
		}
		if (count == 0)
		{
			return;
		}
		if (count == order)
		{
			// With count equal to order, every tau is zeroed and the matrix is left untouched.
			for (i = 1; i <= order; i++)
			{
				tau[i + tauShift] = 0;
			}
			return;
		}
		minBlock = 2;
		crossover = 1;
		minWork = count;
		// Blocking is tried only when the tuned block size lies between 1 and count exclusive, and
		// the crossover is below count.
		if (blockSize > 1 && blockSize < count)
		{
			crossover = Math.Max(0, tuning.GetParameter(3, StringLookup.GetString(1159773810), StringLookup.GetString(1159766025), count, order, -1, -1));
			if (crossover < count)
			{
				workStride = count;
				minWork = workStride * blockSize;
				if (workLength < minWork)
				{
					// Too little workspace shrinks the block to workLength/count; if that falls
					// below the tuned minimum (at least 2), the unblocked path runs instead.
					blockSize = workLength / workStride;
					minBlock = Math.Max(2, tuning.GetParameter(2, StringLookup.GetString(1159773810), StringLookup.GetString(1159766025), count, order, -1, -1));
				}
			}
		}
		if (blockSize >= minBlock && blockSize < count && crossover < count)
		{
			column = Math.Min(count + 1, order);
			// Example: count=10, crossover=5, block=4 gives rounded=4, blockStart=8 and i=7.
			// Blocks of width 4 start at rows 7 and 3, the loop stops at i=-1, and done=2 is left
			// for the final call.
			rounded = (count - crossover - 1) / blockSize * blockSize;
			blockStart = Math.Min(count, rounded + blockSize);
			i = count - blockStart + rounded + 1;
			// The step is -blockSize and blockSize is at least 2, so this always takes the i >=
			// bound branch and walks the blocks downward.
			while (-blockSize >= 0 ? i <= count - blockStart + 1 : i >= count - blockStart + 1)
			{
				blockWidth = Math.Min(count - i + 1, blockSize);
				seriesApplier.ApplyReflectorSeries(blockWidth, order - i + 1, order - count, ref matrix, i + i * leading + matrixShift, leading, ref tau, i + tauShift, ref work, workOffset);
				// The top block has no rows above it, so the factor build and the block update run
				// only when i > 1.
				if (i > 1)
				{
					factorBuilder.Build(StringLookup.GetString(1159773447), StringLookup.GetString(1159774181), order - count, blockWidth, matrix, i + column * leading + matrixShift, leading, tau, i + tauShift, ref work, workOffset, workStride);
					blockUpdater.ApplyUpdate(StringLookup.GetString(1159774063), StringLookup.GetString(1159766185), StringLookup.GetString(1159773447), StringLookup.GetString(1159774181), i - 1, order - i + 1, blockWidth, order - count, matrix, i + column * leading + matrixShift, leading, work, workOffset, workStride, ref matrix, 1 + i * leading + matrixShift, leading, ref work, blockWidth + 1 + workShift, workStride);
				}
				i += -blockSize;
			}
			// Undoes the last step to find the rows that no block covered. It can be 0: with
			// crossover=1, count=10 and block=4, blocks start at rows 9, 5 and 1, and done is 0.
			done = i + blockSize - 1;
		}
		else
		{
			done = count;
		}
		if (done > 0)
		{
			seriesApplier.ApplyReflectorSeries(done, order, order - count, ref matrix, matrixOffset, leading, ref tau, tauOffset, ref work, workOffset);
		}
		// Writes the optimal size again because work was used as scratch during the passes.
		work[1 + workShift] = optimalWork;
	}
	#endregion
}
