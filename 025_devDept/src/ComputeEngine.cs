/*
 * Runs a per-index secular-equation computation over m poles held in x and weights held in a,
 * writing roots to w, difference terms to b and zb, and updated vectors back into ra and za. The
 * arrays use 1-based indexing through offsets derived from each array's start argument. Bad
 * parameters are reported through ErrorSink and leave ifail negative. The work array g is split
 * into three blocks of length m, reused between two passes: the first pass solves each root and
 * accumulates products, and the second builds a vector per root whose normalised dot products with
 * ra and za are collected before being copied out.
 */
using System;

internal sealed class ComputeEngine
{
	private WorkspaceBuffer scratch;

	private EigenBisector bisector;

	private Evaluator3 evaluator;

	private TriangularFiller filler;

	private ErrorSink errors;

	private WorkspaceAllocator allocator;

	private SettingsStore settings;

	private IntegerScaler scaler;

	public ComputeEngine(WorkspaceBuffer scratch, EigenBisector bisector, Evaluator3 evaluator, TriangularFiller filler, ErrorSink errors, WorkspaceAllocator allocator, SettingsStore settings, IntegerScaler scaler)
	{
		this.scratch = scratch;
		this.bisector = bisector;
		this.evaluator = evaluator;
		this.filler = filler;
		this.errors = errors;
		this.allocator = allocator;
		this.settings = settings;
		this.scaler = scaler;
	}

	/// <summary>
	/// Every collaborator receives the same comparer, settings store and Evaluator2 instance, so
	/// they share state; Settings3 is used only by Evaluator3.
	/// </summary>
	public ComputeEngine()
	{
		WorkspaceBuffer scratchBuffer = new WorkspaceBuffer();
		FirstLetterComparer comparer = new FirstLetterComparer();
		SettingsStore settingsStore = new SettingsStore();
		ErrorSink errorSink = new ErrorSink();
		Settings3 settings3 = new Settings3();
		WorkspaceAllocator workspaceAllocator = new WorkspaceAllocator();
		IntegerScaler integerScaler = new IntegerScaler();
		EdgeTable edges = new EdgeTable(settingsStore);
		SeriesSolver series = new SeriesSolver(settingsStore);
		VertexTable vertices = new VertexTable(settingsStore);
		TopologyContext topology = new TopologyContext(settingsStore, edges, series, vertices);
		Evaluator2 evaluator2 = new Evaluator2(comparer, topology);
		EigenBisector eigenBisector = new EigenBisector(comparer, evaluator2, errorSink);
		Evaluator3 evaluator3 = new Evaluator3(new BracketSolver(evaluator2), settings3, evaluator2);
		TriangularFiller triangularFiller = new TriangularFiller(comparer);
		scratch = scratchBuffer;
		bisector = eigenBisector;
		evaluator = evaluator3;
		filler = triangularFiller;
		errors = errorSink;
		allocator = workspaceAllocator;
		settings = settingsStore;
		scaler = integerScaler;
	}

