/// <summary>
/// Holds the collaborators for a pivoted, blocked factorization of a column-major matrix and runs
/// it in SolveBlockSystem. The parameterless constructor builds the whole object graph itself. The
/// other constructor takes the parts ready-made. SolveBlockSystem validates its arguments and
/// answers workspace queries. It moves the columns flagged in pivots to the front and hands them to
/// tridiagonalSolver and bandRunner. It then processes the remaining columns in blocks with
/// qrUpdateSolver and finishes the rest with blockRunner.
/// </summary>
sealed class BlockSolverHost {
	TridiagonalSolver tridiagonalSolver;
	BlockRunner blockRunner;
	QrUpdateSolver qrUpdateSolver;
	BandRunner bandRunner;
	ColumnCopier columnCopier;
	ErrorSink errorSink;
	WorkspaceAllocator2 workspaceAllocator;
	IntegerScaler integerScaler;
	public BlockSolverHost(TridiagonalSolver tridiagonal, BlockRunner block, QrUpdateSolver qrUpdate, BandRunner band, ColumnCopier copier, ErrorSink errors, WorkspaceAllocator2 allocator, IntegerScaler scaler) {
		tridiagonalSolver = tridiagonal;
		blockRunner = block;
		qrUpdateSolver = qrUpdate;
		bandRunner = band;
		columnCopier = copier;
		errorSink = errors;
		workspaceAllocator = allocator;
		integerScaler = scaler;
	}
	/// <summary>
	/// Builds the dependency graph. The same errors, comparer, allocator and assembler instances go
	/// to several solvers, so an error from any of them reaches the single sink kept in errorSink.
	/// </summary>
	public BlockSolverHost() {
		FirstLetterComparer comparer = new FirstLetterComparer();
		ErrorSink errors = new ErrorSink();
		SettingsStore settings = new SettingsStore();
		BufferSet buffers = new BufferSet();
		IntegerScaler scaler = new IntegerScaler();
		ArrayScaler arrayScaler = new ArrayScaler();
		WorkspaceBuffer scratch = new WorkspaceBuffer();
		FloatingPointProbe probe = new FloatingPointProbe();
		SequenceBuilder sequence = new SequenceBuilder();
		ColumnCopier copier = new ColumnCopier();
		FactorizationHelper factorization = new FactorizationHelper();
		MatrixVectorPipeline pipeline = new MatrixVectorPipeline(comparer, errors);
		BandUpdater bandUpdater = new BandUpdater(errors);
		BeamAssembler assembler = new BeamAssembler(pipeline, bandUpdater, comparer);
		EdgeTable edges = new EdgeTable(settings);
		SeriesSolver series = new SeriesSolver(settings);
		VertexTable vertices = new VertexTable(settings);
		TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
		Evaluator2 evaluator = new Evaluator2(comparer, topology);
		NewtonStepper stepper = new NewtonStepper(evaluator, buffers, scaler, arrayScaler);
		ReflectorRunner reflectorRunner = new ReflectorRunner(assembler, stepper, errors);
		MatrixProductKernel multiplier = new MatrixProductKernel(comparer, errors);
		TriangularKernel triangularKernel = new TriangularKernel(comparer, errors);
		WorkspaceBuilder workspaceBuilder = new WorkspaceBuilder(comparer, scratch, multiplier, triangularKernel);
		SignHelper signHelper = new SignHelper(comparer, errors);
		BandedStepApplier stepApplier = new BandedStepApplier(pipeline, signHelper, comparer);
		WorkspaceAllocator2 allocator = new WorkspaceAllocator2(probe, sequence);
		TridiagonalSolver tridiagonal = new TridiagonalSolver(reflectorRunner, workspaceBuilder, stepApplier, errors, allocator);
		BlockRunner block = new BlockRunner(assembler, stepper, copier, factorization, evaluator, scaler);
		QrUpdateSolver qrUpdate = new QrUpdateSolver(multiplier, pipeline, stepper, copier, factorization, evaluator, scaler);
		StepPlanner planner = new StepPlanner(comparer, assembler, errors);
		BandRunner band = new BandRunner(comparer, allocator, workspaceBuilder, stepApplier, planner, errors);
		tridiagonalSolver = tridiagonal;
		blockRunner = block;
		qrUpdateSolver = qrUpdate;
		bandRunner = band;
		columnCopier = copier;
		errorSink = errors;
		workspaceAllocator = allocator;
		integerScaler = scaler;
	}
	/// <summary>
	/// Arrays use 1-based, column-major indexing through the Base values. With matrixOffset 0 and
	/// leadingDimension 5, element (1,1) sits at 1 + 1*5 + (-1 - 5) = 0. On return work[1] holds a
	/// workspace size, and info is negative for a bad argument.
	/// </summary>
	public void SolveBlockSystem(int rows, int columns, ref double[] matrix, int matrixOffset, int leadingDimension, ref int[] pivots, int pivotOffset, ref double[] tau, int tauOffset, ref double[] work, int workOffset, int workLength, ref int info) {
		int column = 0;
		int fixedCount = 0;
		int requiredWork = 0;
		int optimalWork = 0;
		int blockSize = 0;
		int minimumBlock = 0;
		int minimumWork = 0;
		int crossover = 0;
		int freeRows = 0;
		int freeColumns = 0;
		int freeMinDimension = 0;
		int minDimension = 0;
		int factored = 0;
		int currentBlock = 0;
		int blockEnd = 0;
		int processed = 0;
		bool query = false;
		int matrixBase = -1 - leadingDimension + matrixOffset;
		int pivotBase = -1 + pivotOffset;
		int tauBase = -1 + tauOffset;
		int workBase = -1 + workOffset;
		info = 0;
		// A workLength of -1 is a size query: only work[1] is written.
		query = workLength == -1;
		// Each invalid argument sets info to minus its parameter position (rows 1, columns 2,
		// leadingDimension 4, workLength 8). The first failing check wins.
		if (rows < 0) {
			info = -1;
		} else if (columns < 0) {
			info = -2;
		} else if (leadingDimension < System.Math.Max(1, rows)) {
			info = -4;
		}
		if (info == 0) {
			minDimension = System.Math.Min(rows, columns);
			if (minDimension == 0) {
				requiredWork = 1;
				optimalWork = 1;
			} else {
				// Example: columns 10 and a block size of 32 give requiredWork 31 and optimalWork
				// 20 + 11*32 = 372.
				requiredWork = 3 * columns + 1;
				blockSize = workspaceAllocator.rmw(1, StringLookup.GetString(1159774203), StringLookup.GetString(1159766025), rows, columns, -1, -1);
				optimalWork = 2 * columns + (columns + 1) * blockSize;
			}
			// Written before the length check, so the caller sees the optimal size even when
			// workLength is too small.
			work[1 + workBase] = optimalWork;
			if (workLength < requiredWork && !query) {
				info = -8;
			}
		}
		if (info != 0) {
			errorSink.ReportIllegalValue(StringLookup.GetString(1159773875), -info);
			return;
		}
		if (query) {
			return;
		}
		if (minDimension == 0) {
			return;
		}
		// A pivots entry that is nonzero on input marks a column to move to the front. On output
		// each entry holds a column number. Example with pivots 0,1,0,1: column 2 goes to slot 1
		// and column 4 to slot 2. This leaves pivots 2,4,3,1 and, after the decrement, fixedCount
		// 2.
		fixedCount = 1;
		for (column = 1; column <= columns; column++) {
			if (pivots[column + pivotBase] != 0) {
				if (column != fixedCount) {
					columnCopier.aasq(rows, ref matrix, 1 + column * leadingDimension + matrixBase, 1, ref matrix, 1 + fixedCount * leadingDimension + matrixBase, 1);
					pivots[column + pivotBase] = pivots[fixedCount + pivotBase];
					pivots[fixedCount + pivotBase] = column;
				} else {
					pivots[column + pivotBase] = column;
				}
				fixedCount++;
			} else {
				pivots[column + pivotBase] = column;
			}
		}
		// The loop leaves fixedCount one past the last moved column.
		fixedCount--;
		if (fixedCount > 0) {
			factored = System.Math.Min(rows, fixedCount);
			tridiagonalSolver.tmo(rows, factored, ref matrix, matrixOffset, leadingDimension, ref tau, tauOffset, ref work, workOffset, workLength, ref info);
			// Each call leaves its own workspace need in work[1], which is folded into
			// requiredWork before later steps overwrite it.
			requiredWork = System.Math.Max(requiredWork, System.Convert.ToInt32(System.Math.Truncate(work[1 + workBase])));
			if (factored < columns) {
				bandRunner.tth(StringLookup.GetString(1159766238), StringLookup.GetString(1159773984), rows, columns - factored, factored, ref matrix, matrixOffset, leadingDimension, tau, tauOffset, ref matrix, 1 + (factored + 1) * leadingDimension + matrixBase, leadingDimension, ref work, workOffset, workLength, ref info);
				requiredWork = System.Math.Max(requiredWork, System.Convert.ToInt32(System.Math.Truncate(work[1 + workBase])));
			}
		}
		// Only the columns after the fixed ones, from row fixedCount+1 down, remain to factor.
		if (fixedCount < minDimension) {
			freeRows = rows - fixedCount;
			freeColumns = columns - fixedCount;
			freeMinDimension = minDimension - fixedCount;
			blockSize = workspaceAllocator.rmw(1, StringLookup.GetString(1159774203), StringLookup.GetString(1159766025), freeRows, freeColumns, -1, -1);
			minimumBlock = 2;
			crossover = 0;
			if (blockSize > 1 && blockSize < freeMinDimension) {
				crossover = System.Math.Max(0, workspaceAllocator.rmw(3, StringLookup.GetString(1159774203), StringLookup.GetString(1159766025), freeRows, freeColumns, -1, -1));
				if (crossover < freeMinDimension) {
					minimumWork = 2 * freeColumns + (freeColumns + 1) * blockSize;
					requiredWork = System.Math.Max(requiredWork, minimumWork);
					// With too little workspace the block size shrinks to what fits. For example,
					// freeColumns 10 and workLength 200 give (200 - 20) / 11 = 16, and blocking
					// then runs only if that is at least minimumBlock.
					if (workLength < minimumWork) {
						blockSize = (workLength - 2 * freeColumns) / (freeColumns + 1);
						minimumBlock = System.Math.Max(2, workspaceAllocator.rmw(2, StringLookup.GetString(1159774203), StringLookup.GetString(1159766025), freeRows, freeColumns, -1, -1));
					}
				}
			}
			// Each free column's igo value over its free rows is stored twice, in work[column] and
			// work[columns+column], and both copies are passed to the update routines.
			for (column = fixedCount + 1; column <= columns; column++) {
				work[column + workBase] = integerScaler.igo(freeRows, matrix, fixedCount + 1 + column * leadingDimension + matrixBase, 1);
				work[columns + column + workBase] = work[column + workBase];
			}
			if (blockSize >= minimumBlock && blockSize < freeMinDimension && crossover < freeMinDimension) {
				column = fixedCount + 1;
				blockEnd = minDimension - crossover;
				// UpdateQrFactors reports through processed how many columns it handled. The loop
				// advances by that amount up to blockEnd, which leaves the last crossover columns
				// for the unblocked step.
				while (column <= blockEnd) {
					currentBlock = System.Math.Min(blockSize, blockEnd - column + 1);
					qrUpdateSolver.UpdateQrFactors(rows, columns - column + 1, column - 1, currentBlock, ref processed, ref matrix, 1 + column * leadingDimension + matrixBase, leadingDimension, ref pivots, column + pivotBase, ref tau, column + tauBase, ref work, column + workBase, ref work, columns + column + workBase, ref work, 2 * columns + 1 + workBase, ref work, 2 * columns + currentBlock + 1 + workBase, columns - column + 1);
					column += processed;
				}
			} else {
				column = fixedCount + 1;
			}
			// Any columns left go to blockRunner.aasp: the tail after blocking, or every free
			// column when blocking is skipped.
			if (column <= minDimension) {
				blockRunner.aasp(rows, columns - column + 1, column - 1, ref matrix, 1 + column * leadingDimension + matrixBase, leadingDimension, ref pivots, column + pivotBase, ref tau, column + tauBase, ref work, column + workBase, ref work, columns + column + workBase, ref work, 2 * columns + 1 + workBase);
			}
		}
		// Reports the largest workspace any step asked for.
		work[1 + workBase] = requiredWork;
	}
}
