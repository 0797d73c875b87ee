/// <summary>
/// ComputeEigenvalues merges two halves of sizes n1 and n − n1 and deflates the result. It first
/// checks n, ldq and n1, reporting info −2, −6 or −3 through errorLog. It then scales z by 1/√2,
/// sets rho to |2·rho| and merges the order into indx. An entry is deflated when rho·|z| ≤ tol,
/// where tol = 8·eps·max(|d[jmax]|, |z[imax]|), and a pair is deflated when its rotation gives
/// |t·c·s| ≤ tol. If every entry is small, k is 0 and q and d are only permuted. Otherwise columns
/// are grouped by type into q2, deflated ones return to q after column k, and coltyp ends holding
/// the four type counts.
/// </summary>
internal sealed class TridiagonalEigenSolver
{
	private PivotFinder pivotFinder;

	private AdapterFactory adapterFactory;

	private MagnitudeCalculator magnitudeCalculator;

	private WorkspaceBuffer workspaceBuffer;

	private LayoutConverter layoutConverter;

	private ResultWriter resultWriter;

	private BoundsChecker boundsChecker;

	private MatrixColumnScaler columnScaler;

	private ErrorLog errorLog;

	private int[] columnCounts = new int[4];

	private int[] columnStarts = new int[4];

	public TridiagonalEigenSolver(PivotFinder pivotFinder, AdapterFactory adapterFactory, MagnitudeCalculator magnitudeCalculator, WorkspaceBuffer workspaceBuffer, LayoutConverter layoutConverter, ResultWriter resultWriter, BoundsChecker boundsChecker, MatrixColumnScaler columnScaler, ErrorLog errorLog)
	{
		this.pivotFinder = pivotFinder;
		this.adapterFactory = adapterFactory;
		this.magnitudeCalculator = magnitudeCalculator;
		this.workspaceBuffer = workspaceBuffer;
		this.layoutConverter = layoutConverter;
		this.resultWriter = resultWriter;
		this.boundsChecker = boundsChecker;
		this.columnScaler = columnScaler;
		this.errorLog = errorLog;
	}

