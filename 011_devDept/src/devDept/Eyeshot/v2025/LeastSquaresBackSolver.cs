/*
 * Back-transforms a right-hand-side block B whose n rows are nl upper rows, one middle row and nr
 * lower rows, using stored rotations, a row permutation and the poles, difl, difr and z data. With
 * compq 0 it rotates B, gathers it into BX through perm, and forms each row j of B as a weighted
 * sum of BX rows. With compq 1 it builds BX from B with other weights, then scatters it back and
 * undoes the rotations. Helpers passed in or built by the constructor do the copies, rotations,
 * products and scaling.
 */
using System;
using devDept.Geometry;

namespace devDept.Eyeshot.v2025;

internal sealed class LeastSquaresBackSolver
{
	private WorkspaceBuffer workspace;

	private MatrixMultiplier multiplier;

	private LayoutConverter layoutConverter;

	private Initializer initializer;

	private BoundsChecker boundsChecker;

	private MatrixColumnScaler columnScaler;

	private ErrorLog errorLog;

	private Context context;

	private VectorMath4 vectorMath;

	public LeastSquaresBackSolver(WorkspaceBuffer workspaceBuffer, MatrixMultiplier matrixMultiplier, LayoutConverter converter, Initializer matrixInitializer, BoundsChecker checker, MatrixColumnScaler scaler, ErrorLog log, Context arithmetic, VectorMath4 vectors)
	{
		workspace = workspaceBuffer;
		multiplier = matrixMultiplier;
		layoutConverter = converter;
		initializer = matrixInitializer;
		boundsChecker = checker;
		columnScaler = scaler;
		errorLog = log;
		context = arithmetic;
		vectorMath = vectors;
	}

	/// <summary>
	/// Builds one StringMatcher, ErrorLog and Context and shares each among the helpers that need
	/// it, so the multiplier and initializer report to the same log as this solver.
	/// </summary>
	public LeastSquaresBackSolver()
	{
		WorkspaceBuffer workspaceBuffer = new WorkspaceBuffer();
		StringMatcher matcher = new StringMatcher();
		ErrorLog log = new ErrorLog();
		Context arithmetic = new Context();
		BoundsChecker checker = new BoundsChecker();
		MatrixColumnScaler scaler = new MatrixColumnScaler();
		VectorMath4 vectors = new VectorMath4();
		MatrixMultiplier matrixMultiplier = new MatrixMultiplier(matcher, log);
		LayoutConverter converter = new LayoutConverter(matcher);
		MachineParameters parameters = new MachineParameters(arithmetic);
		ArrayReader reader = new ArrayReader(arithmetic);
		LevelEstimator estimator = new LevelEstimator(arithmetic);
		Pipeline pipeline = new Pipeline(arithmetic, parameters, reader, estimator);
		AdapterFactory adapterFactory = new AdapterFactory(matcher, pipeline);
		Initializer matrixInitializer = new Initializer(matcher, adapterFactory, log);
		workspace = workspaceBuffer;
		multiplier = matrixMultiplier;
		layoutConverter = converter;
		initializer = matrixInitializer;
		boundsChecker = checker;
		columnScaler = scaler;
		errorLog = log;
		context = arithmetic;
		vectorMath = vectors;
	}

