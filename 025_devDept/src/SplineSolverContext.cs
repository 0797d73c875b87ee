using System;

internal sealed class SplineSolverContext
{
	SettingsStore _settings;
	NormCalculator _normCalculator;
	WorkspaceBuffer _scratchBuffer;
	MatrixMultiplier _multiplier;
	MatrixCopier _matrixCopier;
	RootFinder _rootFinder;
	TriangularFiller _filler;
	ErrorSink _errorSink;

	public SplineSolverContext(SettingsStore settings, NormCalculator normCalculator, WorkspaceBuffer scratchBuffer, MatrixMultiplier multiplier, MatrixCopier matrixCopier, RootFinder rootFinder, TriangularFiller filler, ErrorSink errorSink)
	{
		_settings = settings;
		_normCalculator = normCalculator;
		_scratchBuffer = scratchBuffer;
		_multiplier = multiplier;
		_matrixCopier = matrixCopier;
		_rootFinder = rootFinder;
		_filler = filler;
		_errorSink = errorSink;
	}

	public SplineSolverContext()
	{
		SettingsStore settings = new SettingsStore();
		NormCalculator normCalculator = new NormCalculator();
		WorkspaceBuffer scratchBuffer = new WorkspaceBuffer();
		FirstLetterComparer comparer = new FirstLetterComparer();
		ErrorSink errorSink = new ErrorSink();
		ToleranceSettings tolerances = new ToleranceSettings();
		MatrixMultiplier multiplier = new MatrixMultiplier(comparer, errorSink);
		MatrixCopier matrixCopier = new MatrixCopier(comparer);
		EdgeTable edgeTable = new EdgeTable(settings);
		SeriesSolver seriesSolver = new SeriesSolver(settings);
		VertexTable vertexTable = new VertexTable(settings);
		TopologyContext topology = new TopologyContext(settings, edgeTable, seriesSolver, vertexTable);
		Evaluator2 evaluator = new Evaluator2(comparer, topology);
		BracketSolver bracketSolver = new BracketSolver(evaluator);
		RootFinder rootFinder = new RootFinder(evaluator, tolerances, bracketSolver);
		TriangularFiller filler = new TriangularFiller(comparer);
		_settings = settings;
		_normCalculator = normCalculator;
		_scratchBuffer = scratchBuffer;
		_multiplier = multiplier;
		_matrixCopier = matrixCopier;
		_rootFinder = rootFinder;
		_filler = filler;
		_errorSink = errorSink;
	}

