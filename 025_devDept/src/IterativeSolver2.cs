/*
 * Estimates the reciprocal condition number of an n-by-n triangular matrix, in the style of a
 * LAPACK routine with 1-based index arithmetic. SolveIteratively checks its flag strings and sizes
 * and gets the matrix norm from the decomposition helper. It then runs a reverse-communication
 * loop: solverCore.EstimateNorm sets kase, each nonzero kase triggers a triangular solve in one of
 * two orientations on the work vector, and kase 0 ends the loop with the estimated inverse norm.
 * From workOffset the work array holds three n-length blocks: the vector being solved, a block
 * passed first to the estimator, and a block given to each solve.
 */
using System;

/// <summary>
/// Estimates the reciprocal condition number of a triangular matrix.
/// </summary>
internal sealed class IterativeSolver2
{
	private FirstLetterComparer comparer;
	private FactorizationHelper factorization;
	private Evaluator2 evaluator;
	private DecompositionHelper decomposition;
	private SolverCore solverCore;
	private AssemblyBuilder assemblyBuilder;
	private IterativeSolver iterativeSolver;
	private ErrorSink errors;

	public IterativeSolver2(FirstLetterComparer comparer, FactorizationHelper factorization, Evaluator2 evaluator, DecompositionHelper decomposition, SolverCore solverCore, AssemblyBuilder assemblyBuilder, IterativeSolver iterativeSolver, ErrorSink errors)
	{
		this.comparer = comparer;
		this.factorization = factorization;
		this.evaluator = evaluator;
		this.decomposition = decomposition;
		this.solverCore = solverCore;
		this.assemblyBuilder = assemblyBuilder;
		this.iterativeSolver = iterativeSolver;
		this.errors = errors;
	}

	/// <summary>
	/// Builds a default collaborator graph; several of the objects exist only to construct the
	/// stored ones and are not kept.
	/// </summary>
	public IterativeSolver2()
	{
		FirstLetterComparer newComparer = new FirstLetterComparer();
		FactorizationHelper newFactorization = new FactorizationHelper();
		SettingsStore settings = new SettingsStore();
		ScaledNormCalculator normCalculator = new ScaledNormCalculator();
		ProblemData problemData = new ProblemData();
		WorkspaceBuffer scratch = new WorkspaceBuffer();
		WorkspaceAllocator allocator = new WorkspaceAllocator();
		StridedAxpy axpy = new StridedAxpy();
		ArrayScaler scaler = new ArrayScaler();
		ErrorSink newErrors = new ErrorSink();
		MeshBuffer meshBuffer = new MeshBuffer();
		EdgeTable edges = new EdgeTable(settings);
		SeriesSolver series = new SeriesSolver(settings);
		VertexTable vertices = new VertexTable(settings);
		TopologyContext topology = new TopologyContext(settings, edges, series, vertices);
		Evaluator2 newEvaluator = new Evaluator2(newComparer, topology);
		DecompositionHelper newDecomposition = new DecompositionHelper(normCalculator, newComparer);
		SolverCore newSolverCore = new SolverCore(newFactorization, problemData, scratch);
		LogAdapter log = new LogAdapter(newComparer, newErrors);
		AssemblyBuilder newAssemblyBuilder = new AssemblyBuilder(newComparer, newFactorization, problemData, allocator, newEvaluator, axpy, scaler, log, newErrors);
		IterativeSolver newIterativeSolver = new IterativeSolver(newEvaluator, scaler, meshBuffer);
		comparer = newComparer;
		factorization = newFactorization;
		evaluator = newEvaluator;
		decomposition = newDecomposition;
		solverCore = newSolverCore;
		assemblyBuilder = newAssemblyBuilder;
		iterativeSolver = newIterativeSolver;
		errors = newErrors;
	}

