/*
 * Scales the n strided entries of x in place through repeated ScaleColumns calls. Each pass's
 * factor is chosen from a numerator that starts at value and a denominator that starts at 1. The
 * default constructor builds an AdapterFactory whose Pipeline shares a single Context with its
 * machine parameters, reader and estimator.
 */
using System;

internal sealed class Updater
{
	private AdapterFactory parameters;

	private MatrixColumnScaler columnScaler;

	private ScaleNormalizer normalizer;

	public Updater(AdapterFactory parameters, MatrixColumnScaler columnScaler, ScaleNormalizer normalizer)
	{
		this.parameters = parameters;
		this.columnScaler = columnScaler;
		this.normalizer = normalizer;
	}

	public Updater()
	{
		StringMatcher matcher = new StringMatcher();
		Context context = new Context();
		MatrixColumnScaler scaler = new MatrixColumnScaler();
		ScaleNormalizer scaleNormalizer = new ScaleNormalizer();
		MachineParameters machineParameters = new MachineParameters(context);
		ArrayReader reader = new ArrayReader(context);
		LevelEstimator estimator = new LevelEstimator(context);
		Pipeline pipeline = new Pipeline(context, machineParameters, reader, estimator);
		AdapterFactory factory = new AdapterFactory(matcher, pipeline);
		parameters = factory;
		columnScaler = scaler;
		normalizer = scaleNormalizer;
	}

	public void Solve(int n, double value, ref double[] x, int offset, int increment)
	{
		bool done = false;
		double scaledNumerator = 0.0;
		double numerator = 0.0;
		double denominator = 0.0;
		double scaledDenominator = 0.0;
		double factor = 0.0;
		// When n is 0 or less, x is left unchanged.
		if (n > 0)
		{
			double large = parameters.GetParameter(StringResources.GetString(923160720));
			double small = 1.0 / large;
			// large comes from the factory under a resource key and small starts as its
			// reciprocal; Normalize receives both by reference.
			normalizer.Normalize(ref large, ref small);
			numerator = value;
			denominator = 1.0;
			do
			{
				scaledNumerator = numerator * large;
				scaledDenominator = denominator / small;
				if (Math.Abs(scaledNumerator) > Math.Abs(denominator) && denominator != 0.0)
				{
					factor = large;
					done = false;
					numerator = scaledNumerator;
				}
				else if (Math.Abs(scaledDenominator) > Math.Abs(numerator))
				{
					factor = small;
					done = false;
					denominator = scaledDenominator;
				}
				else
				{
					// Only this branch sets done, so the loop ends on the pass that applies
					// denominator/numerator.
					factor = denominator / numerator;
					done = true;
				}
				columnScaler.ScaleColumns(n, factor, ref x, offset, increment);
			}
			while (!done);
		}
	}
}
