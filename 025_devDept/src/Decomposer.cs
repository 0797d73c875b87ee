using System;

internal sealed class Decomposer
{
	private MatrixKernel matrixKernel;

	private PanelFactorizer panelFactorizer;

	private TriangularSolver2 solver;

	private ErrorSink errors;

	private BlockSizeProvider blockSizes;

	public Decomposer(MatrixKernel matrixKernel, PanelFactorizer panelFactorizer, TriangularSolver2 solver, ErrorSink errors, BlockSizeProvider blockSizes)
	{
		this.matrixKernel = matrixKernel;
		this.panelFactorizer = panelFactorizer;
		this.solver = solver;
		this.errors = errors;
		this.blockSizes = blockSizes;
	}

	public Decomposer()
	{
		FirstLetterComparer comparer = new FirstLetterComparer();
		WorkspaceBuffer scratch = new WorkspaceBuffer();
		ErrorSink errorSink = new ErrorSink();
		ArrayScaler scaler = new ArrayScaler();
		FloatingPointProbe probe = new FloatingPointProbe();
		EnvironmentInfo environment = new EnvironmentInfo();
		MatrixMultiplier multiplier = new MatrixMultiplier(comparer, errorSink);
		TriangularKernel triangularKernel = new TriangularKernel(comparer, errorSink);
		MatrixKernel kernel = new MatrixKernel(comparer, scratch, multiplier, triangularKernel);
		Pipeline pipeline = new Pipeline(comparer, errorSink);
		VectorKernel vectorKernel = new VectorKernel(comparer, errorSink);
		PanelFactorizer factorizer = new PanelFactorizer(pipeline, vectorKernel, comparer);
		BandUpdater bandUpdater = new BandUpdater(errorSink);
		TriangularSolver2 triangularSolver = new TriangularSolver2(new BeamAssembler(pipeline, bandUpdater, comparer), scaler, errorSink);
		BlockSizeProvider provider = new BlockSizeProvider(probe, environment);
		matrixKernel = kernel;
		panelFactorizer = factorizer;
		solver = triangularSolver;
		errors = errorSink;
		blockSizes = provider;
	}