	public void SolveSpline(int count, int size, int firstSize, ref double[] roots, int rootsOffset, ref double[] vectors, int vectorsOffset, int leading, double rho, ref double[] poles, int polesOffset, double[] source, int sourceOffset, int[] order, int orderOffset, int[] columnTotals, int totalsOffset, ref double[] weights, int weightsOffset, ref double[] scratch, int scratchOffset, ref int info)
	{
		// Bases subtract one so the loops can use 1-based indices; the vector base also subtracts
		// one column of leading.
		int rootsBase = -1 + rootsOffset;
		int vectorsBase = -1 - leading + vectorsOffset;
		int polesBase = -1 + polesOffset;
		int sourceBase = -1 + sourceOffset;
		int orderBase = -1 + orderOffset;
		int totalsBase = -1 + totalsOffset;
		int weightsBase = -1 + weightsOffset;
		int scratchBase = -1 + scratchOffset;

		info = 0;
		// Negative info values name the argument that failed: -1 count, -2 size, -6 leading.
		if (count < 0)
			info = -1;
		else if (size < count)
			info = -2;
		else if (leading < Math.Max(1, size))
			info = -6;

		if (info != 0)
		{
			_errorSink.Report(StringLookup.GetString(1159773312), -info);
			return;
		}
		// Zero count is valid and returns with info 0 and no changes.
		if (count == 0) return;

		for (int i = 1; i <= count; i++)
			poles[i + polesBase] = _settings.Add(poles[i + polesBase], poles[i + polesBase]) - poles[i + polesBase];

		for (int col = 1; col <= count; col++)
		{
			_rootFinder.Solve(count, col, poles, polesOffset, weights, weightsOffset, ref vectors, 1 + col * leading + vectorsBase, rho, ref roots[col + rootsBase], ref info);
			// The first root-finder failure stops the call, leaving later columns untouched.
			if (info != 0) return;
		}

		if (count != 1)
		{
			if (count == 2)
			{
				// With two values the vector columns are only reordered through order, using
				// weights as temporary space.
				for (int col = 1; col <= count; col++)
				{
					int column = col * leading + vectorsBase;
					weights[1 + weightsBase] = vectors[1 + column];
					weights[2 + weightsBase] = vectors[2 + column];
					vectors[1 + column] = weights[order[1 + orderBase] + weightsBase];
					vectors[2 + column] = weights[order[2 + orderBase] + weightsBase];
				}
			}
			else
			{
				// The old weights are saved to scratch for their signs, then the first row of
				// vectors is loaded into weights.
				_scratchBuffer.CopyVector(count, weights, weightsOffset, 1, ref scratch, scratchOffset, 1);
				_scratchBuffer.CopyVector(count, vectors, vectorsOffset, leading + 1, ref weights, weightsOffset, 1);

				for (int col = 1; col <= count; col++)
				{
					int column = col * leading + vectorsBase;
					for (int row = 1; row <= col - 1; row++)
						weights[row + weightsBase] *= vectors[row + column] / (poles[row + polesBase] - poles[col + polesBase]);
					for (int row = col + 1; row <= count; row++)
						weights[row + weightsBase] *= vectors[row + column] / (poles[row + polesBase] - poles[col + polesBase]);
				}

				for (int i = 1; i <= count; i++)
					weights[i + weightsBase] = StringBuilderHelper.Sign(Math.Sqrt(-weights[i + weightsBase]), scratch[i + scratchBase]);

				for (int col = 1; col <= count; col++)
				{
					int column = col * leading + vectorsBase;
					for (int row = 1; row <= count; row++)
						scratch[row + scratchBase] = weights[row + weightsBase] / vectors[row + column];
					double norm = _normCalculator.Norm(count, scratch, scratchOffset, 1);
					for (int row = 1; row <= count; row++)
						vectors[row + column] = scratch[order[row + orderBase] + scratchBase] / norm;
				}
			}
		}

		// The rows below firstSize are handled with the lower block of columnTotals and the rows
		// above with the upper block.
		int remaining = size - firstSize;
		int upperCount = columnTotals[1 + totalsBase] + columnTotals[2 + totalsBase];
		int lowerCount = columnTotals[2 + totalsBase] + columnTotals[3 + totalsBase];

		_matrixCopier.CopyMatrix(StringLookup.GetString(1159766017), lowerCount, count, vectors, columnTotals[1 + totalsBase] + 1 + leading + vectorsBase, leading, ref scratch, scratchOffset, lowerCount);
		int sourceStart = firstSize * upperCount + 1;
		// When the block count is zero the target part is filled with zeros instead of
		// multiplying.
		if (lowerCount != 0)
			_multiplier.Multiply(StringLookup.GetString(1159766508), StringLookup.GetString(1159766508), remaining, count, lowerCount, 1d, source, sourceStart + sourceBase, remaining, scratch, scratchOffset, lowerCount, 0d, ref vectors, firstSize + 1 + leading + vectorsBase, leading);
		else
			_filler.FillTriangular(StringLookup.GetString(1159766017), remaining, count, 0d, 0d, ref vectors, firstSize + 1 + leading + vectorsBase, leading);

		_matrixCopier.CopyMatrix(StringLookup.GetString(1159766017), upperCount, count, vectors, vectorsOffset, leading, ref scratch, scratchOffset, upperCount);
		if (upperCount != 0)
			_multiplier.Multiply(StringLookup.GetString(1159766508), StringLookup.GetString(1159766508), firstSize, count, upperCount, 1d, source, sourceOffset, firstSize, scratch, scratchOffset, upperCount, 0d, ref vectors, vectorsOffset, leading);
		else
			_filler.FillTriangular(StringLookup.GetString(1159766017), firstSize, count, 0d, 0d, ref vectors, 1 + leading + vectorsBase, leading);
	}
}
