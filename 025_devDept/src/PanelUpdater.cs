using System;

internal sealed class PanelUpdater
{
	private RowFactorizer unblockedFactorizer;

	private BlockReflector reflectorApplier;

	private ReflectorFactorBuilder factorBuilder;

	private ErrorSink errorSink;

	private BlockSizeAdvisor advisor;

	public PanelUpdater(RowFactorizer factorizer, BlockReflector reflector, ReflectorFactorBuilder builder, ErrorSink sink, BlockSizeAdvisor sizeAdvisor)
	{
		unblockedFactorizer = factorizer;
		reflectorApplier = reflector;
		factorBuilder = builder;
		errorSink = sink;
		advisor = sizeAdvisor;
	}

	public PanelUpdater()
	{
		FirstLetterComparer comparer = new FirstLetterComparer();
		ErrorSink sink = new ErrorSink();
		SettingsStore settings = new SettingsStore();
		HypotHelper hypot = new HypotHelper();
		NormHelper norms = new NormHelper();
		ArrayScaler scaler = new ArrayScaler();
		WorkspaceBuffer buffer = new WorkspaceBuffer();
		FloatingPointProbe probe = new FloatingPointProbe();
		CharMatcher matcher = new CharMatcher();
		Pipeline pipeline = new Pipeline(comparer, sink);
		BandUpdater bandUpdater = new BandUpdater(sink);
		BeamAssembler assembler = new BeamAssembler(pipeline, bandUpdater, comparer);
		EdgeTable edges = new EdgeTable(settings);
		SeriesSolver series = new SeriesSolver(settings);
		VertexTable vertices = new VertexTable(settings);
		TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
		ReflectorGenerator generator = new ReflectorGenerator(new Evaluator2(comparer, topology), hypot, norms, scaler);
		RowFactorizer factorizer = new RowFactorizer(assembler, generator, sink);
		MatrixMultiplier multiplier = new MatrixMultiplier(comparer, sink);
		TriangularKernel kernel = new TriangularKernel(comparer, sink);
		BlockReflector reflector = new BlockReflector(comparer, buffer, multiplier, kernel);
		TriangularVectorOps vectorOps = new TriangularVectorOps(comparer, sink);
		ReflectorFactorBuilder builder = new ReflectorFactorBuilder(pipeline, vectorOps, comparer);
		BlockSizeAdvisor sizeAdvisor = new BlockSizeAdvisor(probe, matcher);
		unblockedFactorizer = factorizer;
		reflectorApplier = reflector;
		factorBuilder = builder;
		errorSink = sink;
		advisor = sizeAdvisor;
	}