	/// <summary>
	/// Builds the explicit matrix from reflectors stored in matrix and tau, using blocks where the
	/// work space allows. A workLength of -1 only reports the optimal size in work[0].
	/// </summary>
	public void Decompose(int rows, int columns, int reflectors, ref double[] matrix, int matrixOffset, int leadingDimension, double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info)
	{
		bool query = false;
		int workspace = 0;
		int ldWork = 0;
		int lastBlock = 0;
		int innerInfo = 0;
		int column = 0;
		int optimalWork = 0;
		int crossover = 0;
		int blockSize = 0;
		int minBlock = 0;
		int blockCount = 0;
		// The bases shift to one-based indexing, so element (i, j) is matrix[i +
		// j*leadingDimension + matrixBase].
		int matrixBase = -1 - leadingDimension + matrixOffset;
		int tauBase = -1 + tauOffset;
		int workBase = -1 + workOffset;
		info = 0;
		blockSize = blockSizes.GetBlockSize(1, StringLookup.GetString(1159773495), StringLookup.GetString(1159766025), rows, columns, reflectors, -1);
		optimalWork = Math.Max(1, rows) * blockSize;
		work[workBase + 1] = optimalWork;
		query = workLength == -1;
		// A negative info value names the position of the bad argument, and the error sink
		// receives it as a positive number.
		if (rows < 0)
		{
			info = -1;
		}
		else if (columns < rows)
		{
			info = -2;
		}
		else if (reflectors < 0 || reflectors > rows)
		{
			info = -3;
		}
		else if (leadingDimension < Math.Max(1, rows))
		{
			info = -5;
		}
		else if (workLength < Math.Max(1, rows) && !query)
		{
			info = -8;
		}
		if (info != 0)
		{
			errors.Report(StringLookup.GetString(1159773495), -info);
			return;
		}
		if (query)
		{
			return;
		}
		if (rows <= 0)
		{
			work[workBase + 1] = 1.0;
			return;
		}
		minBlock = 2;
		crossover = 0;
		workspace = rows;
		// Blocking is used only when a block is smaller than the reflector count and the crossover
		// point leaves at least one block.
		if (blockSize > 1 && blockSize < reflectors)
		{
			crossover = Math.Max(0, blockSizes.GetBlockSize(3, StringLookup.GetString(1159773495), StringLookup.GetString(1159766025), rows, columns, reflectors, -1));
			if (crossover < reflectors)
			{
				ldWork = rows;
				workspace = ldWork * blockSize;
				if (workLength < workspace)
				{
					// With too little work space the block shrinks to what fits. If it falls below
					// minBlock, the unblocked path is taken.
					blockSize = workLength / ldWork;
					minBlock = Math.Max(2, blockSizes.GetBlockSize(2, StringLookup.GetString(1159773495), StringLookup.GetString(1159766025), rows, columns, reflectors, -1));
				}
			}
		}
		if (blockSize >= minBlock && blockSize < reflectors && crossover < reflectors)
		{
			// Example: reflectors 10, crossover 2 and blockSize 3 give lastBlock 6 and blockCount
			// 9.
			lastBlock = (reflectors - crossover - 1) / blockSize * blockSize;
			blockCount = Math.Min(reflectors, lastBlock + blockSize);
			int j = 1;
			while (j <= blockCount)
			{
				column = j * leadingDimension + matrixBase;
				int i = blockCount + 1;
				while (i <= rows)
				{
					matrix[i + column] = 0.0;
					i++;
				}
				j++;
			}
		}
		else
		{
			blockCount = 0;
		}
		// The trailing part past blockCount is processed unblocked first, and the blocks then run
		// backwards over it.
		if (blockCount < rows)
		{
			solver.SolveTriangular(rows - blockCount, columns - blockCount, reflectors - blockCount, ref matrix, blockCount + 1 + (blockCount + 1) * leadingDimension + matrixBase, leadingDimension, tau, blockCount + 1 + tauBase, ref work, workOffset, ref innerInfo);
		}
		if (blockCount > 0)
		{
			int start = lastBlock + 1;
			// blockSize is positive here, so this loop walks start downward while start >= 1.
			while (-blockSize >= 0 ? (start <= 1) : (start >= 1))
			{
				int width = Math.Min(blockSize, reflectors - start + 1);
				if (start + width <= rows)
				{
					panelFactorizer.FormTriangular(StringLookup.GetString(1159774140), StringLookup.GetString(1159774181), columns - start + 1, width, ref matrix, start + start * leadingDimension + matrixBase, leadingDimension, tau, start + tauBase, ref work, workOffset, ldWork);
					matrixKernel.ApplyReflector(StringLookup.GetString(1159774063), StringLookup.GetString(1159773984), StringLookup.GetString(1159774140), StringLookup.GetString(1159774181), rows - start - width + 1, columns - start + 1, width, matrix, start + start * leadingDimension + matrixBase, leadingDimension, work, workOffset, ldWork, ref matrix, start + width + start * leadingDimension + matrixBase, leadingDimension, ref work, width + 1 + workBase, ldWork);
				}
				solver.SolveTriangular(width, columns - start + 1, width, ref matrix, start + start * leadingDimension + matrixBase, leadingDimension, tau, start + tauBase, ref work, workOffset, ref innerInfo);
				int j = 1;
				while (j <= start - 1)
				{
					column = j * leadingDimension + matrixBase;
					int i = start;
					while (i <= start + width - 1)
					{
						matrix[i + column] = 0.0;
						i++;
					}
					j++;
				}
				start += -blockSize;
			}
		}
		// On exit, work[0] holds the workspace size that was used.
		work[workBase + 1] = workspace;
	}
}