	public TridiagonalEigenSolver()
	{
		PivotFinder pivotFinder = new PivotFinder();
		StringMatcher matcher = new StringMatcher();
		Context context = new Context();
		MagnitudeCalculator magnitudeCalculator = new MagnitudeCalculator();
		WorkspaceBuffer workspaceBuffer = new WorkspaceBuffer();
		ResultWriter resultWriter = new ResultWriter();
		BoundsChecker boundsChecker = new BoundsChecker();
		MatrixColumnScaler columnScaler = new MatrixColumnScaler();
		ErrorLog errorLog = new ErrorLog();
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader arrayReader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, arrayReader, levelEstimator);
		AdapterFactory adapterFactory = new AdapterFactory(matcher, pipeline);
		LayoutConverter layoutConverter = new LayoutConverter(matcher);
		this.pivotFinder = pivotFinder;
		this.adapterFactory = adapterFactory;
		this.magnitudeCalculator = magnitudeCalculator;
		this.workspaceBuffer = workspaceBuffer;
		this.layoutConverter = layoutConverter;
		this.resultWriter = resultWriter;
		this.boundsChecker = boundsChecker;
		this.columnScaler = columnScaler;
		this.errorLog = errorLog;
	}

	public void ComputeEigenvalues(ref int k, int n, int n1, ref double[] d, int dOffset, ref double[] q, int qOffset, int ldq, ref int[] indxq, int indxqOffset, ref double rho, ref double[] z, int zOffset, ref double[] dlamda, int dlamdaOffset, ref double[] w, int wOffset, ref double[] q2, int q2Offset, ref int[] indx, int indxOffset, ref int[] indxc, int indxcOffset, ref int[] indxp, int indxpOffset, ref int[] coltyp, int coltypOffset, ref int info)
	{
		int i = 0;
		int j = 0;
		int js = 0;
		int nj = 0;
		int pj = 0;
		int ct = 0;
		int k2 = 0;
		int iq1 = 0;
		int iq2 = 0;
		int n2 = 0;
		int n1p1 = 0;
		int imax = 0;
		int jmax = 0;
		double c = 0.0;
		double s = 0.0;
		double t = 0.0;
		double tau = 0.0;
		double eps = 0.0;
		double tol = 0.0;
		int countShift = -1;
		int startShift = -1;
		int dShift = -1 + dOffset;
		int qShift = -1 - ldq + qOffset;
		int indxqShift = -1 + indxqOffset;
		int zShift = -1 + zOffset;
		int dlamdaShift = -1 + dlamdaOffset;
		int wShift = -1 + wOffset;
		int q2Shift = -1 + q2Offset;
		int indxShift = -1 + indxOffset;
		int indxcShift = -1 + indxcOffset;
		int indxpShift = -1 + indxpOffset;
		int coltypShift = -1 + coltypOffset;
		info = 0;
		if (n < 0)
		{
			info = -2;
		}
		else if (ldq < System.Math.Max(1, n))
		{
			info = -6;
		}
		else if (System.Math.Min(1, n / 2) > n1 || n / 2 < n1)
		{
			info = -3;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159713), -info);
			return;
		}
		if (n == 0)
		{
			return;
		}
		n2 = n - n1;
		n1p1 = n1 + 1;
		if (rho < 0.0)
		{
			columnScaler.ScaleColumns(n2, -1.0, ref z, n1p1 + zShift, 1);
		}
		t = 1.0 / System.Math.Sqrt(2.0);
		columnScaler.ScaleColumns(n, t, ref z, zOffset, 1);
		rho = System.Math.Abs(2.0 * rho);
		for (i = n1p1; i <= n; i++)
		{
			indxq[i + indxqShift] += n1;
		}
		for (i = 1; i <= n; i++)
		{
			dlamda[i + dlamdaShift] = d[indxq[i + indxqShift] + dShift];
		}
		resultWriter.MergeSorted(n1, n2, dlamda, dlamdaOffset, 1, 1, ref indxc, indxcOffset);
		for (i = 1; i <= n; i++)
		{
			indx[i + indxShift] = indxq[indxc[i + indxcShift] + indxqShift];
		}
		imax = pivotFinder.FindPivotIndex(n, z, zOffset, 1);
		jmax = pivotFinder.FindPivotIndex(n, d, dOffset, 1);
		eps = adapterFactory.GetParameter(StringResources.GetString(923160827));
		tol = 8.0 * eps * System.Math.Max(System.Math.Abs(d[jmax + dShift]), System.Math.Abs(z[imax + zShift]));
		if (rho * System.Math.Abs(z[imax + zShift]) <= tol)
		{
			k = 0;
			iq2 = 1;
			for (j = 1; j <= n; j++)
			{
				i = indx[j + indxShift];
				workspaceBuffer.CopyVector(n, q, 1 + i * ldq + qShift, 1, ref q2, iq2 + q2Shift, 1);
				dlamda[j + dlamdaShift] = d[i + dShift];
				iq2 += n;
			}
			layoutConverter.Copy(StringResources.GetString(923160851), n, n, q2, q2Offset, n, ref q, qOffset, ldq);
			workspaceBuffer.CopyVector(n, dlamda, dlamdaOffset, 1, ref d, dOffset, 1);
			return;
		}
		for (i = 1; i <= n1; i++)
		{
			coltyp[i + coltypShift] = 1;
		}
		for (i = n1p1; i <= n; i++)
		{
			coltyp[i + coltypShift] = 3;
		}
		k = 0;
		k2 = n + 1;
		for (j = 1; j <= n; j++)
		{
			nj = indx[j + indxShift];
			if (rho * System.Math.Abs(z[nj + zShift]) <= tol)
			{
				k2--;
				coltyp[nj + coltypShift] = 4;
				indxp[k2 + indxpShift] = nj;
				continue;
			}
			pj = nj;
			break;
		}
		if (j <= n)
		{
			while (true)
			{
				j++;
				nj = indx[j + indxShift];
				if (j > n)
				{
					break;
				}
				if (rho * System.Math.Abs(z[nj + zShift]) <= tol)
				{
					k2--;
					coltyp[nj + coltypShift] = 4;
					indxp[k2 + indxpShift] = nj;
					continue;
				}
				s = z[pj + zShift];
				c = z[nj + zShift];
				tau = magnitudeCalculator.Hypot(c, s);
				t = d[nj + dShift] - d[pj + dShift];
				c /= tau;
				s = -s / tau;
				if (System.Math.Abs(t * c * s) <= tol)
				{
					z[nj + zShift] = tau;
					z[pj + zShift] = 0.0;
					if (coltyp[nj + coltypShift] != coltyp[pj + coltypShift])
					{
						coltyp[nj + coltypShift] = 2;
					}
					coltyp[pj + coltypShift] = 4;
					boundsChecker.ApplyRotation(n, ref q, 1 + pj * ldq + qShift, 1, ref q, 1 + nj * ldq + qShift, 1, c, s);
					t = d[pj + dShift] * System.Math.Pow(c, 2.0) + d[nj + dShift] * System.Math.Pow(s, 2.0);
					d[nj + dShift] = d[pj + dShift] * System.Math.Pow(s, 2.0) + d[nj + dShift] * System.Math.Pow(c, 2.0);
					d[pj + dShift] = t;
					k2--;
					i = 1;
					while (k2 + i <= n && d[pj + dShift] < d[indxp[k2 + i + indxpShift] + dShift])
					{
						indxp[k2 + i - 1 + indxpShift] = indxp[k2 + i + indxpShift];
						indxp[k2 + i + indxpShift] = pj;
						i++;
					}
					indxp[k2 + i - 1 + indxpShift] = pj;
					pj = nj;
				}
				else
				{
					k = k + 1;
					dlamda[k + dlamdaShift] = d[pj + dShift];
					w[k + wShift] = z[pj + zShift];
					indxp[k + indxpShift] = pj;
					pj = nj;
				}
			}
		}
		k = k + 1;
		dlamda[k + dlamdaShift] = d[pj + dShift];
		w[k + wShift] = z[pj + zShift];
		indxp[k + indxpShift] = pj;
		for (j = 1; j <= 4; j++)
		{
			columnCounts[j + countShift] = 0;
		}
		for (j = 1; j <= n; j++)
		{
			ct = coltyp[j + coltypShift];
			columnCounts[ct + countShift]++;
		}
		columnStarts[1 + startShift] = 1;
		columnStarts[2 + startShift] = 1 + columnCounts[1 + countShift];
		columnStarts[3 + startShift] = columnStarts[2 + startShift] + columnCounts[2 + countShift];
		columnStarts[4 + startShift] = columnStarts[3 + startShift] + columnCounts[3 + countShift];
		k = n - columnCounts[4 + countShift];
		for (j = 1; j <= n; j++)
		{
			js = indxp[j + indxpShift];
			ct = coltyp[js + coltypShift];
			indx[columnStarts[ct + startShift] + indxShift] = js;
			indxc[columnStarts[ct + startShift] + indxcShift] = j;
			columnStarts[ct + startShift]++;
		}
		i = 1;
		iq1 = 1;
		iq2 = 1 + (columnCounts[1 + countShift] + columnCounts[2 + countShift]) * n1;
		for (j = 1; j <= columnCounts[1 + countShift]; j++)
		{
			js = indx[i + indxShift];
			workspaceBuffer.CopyVector(n1, q, 1 + js * ldq + qShift, 1, ref q2, iq1 + q2Shift, 1);
			z[i + zShift] = d[js + dShift];
			i++;
			iq1 += n1;
		}
		for (j = 1; j <= columnCounts[2 + countShift]; j++)
		{
			js = indx[i + indxShift];
			workspaceBuffer.CopyVector(n1, q, 1 + js * ldq + qShift, 1, ref q2, iq1 + q2Shift, 1);
			workspaceBuffer.CopyVector(n2, q, n1 + 1 + js * ldq + qShift, 1, ref q2, iq2 + q2Shift, 1);
			z[i + zShift] = d[js + dShift];
			i++;
			iq1 += n1;
			iq2 += n2;
		}
		for (j = 1; j <= columnCounts[3 + countShift]; j++)
		{
			js = indx[i + indxShift];
			workspaceBuffer.CopyVector(n2, q, n1 + 1 + js * ldq + qShift, 1, ref q2, iq2 + q2Shift, 1);
			z[i + zShift] = d[js + dShift];
			i++;
			iq2 += n2;
		}
		iq1 = iq2;
		for (j = 1; j <= columnCounts[4 + countShift]; j++)
		{
			js = indx[i + indxShift];
			workspaceBuffer.CopyVector(n, q, 1 + js * ldq + qShift, 1, ref q2, iq2 + q2Shift, 1);
			iq2 += n;
			z[i + zShift] = d[js + dShift];
			i++;
		}
		layoutConverter.Copy(StringResources.GetString(923160851), n, columnCounts[4 + countShift], q2, iq1 + q2Shift, n, ref q, 1 + (k + 1) * ldq + qShift, ldq);
		workspaceBuffer.CopyVector(n - k, z, k + 1 + zShift, 1, ref d, k + 1 + dShift, 1);
		for (j = 1; j <= 4; j++)
		{
			coltyp[j + coltypShift] = columnCounts[j + countShift];
		}
	}
}