	public void Apply(int compq, int nl, int nr, int sqre, int nrhs, ref double[] b, int bOffset, int ldb, ref double[] bx, int bxOffset, int ldbx, int[] perm, int permOffset, int givptr, int[] givcol, int givcolOffset, int ldgcol, double[] givnum, int givnumOffset, int ldgnum, double[] poles, int polesOffset, double[] difl, int diflOffset, double[] difr, int difrOffset, double[] z, int zOffset, int k, double c, double s, ref double[] work, int workOffset, ref int info)
	{
		// Arrays use 1-based column-major indexing, so element (i, j) of b is at i + j*ldb +
		// bShift. Example: bOffset 0 and ldb 5 give bShift -6, so (1,1) maps to index 0. poles and
		// difr use ldgnum as their leading dimension.
		int bShift = bOffset - ldb - 1;
		int bxShift = bxOffset - ldbx - 1;
		int permShift = permOffset - 1;
		int givcolShift = givcolOffset - ldgcol - 1;
		int givnumShift = givnumOffset - ldgnum - 1;
		int polesShift = polesOffset - ldgnum - 1;
		int diflShift = diflOffset - 1;
		int difrShift = difrOffset - ldgnum - 1;
		int zShift = zOffset - 1;
		int workShift = workOffset - 1;
		// The checks run as two chains. A failure in the second chain overwrites a code set by the
		// first, and the negated code is reported as the bad argument's position.
		info = 0;
		if (compq < 0 || compq > 1)
		{
			info = -1;
		}
		else if (nl < 1)
		{
			info = -2;
		}
		else if (nr < 1)
		{
			info = -3;
		}
		else if (sqre < 0 || sqre > 1)
		{
			info = -4;
		}
		// n counts the nl rows, the middle row and the nr rows; m adds one more row when sqre is
		// 1.
		int n = nl + nr + 1;
		if (nrhs < 1)
		{
			info = -5;
		}
		else if (ldb < n)
		{
			info = -7;
		}
		else if (ldbx < n)
		{
			info = -9;
		}
		else if (givptr < 0)
		{
			info = -11;
		}
		else if (ldgcol < n)
		{
			info = -13;
		}
		else if (ldgnum < n)
		{
			info = -15;
		}
		else if (k < 1)
		{
			info = -20;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159499), -info);
			return;
		}
		int m = n + sqre;
		int nlp1 = nl + 1;
		if (compq == 0)
		{
			// Rotations are applied in stored order: givcol columns 2 and 1 name the two rows, and
			// givnum columns 2 and 1 give the coefficients.
			for (int i = 1; i <= givptr; i++)
			{
				boundsChecker.ApplyRotation(nrhs, ref b, givcol[i + 2 * ldgcol + givcolShift] + ldb + bShift, ldb, ref b, givcol[i + ldgcol + givcolShift] + ldb + bShift, ldb, givnum[i + 2 * ldgnum + givnumShift], givnum[i + ldgnum + givnumShift]);
			}
			// Middle row nl+1 becomes row 1 of BX and rows 2..n are gathered through perm.
			workspace.CopyVector(nrhs, b, nlp1 + ldb + bShift, ldb, ref bx, 1 + ldbx + bxShift, ldbx);
			for (int i = 2; i <= n; i++)
			{
				workspace.CopyVector(nrhs, b, perm[i + permShift] + ldb + bShift, ldb, ref bx, i + ldbx + bxShift, ldbx);
			}
			// With k equal to 1, row 1 of BX is copied back and its sign is flipped when z(1) is
			// negative.
			if (k == 1)
			{
				workspace.CopyVector(nrhs, bx, bxOffset, ldbx, ref b, bOffset, ldb);
				if (z[1 + zShift] < 0.0)
				{
					columnScaler.ScaleColumns(nrhs, -1.0, ref b, bOffset, ldb);
				}
			}
			else
			{
				// poles column 1 supplies dj and column 2 the values negated into dsigj. nextDifr
				// and nextSigma hold the (j+1) values for entries after j, and keep their last
				// values when j reaches k.
				int firstColumn = ldgnum + polesShift;
				int secondColumn = 2 * ldgnum + polesShift;
				double nextDifr = 0.0;
				double nextSigma = 0.0;
				for (int j = 1; j <= k; j++)
				{
					double diflj = difl[j + diflShift];
					double dj = poles[j + firstColumn];
					double dsigj = -poles[j + secondColumn];
					if (j < k)
					{
						nextDifr = -difr[j + ldgnum + difrShift];
						nextSigma = -poles[j + 1 + 2 * ldgnum + polesShift];
					}
					// Entries with a zero z or zero pole are set to 0 instead of being evaluated,
					// so they drop out of row j's sum.
					if (z[j + zShift] == 0.0 || poles[j + 2 * ldgnum + polesShift] == 0.0)
					{
						work[j + workShift] = 0.0;
					}
					else
					{
						work[j + workShift] = -poles[j + 2 * ldgnum + polesShift] * z[j + zShift] / diflj / (poles[j + 2 * ldgnum + polesShift] + dj);
					}
					// Entries before j use dsigj and diflj in the denominator, and entries after j
					// use nextSigma and nextDifr.
					for (int i = 1; i <= j - 1; i++)
					{
						if (z[i + zShift] == 0.0 || poles[i + 2 * ldgnum + polesShift] == 0.0)
						{
							work[i + workShift] = 0.0;
						}
						else
						{
							work[i + workShift] = poles[i + 2 * ldgnum + polesShift] * z[i + zShift] / (context.Add(poles[i + 2 * ldgnum + polesShift], dsigj) - diflj) / (poles[i + 2 * ldgnum + polesShift] + dj);
						}
					}
					for (int i = j + 1; i <= k; i++)
					{
						if (z[i + zShift] == 0.0 || poles[i + 2 * ldgnum + polesShift] == 0.0)
						{
							work[i + workShift] = 0.0;
						}
						else
						{
							work[i + workShift] = poles[i + 2 * ldgnum + polesShift] * z[i + zShift] / (context.Add(poles[i + 2 * ldgnum + polesShift], nextSigma) + nextDifr) / (poles[i + 2 * ldgnum + polesShift] + dj);
						}
					}
					// work(1) is forced to -1 after the loops, and the norm is taken of this final
					// vector.
					work[1 + workShift] = -1.0;
					double norm = vectorMath.ComputeNorm(k, work, workOffset, 1);
					// Row j of B becomes the product of BX's leading k rows with work, then is
					// rescaled with that norm and 1.0.
					multiplier.Multiply(StringResources.GetString(923160620), k, nrhs, 1.0, bx, bxOffset, ldbx, work, workOffset, 1, 0.0, ref b, j + ldb + bShift, ldb);
					initializer.Scale(StringResources.GetString(923160835), 0, 0, norm, 1.0, 1, nrhs, ref b, j + ldb + bShift, ldb, ref info);
				}
			}
			// Since m is n or n+1, this copies rows k+1..n unchanged whenever k is below m.
			if (k < Math.Max(m, n))
			{
				layoutConverter.Copy(StringResources.GetString(923160851), n - k, nrhs, bx, k + 1 + ldbx + bxShift, ldbx, ref b, k + 1 + ldb + bShift, ldb);
			}
		}
		else
		{
			if (k == 1)
			{
				workspace.CopyVector(nrhs, b, bOffset, ldb, ref bx, bxOffset, ldbx);
			}
			else
			{
				int secondColumn = 2 * ldgnum + polesShift;
				for (int j = 1; j <= k; j++)
				{
					double dsigj = poles[j + secondColumn];
					// Every entry is scaled by z(j), so a zero z(j) zeroes the whole vector for
					// column j.
					if (z[j + zShift] == 0.0)
					{
						work[j + workShift] = 0.0;
					}
					else
					{
						work[j + workShift] = -z[j + zShift] / difl[j + diflShift] / (dsigj + poles[j + ldgnum + polesShift]) / difr[j + 2 * ldgnum + difrShift];
					}
					for (int i = 1; i <= j - 1; i++)
					{
						if (z[j + zShift] == 0.0)
						{
							work[i + workShift] = 0.0;
						}
						else
						{
							work[i + workShift] = z[j + zShift] / (context.Add(dsigj, -poles[i + 1 + 2 * ldgnum + polesShift]) - difr[i + ldgnum + difrShift]) / (dsigj + poles[i + ldgnum + polesShift]) / difr[i + 2 * ldgnum + difrShift];
						}
					}
					for (int i = j + 1; i <= k; i++)
					{
						if (z[j + zShift] == 0.0)
						{
							work[i + workShift] = 0.0;
						}
						else
						{
							work[i + workShift] = z[j + zShift] / (context.Add(dsigj, -poles[i + 2 * ldgnum + polesShift]) - difl[i + diflShift]) / (dsigj + poles[i + ldgnum + polesShift]) / difr[i + 2 * ldgnum + difrShift];
						}
					}
					multiplier.Multiply(StringResources.GetString(923160620), k, nrhs, 1.0, b, bOffset, ldb, work, workOffset, 1, 0.0, ref bx, j + ldbx + bxShift, ldbx);
				}
			}
			// When sqre is 1, the extra row m is brought over and rotated against row 1 with c and
			// s.
			if (sqre == 1)
			{
				workspace.CopyVector(nrhs, b, m + ldb + bShift, ldb, ref bx, m + ldbx + bxShift, ldbx);
				boundsChecker.ApplyRotation(nrhs, ref bx, 1 + ldbx + bxShift, ldbx, ref bx, m + ldbx + bxShift, ldbx, c, s);
			}
			if (k < Math.Max(m, n))
			{
				layoutConverter.Copy(StringResources.GetString(923160851), n - k, nrhs, b, k + 1 + ldb + bShift, ldb, ref bx, k + 1 + ldbx + bxShift, ldbx);
			}
			// Row 1 of BX returns to middle row nl+1, row m returns when sqre is 1, and the other
			// rows scatter back through perm.
			workspace.CopyVector(nrhs, bx, 1 + ldbx + bxShift, ldbx, ref b, nlp1 + ldb + bShift, ldb);
			if (sqre == 1)
			{
				workspace.CopyVector(nrhs, bx, m + ldbx + bxShift, ldbx, ref b, m + ldb + bShift, ldb);
			}
			for (int i = 2; i <= n; i++)
			{
				workspace.CopyVector(nrhs, bx, i + ldbx + bxShift, ldbx, ref b, perm[i + permShift] + ldb + bShift, ldb);
			}
			// The rotations are undone in reverse order with the second coefficient negated,
			// mirroring the forward pass of the compq 0 branch.
			for (int i = givptr; i >= 1; i--)
			{
				boundsChecker.ApplyRotation(nrhs, ref b, givcol[i + 2 * ldgcol + givcolShift] + ldb + bShift, ldb, ref b, givcol[i + ldgcol + givcolShift] + ldb + bShift, ldb, givnum[i + 2 * ldgnum + givnumShift], -givnum[i + ldgnum + givnumShift]);
			}
		}
	}
}