	public void SolveIteratively(string norm, string uplo, string diag, int n, double[] a, int aOffset, int lda, ref double rcond, ref double[] work, int workOffset, ref int[] iwork, int iworkOffset, ref int info)
	{
		// workShift maps 1-based positions to array indexes: element p of the work block is work[p
		// + workShift], so block 2 starts at n + 1 + workShift and block 3 at 2 * n + 1 +
		// workShift.
		int workShift = -1 + workOffset;
		string normin = new string(' ', 1);

		norm = norm.Substring(0, 1);
		uplo = uplo.Substring(0, 1);
		diag = diag.Substring(0, 1);
		info = 0;

		bool upper = comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766492));
		bool oneNorm = norm == StringLookup.GetString(1159773215) || comparer.CompareFirstLetter(norm, StringLookup.GetString(1159766148));
		bool nonUnit = comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766508));

		// Each failed check sets a negative info that names the bad argument's position (lda is
		// the sixth), and the first failure wins; the error sink receives that position as a
		// positive number.
		if (!oneNorm && !comparer.CompareFirstLetter(norm, StringLookup.GetString(1159766524)))
		{
			info = -1;
		}
		else if (!upper && !comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766484)))
		{
			info = -2;
		}
		else if (!nonUnit && !comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766492)))
		{
			info = -3;
		}
		else if (n < 0)
		{
			info = -4;
		}
		else if (lda < Math.Max(1, n))
		{
			info = -6;
		}
		if (info != 0)
		{
			errors.Report(StringLookup.GetString(1159772179), -info);
			return;
		}

		if (n == 0)
		{
			rcond = 1d;
			return;
		}

		// From here every early return leaves rcond at 0, both for a non-positive matrix norm and
		// for the small-scale exit inside the loop.
		rcond = 0d;
		double smallNumber = evaluator.GetMachineConstant(StringLookup.GetString(1159766108)) * Convert.ToDouble(Math.Max(1, n));
		double matrixNorm = decomposition.ComputeNorm(norm, uplo, diag, n, n, a, aOffset, lda, ref work, workOffset);
		if (matrixNorm <= 0d)
		{
			return;
		}

		double inverseNorm = 0d;
		double scale = 0d;
		StringBuilderHelper.Assign(ref normin, StringLookup.GetString(1159766508));
		// The kase value that calls for the first solve orientation depends on the norm: 1 for the
		// one-norm, 2 otherwise.
		int firstKase = oneNorm ? 1 : 2;
		int kase = 0;
		while (true)
		{
			solverCore.EstimateNorm(n, ref work, n + 1 + workShift, ref work, workOffset, ref iwork, iworkOffset, ref inverseNorm, ref kase);
			if (kase == 0)
			{
				break;
			}
			if (kase == firstKase)
			{
				assemblyBuilder.SolveTriangular(uplo, StringLookup.GetString(1159766185), diag, normin, n, a, aOffset, lda, ref work, workOffset, ref scale, ref work, 2 * n + 1 + workShift, ref info);
			}
			else
			{
				assemblyBuilder.SolveTriangular(uplo, StringLookup.GetString(1159773984), diag, normin, n, a, aOffset, lda, ref work, workOffset, ref scale, ref work, 2 * n + 1 + workShift, ref info);
			}
			StringBuilderHelper.Assign(ref normin, StringLookup.GetString(1159772818));
			// A scale other than 1 makes the code compare it with the largest entry of the vector.
			// If scale is zero or below that entry times smallNumber, the method returns with
			// rcond 0; otherwise the vector and scale go to iterativeSolver.Solve.
			if (scale != 1d)
			{
				int maxIndex = factorization.IndexOfMaxAbs(n, work, workOffset, 1);
				double maxValue = Math.Abs(work[maxIndex + workShift]);
				if (scale < maxValue * smallNumber || scale == 0d)
				{
					return;
				}
				iterativeSolver.Solve(n, scale, ref work, workOffset, 1);
			}
		}
		if (inverseNorm != 0d)
		{
			// rcond = 1 / (norm of A times estimated norm of its inverse); for example, matrixNorm
			// 4 and inverseNorm 0.5 give 0.5.
			rcond = 1d / matrixNorm / inverseNorm;
		}
	}
}
