/*
 * Runs an in-place iterative reduction on the array z, which holds n q values at odd positions and
 * n−1 e values at even positions, counting from position 1. Results and failures are reported
 * through info and errorLog. Cases with n at most 2, all-zero e or zero trace are finished
 * directly. Otherwise the data is spread to four slots per entry and worked in two alternating
 * halves selected by pp. evaluator.RunBisection is called on the active block i0..n0, which is
 * split wherever e terms become negligible, until n0 drops below 1. The final values are sorted by
 * normalizer and followed by summary statistics.
 */
using System;

internal sealed class Processor
{
	private Evaluator2 evaluator;

	private Normalizer normalizer;

	private ErrorLog errorLog;

	private AdapterFactory adapterFactory;

	private BufferPool2 bufferPool;

	public Processor(Evaluator2 evaluator2, Normalizer normalizer2, ErrorLog errorLog2, AdapterFactory adapterFactory2, BufferPool2 bufferPool2)
	{
		evaluator = evaluator2;
		normalizer = normalizer2;
		errorLog = errorLog2;
		adapterFactory = adapterFactory2;
		bufferPool = bufferPool2;
	}

	public Processor()
	{
		RandomFactory randomFactory = new RandomFactory();
		StringMatcher matcher = new StringMatcher();
		Context context = new Context();
		LimitSet limits = new LimitSet();
		ErrorLog log = new ErrorLog();
		ArrayPool arrayPool = new ArrayPool();
		TimerSource timerSource = new TimerSource();
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader reader = new ArrayReader(context);
		LevelEstimator levelEstimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, reader, levelEstimator);
		AdapterFactory factory = new AdapterFactory(matcher, pipeline);
		SplineCoefficientCalculator calculator = new SplineCoefficientCalculator(factory);
		Evaluator2 evaluator2 = new Evaluator2(randomFactory, calculator, limits, factory);
		Normalizer normalizer2 = new Normalizer(matcher, log);
		BufferPool2 pool = new BufferPool2(arrayPool, timerSource);
		evaluator = evaluator2;
		normalizer = normalizer2;
		errorLog = log;
		adapterFactory = factory;
		bufferPool = pool;
	}

	public void FitCoefficients(int n, ref double[] z, int offset, ref int info)
	{
		bool ieee = false;
		// origin = offset − 1 lets the code use 1-based positions, so position 1 is z[offset].
		int origin = -1 + offset;
		int sortInfo = 0;
		info = 0;
		double eps = adapterFactory.GetParameter(StringResources.GetString(923159813));
		double safeMin = adapterFactory.GetParameter(StringResources.GetString(923160784));
		// tol2 is the squared relative threshold below which an e term is treated as negligible.
		// For example, eps = 1e-16 gives 1e-28.
		double tol2 = Math.Pow(eps * 100.0, 2.0);
		if (n < 0)
		{
			info = -1;
			errorLog.ReportIllegalValue(StringResources.GetString(923159219), 1);
			return;
		}
		if (n == 0)
		{
			return;
		}
		if (n == 1)
		{
			// With one value, only its sign is checked and z is left unchanged.
			if (z[1 + origin] < 0.0)
			{
				info = -201;
				errorLog.ReportIllegalValue(StringResources.GetString(923159219), 2);
			}
			return;
		}
		// Worked example: z = 4, 1, 1 needs no swap and stores 6 at position 5. Then t = 2 and s ≈
		// 0.236, giving 5.236 at position 1 and 0.764 at positions 2 and 3. Their sum, 6, is
		// stored at position 6.
		if (n == 2)
		{
			if (z[2 + origin] < 0.0 || z[3 + origin] < 0.0)
			{
				info = -2;
				errorLog.ReportIllegalValue(StringResources.GetString(923159219), 2);
				return;
			}
			if (z[3 + origin] > z[1 + origin])
			{
				double swap = z[3 + origin];
				z[3 + origin] = z[1 + origin];
				z[1 + origin] = swap;
			}
			z[5 + origin] = z[1 + origin] + z[2 + origin] + z[3 + origin];
			if (z[2 + origin] > z[3 + origin] * tol2)
			{
				double t = 0.5 * (z[1 + origin] - z[3 + origin] + z[2 + origin]);
				double s = z[3 + origin] * (z[2 + origin] / t);
				if (s <= t)
				{
					s = z[3 + origin] * (z[2 + origin] / (t * (1.0 + Math.Sqrt(1.0 + s / t))));
				}
				else
				{
					s = z[3 + origin] * (z[2 + origin] / (t + Math.Sqrt(t) * Math.Sqrt(t + s)));
				}
				t = z[1 + origin] + (s + z[2 + origin]);
				z[3 + origin] = z[3 + origin] * (z[1 + origin] / t);
				z[1 + origin] = t;
			}
			z[2 + origin] = z[3 + origin];
			z[6 + origin] = z[2 + origin] + z[1 + origin];
			return;
		}
		// Every q and e value must be non-negative. The error code names the failing position, so
		// a negative value at position 3 gives info −203. d and e collect the sums of the q values
		// and the e values.
		z[2 * n + origin] = 0.0;
		double emin = z[2 + origin];
		double qmax = 0.0;
		double zmax = 0.0;
		double d = 0.0;
		double e = 0.0;
		int k;
		for (k = 1; k <= 2 * (n - 1); k += 2)
		{
			if (z[k + origin] < 0.0)
			{
				info = -(200 + k);
				errorLog.ReportIllegalValue(StringResources.GetString(923159219), 2);
				return;
			}
			if (z[k + 1 + origin] < 0.0)
			{
				info = -(200 + k + 1);
				errorLog.ReportIllegalValue(StringResources.GetString(923159219), 2);
				return;
			}
			d += z[k + origin];
			e += z[k + 1 + origin];
			qmax = Math.Max(qmax, z[k + origin]);
			emin = Math.Min(emin, z[k + 1 + origin]);
			zmax = Math.Max(qmax, Math.Max(zmax, z[k + 1 + origin]));
		}
		if (z[2 * n - 1 + origin] < 0.0)
		{
			info = -(200 + 2 * n - 1);
			errorLog.ReportIllegalValue(StringResources.GetString(923159219), 2);
			return;
		}
		d += z[2 * n - 1 + origin];
		qmax = Math.Max(qmax, z[2 * n - 1 + origin]);
		zmax = Math.Max(qmax, zmax);
		// With every e value zero, the q values are already the results. They are compacted to
		// positions 1..n and sorted, and d is stored at position 2n−1.
		if (e == 0.0)
		{
			for (k = 2; k <= n; k++)
			{
				z[k + origin] = z[2 * k - 1 + origin];
			}
			normalizer.SortInPlace(StringResources.GetString(923159460), n, ref z, offset, ref sortInfo);
			z[2 * n - 1 + origin] = d;
			return;
		}
		double trace = d + e;
		if (trace == 0.0)
		{
			z[2 * n - 1 + origin] = 0.0;
			return;
		}
		// ieee is true only when both ResolveParameter queries, for 10 and 11, return 1. It is
		// passed through to RunBisection.
		ieee = bufferPool.ResolveParameter(10, StringResources.GetString(923159219), StringResources.GetString(923160896), 1, 2, 3, 4) == 1 && bufferPool.ResolveParameter(11, StringResources.GetString(923159219), StringResources.GetString(923160896), 1, 2, 3, 4) == 1;
		// Entry j moves to four slots: q at 4j−3, e at 4j−1, with 4j−2 and 4j zeroed. The loop
		// runs from the top so sources are read before they are overwritten.
		for (k = 2 * n; k >= 2; k -= 2)
		{
			z[2 * k + origin] = 0.0;
			z[2 * k - 1 + origin] = z[k + origin];
			z[2 * k - 2 + origin] = 0.0;
			z[2 * k - 3 + origin] = z[k - 1 + origin];
		}
		int i0 = 1;
		int n0 = n;
		int i4;
		double temp;
		// When the last q exceeds 1.5 times the first, the q and e entries are reversed end to
		// end.
		if (1.5 * z[4 * i0 - 3 + origin] < z[4 * n0 - 3 + origin])
		{
			int ipn4 = 4 * (i0 + n0);
			for (i4 = 4 * i0; i4 <= 2 * (i0 + n0 - 1); i4 += 4)
			{
				temp = z[i4 - 3 + origin];
				z[i4 - 3 + origin] = z[ipn4 - i4 - 3 + origin];
				z[ipn4 - i4 - 3 + origin] = temp;
				temp = z[i4 - 1 + origin];
				z[i4 - 1 + origin] = z[ipn4 - i4 - 5 + origin];
				z[ipn4 - i4 - 5 + origin] = temp;
			}
		}
		int pp = 0;
		// Two passes run, with pp 0 and then 1. Each sweeps backward to set d, then forward,
		// writing into the other half of each four-slot group. An e at or below tol2·d is set to
		// −0.0 to mark a split. The safeMin test picks a ratio form that avoids overflow or
		// underflow.
		for (k = 1; k <= 2; k++)
		{
			d = z[4 * n0 + pp - 3 + origin];
			for (i4 = 4 * (n0 - 1) + pp; i4 >= 4 * i0 + pp; i4 -= 4)
			{
				if (z[i4 - 1 + origin] <= tol2 * d)
				{
					z[i4 - 1 + origin] = -0.0;
					d = z[i4 - 3 + origin];
				}
				else
				{
					d = z[i4 - 3 + origin] * (d / (d + z[i4 - 1 + origin]));
				}
			}
			emin = z[4 * i0 + pp + 1 + origin];
			d = z[4 * i0 + pp - 3 + origin];
			for (i4 = 4 * i0 + pp; i4 <= 4 * (n0 - 1) + pp; i4 += 4)
			{
				z[i4 - 2 * pp - 2 + origin] = d + z[i4 - 1 + origin];
				if (z[i4 - 1 + origin] <= tol2 * d)
				{
					z[i4 - 1 + origin] = -0.0;
					z[i4 - 2 * pp - 2 + origin] = d;
					z[i4 - 2 * pp + origin] = 0.0;
					d = z[i4 + 1 + origin];
				}
				else if (safeMin * z[i4 + 1 + origin] < z[i4 - 2 * pp - 2 + origin] && safeMin * z[i4 - 2 * pp - 2 + origin] < z[i4 + 1 + origin])
				{
					temp = z[i4 + 1 + origin] / z[i4 - 2 * pp - 2 + origin];
					z[i4 - 2 * pp + origin] = z[i4 - 1 + origin] * temp;
					d *= temp;
				}
				else
				{
					z[i4 - 2 * pp + origin] = z[i4 + 1 + origin] * (z[i4 - 1 + origin] / z[i4 - 2 * pp - 2 + origin]);
					d = z[i4 + 1 + origin] * (d / z[i4 - 2 * pp - 2 + origin]);
				}
				emin = Math.Min(emin, z[i4 - 2 * pp + origin]);
			}
			z[4 * n0 - pp - 2 + origin] = d;
			qmax = z[4 * i0 - pp - 2 + origin];
			for (i4 = 4 * i0 - pp + 2; i4 <= 4 * n0 - pp - 2; i4 += 4)
			{
				qmax = Math.Max(qmax, z[i4 + origin]);
			}
			pp = 1 - pp;
		}
		int ttype = 0;
		double dmin1 = 0.0;
		double dmin2 = 0.0;
		double dn = 0.0;
		double dn1 = 0.0;
		double dn2 = 0.0;
		double tau = 0.0;
		int iter = 2;
		int nfail = 0;
		int ndiv = 2 * (n0 - i0);
		bool finished = false;
		// Each outer pass scans upward from n0 to the first non-positive e to find the bottom
		// unsplit block i0..n0. It also gathers qmin, emax and qmax for the starting dmin. At most
		// n+1 passes are allowed.
		for (int outer = 1; outer <= n + 1; outer++)
		{
			if (n0 < 1)
			{
				finished = true;
				break;
			}
			double desig = 0.0;
			double sigma;
			if (n0 == n)
			{
				sigma = 0.0;
			}
			else
			{
				// sigma comes back negated from the slot at 4·n0−1, which an earlier split filled
				// with −sigma. A negative value here ends with info 1.
				sigma = -z[4 * n0 - 1 + origin];
			}
			if (sigma < 0.0)
			{
				info = 1;
				return;
			}
			double emax = 0.0;
			if (n0 > i0)
			{
				emin = Math.Abs(z[4 * n0 - 5 + origin]);
			}
			else
			{
				emin = 0.0;
			}
			double qmin = z[4 * n0 - 3 + origin];
			qmax = qmin;
			for (i4 = 4 * n0; i4 >= 8; i4 -= 4)
			{
				if (z[i4 - 5 + origin] <= 0.0)
				{
					break;
				}
				if (qmin >= 4.0 * emax)
				{
					qmin = Math.Min(qmin, z[i4 - 3 + origin]);
					emax = Math.Max(emax, z[i4 - 5 + origin]);
				}
				qmax = Math.Max(qmax, z[i4 - 7 + origin] + z[i4 - 5 + origin]);
				emin = Math.Min(emin, z[i4 - 5 + origin]);
			}
			i0 = i4 / 4;
			z[4 * n0 - 1 + origin] = emin;
			double dmin = -Math.Max(0.0, qmin - 2.0 * Math.Sqrt(qmin) * Math.Sqrt(emax));
			pp = 0;
			// Inner iterations are capped at 30 per row of the block, so a five-row block allows
			// 150. Exhausting them without the block emptying gives info 2.
			int maxIterations = 30 * (n0 - i0 + 1);
			bool split = false;
			for (int inner = 1; inner <= maxIterations; inner++)
			{
				if (i0 > n0)
				{
					split = true;
					break;
				}
				evaluator.RunBisection(i0, ref n0, ref z, offset, pp, ref dmin, ref sigma, ref desig, ref qmax, ref nfail, ref iter, ref ndiv, ieee, ref ttype, ref dmin1, ref dmin2, ref dn, ref dn1, ref dn2, ref tau);
				// Toggling pp after each call makes the next call read the half that the previous
				// one wrote.
				pp = 1 - pp;
				if (pp == 0 && n0 - i0 >= 3)
				{
					// For blocks of four or more rows, interior e terms found negligible are
					// marked with −sigma. i0 then moves past the last mark, so later calls treat
					// the rows above it as split off.
					if (z[4 * n0 + origin] <= tol2 * qmax || z[4 * n0 - 1 + origin] <= tol2 * sigma)
					{
						int splitAt = i0 - 1;
						qmax = z[4 * i0 - 3 + origin];
						emin = z[4 * i0 - 1 + origin];
						double oldEmin = z[4 * i0 + origin];
						for (i4 = 4 * i0; i4 <= 4 * (n0 - 3); i4 += 4)
						{
							if (z[i4 + origin] <= tol2 * z[i4 - 3 + origin] || z[i4 - 1 + origin] <= tol2 * sigma)
							{
								z[i4 - 1 + origin] = -sigma;
								splitAt = i4 / 4;
								qmax = 0.0;
								emin = z[i4 + 3 + origin];
								oldEmin = z[i4 + 4 + origin];
							}
							else
							{
								qmax = Math.Max(qmax, z[i4 + 1 + origin]);
								emin = Math.Min(emin, z[i4 - 1 + origin]);
								oldEmin = Math.Min(oldEmin, z[i4 + origin]);
							}
						}
						z[4 * n0 - 1 + origin] = emin;
						z[4 * n0 + origin] = oldEmin;
						i0 = splitAt + 1;
					}
				}
			}
			if (!split)
			{
				info = 2;
				return;
			}
		}
		// The run counts as finished only when n0 fell below 1 inside an outer pass. Otherwise
		// info is 3.
		if (!finished)
		{
			info = 3;
			return;
		}
		// Results sit at 4k−3 and are compacted to position k. Position 1 is already in place.
		// They are then sorted.
		for (k = 2; k <= n; k++)
		{
			z[k + origin] = z[4 * k - 3 + origin];
		}
		normalizer.SortInPlace(StringResources.GetString(923159460), n, ref z, offset, ref sortInfo);
		e = 0.0;
		for (k = n; k >= 1; k--)
		{
			e += z[k + origin];
		}
		// Positions 2n+1 to 2n+5 receive, in order: the trace, the sum of the results, iter,
		// ndiv/n², and nfail as a percentage of iter.
		z[2 * n + 1 + origin] = trace;
		z[2 * n + 2 + origin] = e;
		z[2 * n + 3 + origin] = Convert.ToDouble(iter);
		z[2 * n + 4 + origin] = Convert.ToDouble(ndiv) / Convert.ToDouble(Math.Pow((double)n, 2.0));
		z[2 * n + 5 + origin] = 100.0 * nfail / Convert.ToDouble(iter);
	}
}
