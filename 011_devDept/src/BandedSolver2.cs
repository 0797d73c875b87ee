/*
 * Performs one merge step at a node of a binary tree, keeping each node's output in shared packed
 * arrays reached through per-node start pointers. After validation it finds the node from depth,
 * level and nodeOffset. basisEvaluator fills the first two size-long work regions, and
 * givensSolver returns rank and records this node's rotation data. When rank is nonzero, converter
 * fills a rank by rank block of values, mode 1 multiplies a work block with it into rhs, and
 * resultWriter fills permutation. Entries for node + 1 are written so the next node's data follows
 * this one's.
 */
using System;

internal sealed class BandedSolver2
{
	private Builder builder;
	private GivensSolver givensSolver;
	private Converter converter;
	private BSplineEvaluator basisEvaluator;
	private ResultWriter resultWriter;
	private ErrorLog errorLog;

	public BandedSolver2(Builder builder, GivensSolver givensSolver, Converter converter, BSplineEvaluator basisEvaluator, ResultWriter resultWriter, ErrorLog errorLog)
	{
		this.builder = builder;
		this.givensSolver = givensSolver;
		this.converter = converter;
		this.basisEvaluator = basisEvaluator;
		this.resultWriter = resultWriter;
		this.errorLog = errorLog;
	}

	public BandedSolver2()
	{
		StringMatcher matcher = new StringMatcher();
		ErrorLog log = new ErrorLog();
		PivotFinder pivotFinder = new PivotFinder();
		Context context = new Context();
		MagnitudeCalculator magnitudeCalculator = new MagnitudeCalculator();
		WorkspaceBuffer workspace = new WorkspaceBuffer();
		ResultWriter writer = new ResultWriter();
		BoundsChecker boundsChecker = new BoundsChecker();
		MatrixColumnScaler columnScaler = new MatrixColumnScaler();
		VectorMath4 vectorMath = new VectorMath4();
		TangentSolver tangentSolver = new TangentSolver();
		Builder matrixBuilder = new Builder(matcher, log);
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader arrayReader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
		AdapterFactory adapterFactory = new AdapterFactory(matcher, pipeline);
		LayoutConverter layoutConverter = new LayoutConverter(matcher);
		GivensSolver rotations = new GivensSolver(pivotFinder, adapterFactory, magnitudeCalculator, workspace, layoutConverter, writer, boundsChecker, columnScaler, log);
		ChannelSource channelSource = new ChannelSource(adapterFactory);
		SplineSolver splineSolver = new SplineSolver(adapterFactory, tangentSolver, channelSource);
		Converter solver = new Converter(context, vectorMath, workspace, splineSolver, log);
		MatrixMultiplier matrixMultiplier = new MatrixMultiplier(matcher, log);
		BSplineEvaluator evaluator = new BSplineEvaluator(workspace, matrixMultiplier, boundsChecker, log);
		builder = matrixBuilder;
		givensSolver = rotations;
		converter = solver;
		basisEvaluator = evaluator;
		resultWriter = writer;
		errorLog = log;
	}