	public void SolveLinearSystem(int n, int m, ref double[] w, int nw, ref double[] a, int a1, ref double[] ra, int ra1, ref double[] za, int za1, ref double[] b, int b1, ref double[] zb, int zb1, int nzb, ref double[] x, int x1, ref double[] g, int g1, ref int ifail)
	{
		double diflj = 0.0;
		double difrj = 0.0;
		double dj = 0.0;
		double negPole = 0.0;
		double negNextPole = 0.0;
		int wOff = -1 + nw;
		int aOff = -1 + a1;
		int bOff = -1 + b1;
		// zb is a column-major table with leading dimension nzb. For example, with zb1 = 1 and nzb
		// = 5, zb[j + nzb + zbOff] is zb[j - 1] in column 1, and zb[j + 2*nzb + zbOff] is zb[j +
		// 4] in column 2.
		int zbOff = -1 - nzb + zb1;
		int xOff = -1 + x1;
		int gOff = -1 + g1;
		ifail = 0;
		// n must be 0 or 1, m at least 1, and nzb at least m. The matching codes are -1, -2 and
		// -9, and the error is reported with the positive code.
		if (n < 0 || n > 1)
		{
			ifail = -1;
		}
		else if (m < 1)
		{
			ifail = -2;
		}
		else if (nzb < m)
		{
			ifail = -9;
		}
		if (ifail != 0)
		{
			errors.ReportParameterError(StringLookup.GetString(1159772725), -ifail);
			return;
		}
		// A single pole needs no solve: the root is |a[1]|, and column 2 of zb is set only when n
		// is 1.
		if (m == 1)
		{
			w[1 + wOff] = Math.Abs(a[1 + aOff]);
			b[1 + bOff] = w[1 + wOff];
			if (n == 1)
			{
				b[2 + bOff] = 1.0;
				zb[1 + 2 * nzb + zbOff] = 1.0;
			}
			return;
		}
		for (int i = 1; i <= m; i++)
		{
			x[i + xOff] = settings.AddStored(x[i + xOff], x[i + xOff]) - x[i + xOff];
		}
		// The block starts sit m apart, so g must hold at least 3m values from g1.
		int firstWork = 1;
		int secondWork = firstWork + m;
		int thirdWork = secondWork + m;
		int secondWorkBase = secondWork - 1;
		int thirdWorkBase = thirdWork - 1;
		// rho is the 2-norm of a. It is squared after ScaleMatrix and passed unchanged to every
		// solve.
		double rho = scaler.Norm2(m, a, a1, 1);
		bisector.ScaleMatrix(StringLookup.GetString(1159766033), 0, 0, rho, 1.0, m, 1, ref a, a1, m, ref ifail);
		rho *= rho;
		filler.FillTriangular(StringLookup.GetString(1159766017), m, 1, 1.0, 1.0, ref g, thirdWork + gOff, m);
		int zbColumnOff = nzb + zbOff;
		for (int j = 1; j <= m; j++)
		{
			// A failing solve returns at once, leaving w, b, zb and g only partly updated.
			evaluator.SolveSecularEquation(m, j, x, x1, a, a1, ref g, firstWork + gOff, rho, ref w[j + wOff], ref g, secondWork + gOff, ref ifail);
			if (ifail != 0)
			{
				return;
			}
			// For each index i, the third block multiplies together the solver outputs and, for
			// every other root j, divides by (x[i] - x[j])(x[i] + x[j]).
			g[thirdWorkBase + j + gOff] = g[thirdWorkBase + j + gOff] * g[j + gOff] * g[secondWorkBase + j + gOff];
			b[j + bOff] = -g[j + gOff];
			zb[j + zbColumnOff] = -g[j + 1 + gOff];
			for (int i = 1; i <= j - 1; i++)
			{
				g[thirdWorkBase + i + gOff] = g[thirdWorkBase + i + gOff] * g[i + gOff] * g[secondWorkBase + i + gOff] / (x[i + xOff] - x[j + xOff]) / (x[i + xOff] + x[j + xOff]);
			}
			for (int i = j + 1; i <= m; i++)
			{
				g[thirdWorkBase + i + gOff] = g[thirdWorkBase + i + gOff] * g[i + gOff] * g[secondWorkBase + i + gOff] / (x[i + xOff] - x[j + xOff]) / (x[i + xOff] + x[j + xOff]);
			}
		}
		for (int i = 1; i <= m; i++)
		{
			// Each weight becomes the square root of its accumulated product's magnitude, keeping
			// the sign of the original weight.
			a[i + aOff] = MathUtil.CopySign(Math.Sqrt(Math.Abs(g[thirdWorkBase + i + gOff])), a[i + aOff]);
		}
		for (int j = 1; j <= m; j++)
		{
			diflj = b[j + bOff];
			dj = w[j + wOff];
			negPole = -x[j + xOff];
			// For j equal to m, difrj and negNextPole keep earlier values, but the loop that would
			// use them does not run.
			if (j < m)
			{
				difrj = -zb[j + nzb + zbOff];
				negNextPole = -x[j + 1 + xOff];
			}
			g[j + gOff] = -a[j + aOff] / diflj / (x[j + xOff] + dj);
			for (int i = 1; i <= j - 1; i++)
			{
				g[i + gOff] = a[i + aOff] / (settings.AddStored(x[i + xOff], negPole) - diflj) / (x[i + xOff] + dj);
			}
			for (int i = j + 1; i <= m; i++)
			{
				g[i + gOff] = a[i + aOff] / (settings.AddStored(x[i + xOff], negNextPole) + difrj) / (x[i + xOff] + dj);
			}
			double norm = scaler.Norm2(m, g, g1, 1);
			g[secondWorkBase + j + gOff] = allocator.Dot(m, g, g1, 1, ra, ra1, 1) / norm;
			g[thirdWorkBase + j + gOff] = allocator.Dot(m, g, g1, 1, za, za1, 1) / norm;
			if (n == 1)
			{
				zb[j + 2 * nzb + zbOff] = norm;
			}
		}
		// ra and za are overwritten only after every column has been processed.
		scratch.CopyVector(m, g, secondWork + gOff, 1, ref ra, ra1, 1);
		scratch.CopyVector(m, g, thirdWork + gOff, 1, ref za, za1, 1);
	}
}
