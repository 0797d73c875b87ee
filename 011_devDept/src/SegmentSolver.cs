/*
 * Splits a tridiagonal matrix, given as diagonal and offDiagonal, into small blocks, passes each
 * block to reducer and merges neighbouring blocks back together level by level. SearchBestSplit
 * checks its arguments, halves the size until the largest block fits a limit from bufferPool,
 * tears the matrix at each boundary, then merges pairs through sweepCoordinator when job is 2 and
 * through bandedSolver otherwise. Block ends, an index permutation and packing pointers live in
 * iwork, and packed block results live in work. A final pass reorders the values, plus the vectors
 * for jobs 1 and 2, through that permutation.
 */
using System;

internal sealed class SegmentSolver
{
	private WorkspaceBuffer workspace;
	private Builder builder;
	private LayoutConverter layoutConverter;
	private SweepCoordinator sweepCoordinator;
	private BandedSolver2 bandedSolver;
	private Reducer reducer;
	private ErrorLog errorLog;
	private BufferPool2 bufferPool;
	public SegmentSolver(WorkspaceBuffer workspace, Builder builder, LayoutConverter layoutConverter, SweepCoordinator sweepCoordinator, BandedSolver2 bandedSolver, Reducer reducer, ErrorLog errorLog, BufferPool2 bufferPool)
	{
		this.workspace = workspace;
		this.builder = builder;
		this.layoutConverter = layoutConverter;
		this.sweepCoordinator = sweepCoordinator;
		this.bandedSolver = bandedSolver;
		this.reducer = reducer;
		this.errorLog = errorLog;
		this.bufferPool = bufferPool;
	}
	public SegmentSolver()
	{
		// Each helper is created once and handed to every collaborator that needs it, so they all
		// share one workspace, error log and matcher.
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		StringMatcher matcher = new StringMatcher();
		ErrorLog errorLog = new ErrorLog();
		PivotFinder pivotFinder = new PivotFinder();
		Context context = new Context();
		MagnitudeCalculator magnitude = new MagnitudeCalculator();
		ResultWriter resultWriter = new ResultWriter();
		BoundsChecker boundsChecker = new BoundsChecker();
		MatrixColumnScaler columnScaler = new MatrixColumnScaler();
		VectorMath4 vectorMath = new VectorMath4();
		TangentSolver tangentSolver = new TangentSolver();
		SumOfSquaresHelper sumOfSquares = new SumOfSquaresHelper();
		Counter counter = new Counter();
		SymmetricRotationSolver rotationSolver = new SymmetricRotationSolver();
		VectorSwapper swapper = new VectorSwapper();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timer = new TimerSource();
		Builder builder = new Builder(matcher, errorLog);
		LayoutConverter layoutConverter = new LayoutConverter(matcher);
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader arrayReader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
		AdapterFactory adapterFactory = new AdapterFactory(matcher, pipeline);
		TridiagonalEigenSolver eigenSolver = new TridiagonalEigenSolver(pivotFinder, adapterFactory, magnitude, workspace, layoutConverter, resultWriter, boundsChecker, columnScaler, errorLog);
		ChannelSource channelSource = new ChannelSource(adapterFactory);
		SplineSolver splineSolver = new SplineSolver(adapterFactory, tangentSolver, channelSource);
		AuxiliaryRoutines auxiliary = new AuxiliaryRoutines(matcher);
		BlockSolver3 blockSolver = new BlockSolver3(context, vectorMath, workspace, builder, layoutConverter, splineSolver, auxiliary, errorLog);
		SweepCoordinator sweepCoordinator = new SweepCoordinator(workspace, eigenSolver, blockSolver, resultWriter, errorLog);
		GivensSolver givensSolver = new GivensSolver(pivotFinder, adapterFactory, magnitude, workspace, layoutConverter, resultWriter, boundsChecker, columnScaler, errorLog);
		Converter converter = new Converter(context, vectorMath, workspace, splineSolver, errorLog);
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, errorLog);
		BSplineEvaluator evaluator = new BSplineEvaluator(workspace, multiplier, boundsChecker, errorLog);
		BandedSolver2 bandedSolver = new BandedSolver2(builder, givensSolver, converter, evaluator, resultWriter, errorLog);
		Aggregator aggregator = new Aggregator(matcher, sumOfSquares);
		SignalRotator rotator = new SignalRotator(adapterFactory);
		Initializer initializer = new Initializer(matcher, adapterFactory, errorLog);
		SolverHelper solverHelper = new SolverHelper(matcher, errorLog);
		Normalizer normalizer = new Normalizer(matcher, errorLog);
		Reducer reducer = new Reducer(matcher, adapterFactory, aggregator, magnitude, counter, rotationSolver, rotator, initializer, auxiliary, solverHelper, normalizer, swapper, errorLog);
		BufferPool2 bufferPool = new BufferPool2(arrayPool, timer);
		this.workspace = workspace;
		this.builder = builder;
		this.layoutConverter = layoutConverter;
		this.sweepCoordinator = sweepCoordinator;
		this.bandedSolver = bandedSolver;
		this.reducer = reducer;
		this.errorLog = errorLog;
		this.bufferPool = bufferPool;
	}
	public void SearchBestSplit(int job, int rows, int size, ref double[] diagonal, int diagonalOffset, ref double[] offDiagonal, int offDiagonalOffset, ref double[] q, int qOffset, int ldq, ref double[] qStore, int qStoreOffset, int ldqs, ref double[] work, int workOffset, ref int[] iwork, int iworkOffset, ref int info)
	{
		// The bases make indexing 1-based: entry k of diagonal is diagonal[diagonalOffset + k -
		// 1], and element (r, c) of q sits at r + c * ldq + qBase, column-major with leading
		// dimension ldq.
		int dBase = -1 + diagonalOffset;
		int eBase = -1 + offDiagonalOffset;
		int qBase = -1 - ldq + qOffset;
		int qsBase = -1 - ldqs + qStoreOffset;
		int workBase = -1 + workOffset;
		int iworkBase = -1 + iworkOffset;
		info = 0;
		// A bad argument sets info to a negative code (-1, -2, -3, -7 or -9), which is reported as
		// a positive number; rows is only checked for job 1, and both leading dimensions must be
		// at least max(1, size).
		if (job < 0 || job > 2)
		{
			info = -1;
		}
		else if (job == 1 && rows < Math.Max(0, size))
		{
			info = -2;
		}
		else if (size < 0)
		{
			info = -3;
		}
		else if (ldq < Math.Max(1, size))
		{
			info = -7;
		}
		else if (ldqs < Math.Max(1, size))
		{
			info = -9;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.Resolve(923159739), -info);
			return;
		}
		// Size 0 returns with info still 0.
		if (size == 0)
		{
			return;
		}
		int smallSize = bufferPool.ResolveParameter(9, StringResources.Resolve(923159739), StringResources.Resolve(923160859), 0, 0, 0, 0);
		iwork[1 + iworkBase] = size;
		int subproblems = 1;
		int levels = 0;
		// Only the last entry is tested because it always gets the rounded-up half, the largest
		// block; size 100 with a limit of 25 splits into 50 and 50, then four blocks of 25, ending
		// with subproblems 4 and levels 2.
		while (iwork[subproblems + iworkBase] > smallSize)
		{
			// Walking j downward writes slots 2j and 2j - 1 only after slot j has been read, so no
			// size is overwritten before it is split.
			for (int j = subproblems; j >= 1; j--)
			{
				iwork[2 * j + iworkBase] = (iwork[j + iworkBase] + 1) / 2;
				iwork[2 * j - 1 + iworkBase] = iwork[j + iworkBase] / 2;
			}
			levels++;
			subproblems *= 2;
		}
		// Prefix sums turn sizes into block end indices: 25, 25, 25, 25 becomes 25, 50, 75, 100.
		for (int j = 2; j <= subproblems; j++)
		{
			iwork[j + iworkBase] += iwork[j - 1 + iworkBase];
		}
		int lastSplit = subproblems - 1;
		int start = 0;
		int matrixSize = 0;
		// At each boundary the absolute coupling value is subtracted from the diagonal entries on
		// both sides; the merge later receives that same offDiagonal entry.
		for (int i = 1; i <= lastSplit; i++)
		{
			start = iwork[i + iworkBase] + 1;
			int startMinusOne = start - 1;
			diagonal[startMinusOne + dBase] -= Math.Abs(offDiagonal[startMinusOne + eBase]);
			diagonal[start + dBase] -= Math.Abs(offDiagonal[startMinusOne + eBase]);
		}
		// indexQ and the offsets below split iwork and work into separate regions; the offsets
		// inside the branch are set only for jobs 0 and 1.
		int indexQ = 4 * size + 3;
		int permStart = 0;
		int permIndex = 0;
		int qPointer = 0;
		int givensPointer = 0;
		int givensColumns = 0;
		int givensNumbers = 0;
		int qStart = 0;
		int workRemaining = 0;
		if (job != 2)
		{
			// logSize is the smallest exponent with 2^logSize at least size: size 100 gives log2
			// near 6.64, truncated to 6, raised to 7 because 64 < 100; the second test adds one
			// more if it still falls short.
			int logSize = Convert.ToInt32(Math.Truncate(Math.Log(Convert.ToDouble(size)) / Math.Log(2.0)));
			if (Math.Pow(2.0, logSize) < (double)size)
			{
				logSize++;
			}
			if (Math.Pow(2.0, logSize) < (double)size)
			{
				logSize++;
			}
			permStart = indexQ + size + 1;
			permIndex = permStart + size * logSize;
			qPointer = permIndex + size * logSize;
			givensPointer = qPointer + size + 2;
			givensColumns = givensPointer + size * logSize;
			givensNumbers = 1;
			qStart = givensNumbers + 2 * size * logSize;
			workRemaining = qStart + (int)Math.Pow(size, 2.0) + 1;
			for (int i = 0; i <= subproblems; i++)
			{
				iwork[permStart + i + iworkBase] = 1;
				iwork[givensPointer + i + iworkBase] = 1;
			}
			iwork[qPointer + iworkBase] = 1;
		}
		int current = 0;
		for (int i = 0; i <= lastSplit; i++)
		{
			if (i == 0)
			{
				start = 1;
				matrixSize = iwork[1 + iworkBase];
			}
			else
			{
				start = iwork[i + iworkBase] + 1;
				matrixSize = iwork[i + 1 + iworkBase] - iwork[i + iworkBase];
			}
			if (job == 2)
			{
				reducer.ComputeSymmetricEigen(StringResources.Resolve(923160880), matrixSize, ref diagonal, start + dBase, ref offDiagonal, start + eBase, ref q, start + start * ldq + qBase, ldq, ref work, workOffset, ref info);
				if (info != 0)
				{
					// A block failure returns start * (size + 1) + start + matrixSize - 1 in info,
					// e.g. start 26, size 100 and block size 25 give 2676.
					info = start * (size + 1) + start + matrixSize - 1;
					return;
				}
			}
			else
			{
				// Other jobs pack each block's result into work with the block size as leading
				// dimension; for job 1 the rows-by-block slice of q is then multiplied by it into
				// qStore.
				reducer.ComputeSymmetricEigen(StringResources.Resolve(923160880), matrixSize, ref diagonal, start + dBase, ref offDiagonal, start + eBase, ref work, qStart - 1 + iwork[qPointer + current + iworkBase] + workBase, matrixSize, ref work, workOffset, ref info);
				if (info != 0)
				{
					info = start * (size + 1) + start + matrixSize - 1;
					return;
				}
				if (job == 1)
				{
					builder.MultiplyMatrices(StringResources.Resolve(923160896), StringResources.Resolve(923160896), rows, matrixSize, matrixSize, 1.0, q, 1 + start * ldq + qBase, ldq, work, qStart - 1 + iwork[qPointer + current + iworkBase] + workBase, matrixSize, 0.0, ref qStore, 1 + start * ldqs + qsBase, ldqs);
				}
				// Moves the packing pointer forward by the block's square, so blocks of 25 start
				// at 1, 626, 1251 and so on.
				iwork[qPointer + current + 1 + iworkBase] = iwork[qPointer + current + iworkBase] + (int)Math.Pow(matrixSize, 2.0);
				current++;
			}
			int position = 1;
			// Index entries start as local positions 1 to matrixSize within each block.
			for (int j = start; j <= iwork[i + 1 + iworkBase]; j++)
			{
				iwork[indexQ + j + iworkBase] = position;
				position++;
			}
		}
		int level = 1;
		int problem = 0;
		while (subproblems > 1)
		{
			int lastPair = subproblems - 2;
			for (int i = 0; i <= lastPair; i += 2)
			{
				int half;
				// The first pair takes the exact size of its first block as half; later pairs take
				// half of the merged size.
				if (i == 0)
				{
					start = 1;
					matrixSize = iwork[2 + iworkBase];
					half = iwork[1 + iworkBase];
					problem = 0;
				}
				else
				{
					start = iwork[i + iworkBase] + 1;
					matrixSize = iwork[i + 2 + iworkBase] - iwork[i + iworkBase];
					half = matrixSize / 2;
					problem++;
				}
				if (job == 2)
				{
					// The offDiagonal entry passed by reference is the coupling torn out at this
					// pair's boundary.
					sweepCoordinator.RunSweep(matrixSize, ref diagonal, start + dBase, ref q, start + start * ldq + qBase, ldq, ref iwork, indexQ + start + iworkBase, ref offDiagonal[start + half - 1 + eBase], half, ref work, workOffset, ref iwork, subproblems + 1 + iworkBase, ref info);
				}
				else
				{
					bandedSolver.SolveBandedSystem(job, matrixSize, rows, levels, level, problem, ref diagonal, start + dBase, ref qStore, 1 + start * ldqs + qsBase, ldqs, ref iwork, indexQ + start + iworkBase, ref offDiagonal[start + half - 1 + eBase], half, ref work, qStart + workBase, ref iwork, qPointer + iworkBase, ref iwork, permStart + iworkBase, ref iwork, permIndex + iworkBase, ref iwork, givensPointer + iworkBase, ref iwork, givensColumns + iworkBase, ref work, givensNumbers + workBase, ref work, workRemaining + workBase, ref iwork, subproblems + 1 + iworkBase, ref info);
				}
				if (info != 0)
				{
					info = start * (size + 1) + start + matrixSize - 1;
					return;
				}
				// Compacts end indices for the next level as subproblems halves, e.g. 25, 50, 75,
				// 100 becomes 50, 100.
				iwork[i / 2 + 1 + iworkBase] = iwork[i + 2 + iworkBase];
			}
			subproblems /= 2;
			level++;
		}
		// For each final position, the permutation at indexQ gives the entry of diagonal to take;
		// values are gathered into work and copied back into diagonal, and job 1 also copies the
		// matching columns of qStore into q.
		if (job == 1)
		{
			for (int i = 1; i <= size; i++)
			{
				int j = iwork[indexQ + i + iworkBase];
				work[i + workBase] = diagonal[j + dBase];
				workspace.CopyVector(rows, qStore, 1 + j * ldqs + qsBase, 1, ref q, 1 + i * ldq + qBase, 1);
			}
			workspace.CopyVector(size, work, workOffset, 1, ref diagonal, diagonalOffset, 1);
			return;
		}
		if (job == 2)
		{
			for (int i = 1; i <= size; i++)
			{
				int j = iwork[indexQ + i + iworkBase];
				work[i + workBase] = diagonal[j + dBase];
				// For job 2 the columns of q are gathered into work from offset size + 1 and
				// copied back afterwards, because q is both source and target.
				workspace.CopyVector(size, q, 1 + j * ldq + qBase, 1, ref work, size * i + 1 + workBase, 1);
			}
			workspace.CopyVector(size, work, workOffset, 1, ref diagonal, diagonalOffset, 1);
			layoutConverter.Copy(StringResources.Resolve(923160851), size, size, work, size + 1 + workBase, size, ref q, qOffset, ldq);
			return;
		}
		for (int i = 1; i <= size; i++)
		{
			int j = iwork[indexQ + i + iworkBase];
			work[i + workBase] = diagonal[j + dBase];
		}
		workspace.CopyVector(size, work, workOffset, 1, ref diagonal, diagonalOffset, 1);
	}
}