	/// <summary>
	/// Each array with its own offset is addressed 1-based from that offset. columnPointers,
	/// valuePointers and blockPointers hold cumulative start positions per node in indices, values
	/// and pairs.
	/// </summary>
	public void SolveBandedSystem(int mode, int size, int rowCount, int depth, int level, int nodeOffset, ref double[] diagonal, int diagonalOffset, ref double[] rhs, int rhsOffset, int rhsLeading, ref int[] permutation, int permutationOffset, ref double scale, int count, ref double[] values, int valuesOffset, ref int[] valuePointers, int valuePointersOffset, ref int[] columnPointers, int columnPointersOffset, ref int[] indices, int indicesOffset, ref int[] blockPointers, int blockPointersOffset, ref int[] pairs, int pairsOffset, ref double[] pairValues, int pairValuesOffset, ref double[] work, int workOffset, ref int[] integerWork, int integerWorkOffset, ref int info)
	{
		int node = 0;
		int index = 0;
		int rank = 0;
		int columns = 0;
		int nodeCount = 0;
		int permutationBase = -1 + permutationOffset;
		int valuesBase = -1 + valuesOffset;
		int valuePointersBase = -1 + valuePointersOffset;
		int columnPointersBase = -1 + columnPointersOffset;
		int indicesBase = -1 + indicesOffset;
		int blockPointersBase = -1 + blockPointersOffset;
		// pairs and pairValues hold two entries per record, hence base -3: record k starts at
		// offset + 2 * (k - 1).
		int pairsBase = -3 + pairsOffset;
		int pairValuesBase = -3 + pairValuesOffset;
		int workBase = -1 + workOffset;
		int integerWorkBase = -1 + integerWorkOffset;
		info = 0;
		// Only the first failure is kept: mode must be 0 or 1, rowCount must cover size in mode 1,
		// rhsLeading must be at least max(1, size), and count must lie between min(1, size) and
		// size. The number is reported positive.
		if (mode < 0 || mode > 1)
		{
			info = -1;
		}
		else if (size < 0)
		{
			info = -2;
		}
		else if (mode == 1 && rowCount < size)
		{
			info = -4;
		}
		else if (rhsLeading < Math.Max(1, size))
		{
			info = -9;
		}
		else if (Math.Min(1, size) > count || size < count)
		{
			info = -12;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159663), -info);
			return;
		}
		if (size == 0)
		{
			return;
		}
		if (mode == 1)
		{
			columns = rowCount;
		}
		else
		{
			columns = size;
		}
		// work is cut into consecutive regions: three of length size, then size * columns at
		// fourth (columns is its leading dimension), then the rest. For size 4 in mode 0 they
		// start at 1, 5, 9, 13 and 29. integerWork gives 3 * size entries, then the rest.
		int first = 1;
		int second = first + size;
		int third = second + size;
		int fourth = third + size;
		int fifth = fourth + size * columns;
		int integerFirst = 1;
		int integerSecond = integerFirst + size + size + size;
		// With depth 3, level 2 and nodeOffset 1 the node is 1 + 8 + 4 + 1 = 14.
		nodeCount = 1 + (int)Math.Pow(2.0, (double)depth);
		for (index = 1; index <= level - 1; index++)
		{
			nodeCount += (int)Math.Pow(2.0, (double)(depth - index));
		}
		node = nodeCount + nodeOffset;
		basisEvaluator.ComputeBasisDerivatives(size, depth, level, nodeOffset, columnPointers, columnPointersOffset, indices, indicesOffset, blockPointers, blockPointersOffset, pairs, pairsOffset, pairValues, pairValuesOffset, values, valuesOffset, valuePointers, valuePointersOffset, ref work, first + workBase, ref work, first + size + workBase, ref info);
		// At the deepest level this node stores first, so its start pointers become 1 before they
		// are read below.
		if (level == depth)
		{
			valuePointers[node + valuePointersBase] = 1;
			columnPointers[node + columnPointersBase] = 1;
			blockPointers[node + blockPointersBase] = 1;
		}
		// rank comes back from this call, and blockPointers[node + 1] receives this node's record
		// count, which is made cumulative two lines later.
		givensSolver.ApplyRotations(mode, ref rank, size, rowCount, ref diagonal, diagonalOffset, ref rhs, rhsOffset, rhsLeading, ref permutation, permutationOffset, ref scale, count, ref work, first + workBase, ref work, second + workBase, ref work, fourth + workBase, columns, ref work, third + workBase, ref indices, columnPointers[node + columnPointersBase] + indicesBase, ref blockPointers[node + 1 + blockPointersBase], ref pairs, 1 + blockPointers[node + blockPointersBase] * 2 + pairsBase, ref pairValues, 1 + blockPointers[node + blockPointersBase] * 2 + pairValuesBase, ref integerWork, integerSecond + integerWorkBase, ref integerWork, integerFirst + integerWorkBase, ref info);
		columnPointers[node + 1 + columnPointersBase] = columnPointers[node + columnPointersBase] + size;
		blockPointers[node + 1 + blockPointersBase] += blockPointers[node + blockPointersBase];
		if (rank != 0)
		{
			converter.foa(rank, 1, rank, size, ref diagonal, diagonalOffset, ref work, fifth + workBase, rank, scale, ref work, second + workBase, ref work, third + workBase, ref values, valuePointers[node + valuePointersBase] + valuesBase, rank, ref info);
			// If converter sets a nonzero info, the method ends with valuePointers[node + 1] and
			// permutation unwritten.
			if (info == 0)
			{
				if (mode == 1)
				{
					builder.MultiplyMatrices(StringResources.GetString(923160896), StringResources.GetString(923160896), rowCount, rank, rank, 1.0, work, fourth + workBase, columns, values, valuePointers[node + valuePointersBase] + valuesBase, rank, 0.0, ref rhs, rhsOffset, rhsLeading);
				}
				// The stored block is rank by rank, so rank 3 moves the next node's start 9
				// entries on.
				valuePointers[node + 1 + valuePointersBase] = valuePointers[node + valuePointersBase] + (int)Math.Pow((double)rank, 2.0);
				int sortedCount = rank;
				int remainingCount = size - rank;
				resultWriter.MergeSorted(sortedCount, remainingCount, diagonal, diagonalOffset, 1, -1, ref permutation, permutationOffset);
				return;
			}
		}
		else
		{
			// With rank 0 nothing is stored in values for this node, and permutation becomes
			// 1..size.
			valuePointers[node + 1 + valuePointersBase] = valuePointers[node + valuePointersBase];
			for (index = 1; index <= size; index++)
			{
				permutation[index + permutationBase] = index;
			}
		}
	}
}