	/// <summary>
	/// Blocked factorization of a rows x cols matrix from the bottom up, which gives the RQ form.
	/// With workLength = -1, it only writes the optimal workspace size to work[0] and returns.
	/// </summary>
	public void UpdatePanel(int rows, int cols, ref double[] matrix, int matrixOffset, int lda, ref double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info)
	{
		int minDim = 0;
		int blockSize = 0;
		int workSize = 0;
		int optimalWork = 0;
		int crossover = 0;
		int minBlockSize = 0;
		int ldwork = 0;
		int innerInfo = 0;
		int remainingRows;
		int remainingCols;
		int matrixShift = -1 - lda + matrixOffset;
		int tauShift = -1 + tauOffset;
		int workShift = -1 + workOffset;
		info = 0;
		// A workspace query is marked by workLength == -1, the same convention as the LAPACK
		// routines that share this argument layout.
		bool query = workLength == -1;
		if (rows < 0)
		{
			info = -1;
		}
		else if (cols < 0)
		{
			info = -2;
		}
		else if (lda < Math.Max(1, rows))
		{
			info = -4;
		}
		if (info == 0)
		{
			minDim = Math.Min(rows, cols);
			if (minDim == 0)
			{
				optimalWork = 1;
			}
			else
			{
				blockSize = advisor.QueryBlockSize(1, StringLookup.GetString(1159773810), StringLookup.GetString(1159766025), rows, cols, -1, -1);
				optimalWork = rows * blockSize;
			}
			// The suggested workspace size is written even when the call later fails its size
			// check.
			work[1 + workShift] = optimalWork;
			if (workLength < Math.Max(1, rows) && !query)
			{
				info = -7;
			}
		}
		if (info != 0)
		{
			errorSink.Report(StringLookup.GetString(1159773810), -info);
			return;
		}
		if (query || minDim == 0)
		{
			return;
		}
		minBlockSize = 2;
		crossover = 1;
		workSize = rows;
		// Blocking is used only when the advised block size is between 2 and minDim and the
		// crossover point is still below minDim. If the workspace is too small, the block size
		// shrinks to what fits. For example, workLength 640 with 64 rows gives blocks of 10.
		if (blockSize > 1 && blockSize < minDim)
		{
			crossover = Math.Max(0, advisor.QueryBlockSize(3, StringLookup.GetString(1159773810), StringLookup.GetString(1159766025), rows, cols, -1, -1));
			if (crossover < minDim)
			{
				ldwork = rows;
				workSize = ldwork * blockSize;
				if (workLength < workSize)
				{
					blockSize = workLength / ldwork;
					minBlockSize = Math.Max(2, advisor.QueryBlockSize(2, StringLookup.GetString(1159773810), StringLookup.GetString(1159766025), rows, cols, -1, -1));
				}
			}
		}
		if (blockSize >= minBlockSize && blockSize < minDim && crossover < minDim)
		{
			// Blocks are processed from the last one back toward the first. For example, minDim
			// 100, crossover 10 and blockSize 32 give starts at 65, 33 and 1, leaving no rows or
			// columns for the final unblocked step.
			int lastBlockStart = (minDim - crossover - 1) / blockSize * blockSize;
			int processed = Math.Min(minDim, lastBlockStart + blockSize);
			int blockStart = minDim - processed + lastBlockStart + 1;
			while ((-blockSize >= 0) ? (blockStart <= minDim - processed + 1) : (blockStart >= minDim - processed + 1))
			{
				int currentBlock = Math.Min(minDim - blockStart + 1, blockSize);
				unblockedFactorizer.Factor(currentBlock, cols - minDim + blockStart + currentBlock - 1, ref matrix, rows - minDim + blockStart + lda + matrixShift, lda, ref tau, blockStart + tauShift, ref work, workOffset, ref innerInfo);
				// The reflectors are applied to the rows above the current block, which must first
				// be formed into block form using work as the triangular factor. The first block
				// has no rows above it.
				if (rows - minDim + blockStart > 1)
				{
					factorBuilder.BuildFactor(StringLookup.GetString(1159773447), StringLookup.GetString(1159774181), cols - minDim + blockStart + currentBlock - 1, currentBlock, ref matrix, rows - minDim + blockStart + lda + matrixShift, lda, tau, blockStart + tauShift, ref work, workOffset, ldwork);
					reflectorApplier.Apply(StringLookup.GetString(1159774063), StringLookup.GetString(1159766185), StringLookup.GetString(1159773447), StringLookup.GetString(1159774181), rows - minDim + blockStart - 1, cols - minDim + blockStart + currentBlock - 1, currentBlock, matrix, rows - minDim + blockStart + lda + matrixShift, lda, work, workOffset, ldwork, ref matrix, matrixOffset, lda, ref work, currentBlock + 1 + workShift, ldwork);
				}
				blockStart -= blockSize;
			}
			// What is left is the top-left part that the blocked loop did not reach. The unblocked
			// routine finishes it.
			remainingRows = rows - minDim + blockStart + blockSize - 1;
			remainingCols = cols - minDim + blockStart + blockSize - 1;
		}
		else
		{
			remainingRows = rows;
			remainingCols = cols;
		}
		if (remainingRows > 0 && remainingCols > 0)
		{
			unblockedFactorizer.Factor(remainingRows, remainingCols, ref matrix, matrixOffset, lda, ref tau, tauOffset, ref work, workOffset, ref innerInfo);
		}
		// work[0] returns the workspace size actually used for this call.
		work[1 + workShift] = workSize;
	}
}
