using System;

/// <summary>
/// Measures the logarithmic distance between sample points.
/// </summary>
internal sealed class LogDistanceMetric : DistanceMetricBase
{
	#region Constructors
	public LogDistanceMetric(MetricOptions options)
	{
		dimension = options.Dimension;
	}
	#endregion

	#region Declarations
	private uint dimension;
	#endregion

	#region Methods
	/// <summary>
	/// Computes the distance between two points given their difference vector.
	/// </summary>
	public double ComputeBoundedDistance(SamplePoint first, SamplePoint second, double[] difference, ref double bound)
	{
		double firstValue = 0d;
		double secondValue = 0d;
		double distance = 0d;
		// Here bound is by ref, so the caller receives the measured bound.
		bound = MetricOptions.Measure(difference, (double)first, (double)second, false, ref firstValue, ref secondValue);
		// Bounds under 1e-12 count as zero: distinct points are treated as infinitely far apart.
		if (bound < 1e-12)
		{
			distance = ReferenceEquals(first, second) ? 0d : double.MaxValue;
		}
		else if (bound < double.MaxValue)
		{
			double inverse = 1d / bound;
			double ratio;
			if (firstValue > secondValue)
				ratio = firstValue / secondValue;
			else
				ratio = secondValue / firstValue;
			// For example bound 1 and ratio e give distance 1, and then e^1 - 1 ≈ 1.718.
			distance = inverse * Math.Log(ratio);
			// Exp overflows a double a little above 709, so values from 700 upward are capped at
			// MaxValue.
			if (distance < 700d)
				distance = Math.Exp(distance) - 1d;
			else
				distance = double.MaxValue;
		}
		return distance;
	}
	/// <summary>
	/// Computes the distance between two points given their difference vector.
	/// </summary>
	public double ComputeDistance(SamplePoint first, SamplePoint second, double[] difference)
	{
		double bound = 0d;
		return ComputeBoundedDistance(first, second, difference, ref bound);
	}
	/// <summary>
	/// Computes the distance between two stored points.
	/// </summary>
	public override double Distance(SampleMatrix matrix, PointSet points, uint first, uint second)
	{
		SamplePoint firstPoint = new SamplePoint();
		SamplePoint secondPoint = new SamplePoint();
		double[] difference = new double[dimension];
		ArrayOps.Difference(matrix.RowOffset(second), matrix, matrix.RowOffset(first), matrix, 0u, difference, dimension);
		points.GetPoint(first, firstPoint);
		points.GetPoint(second, secondPoint);
		return ComputeDistance(firstPoint, secondPoint, difference);
	}
	/// <summary>
	/// Computes the distance between a given point and a stored point.
	/// </summary>
	public override double DistanceFromPoint(SampleMatrix matrix, PointSet points, uint first, uint second, SamplePoint origin)
	{
		SamplePoint secondPoint = new SamplePoint();
		double[] difference = new double[dimension];
		ArrayOps.Difference(matrix.RowOffset(second), matrix, matrix.RowOffset(first), matrix, 0u, difference, dimension);
		points.GetPoint(second, secondPoint);
		// The distance starts from the given origin instead of the first stored point; the
		// difference vector still uses row first.
		return ComputeDistance(origin, secondPoint, difference);
	}
	/// <summary>
	/// Computes the split gain and its direction between two stored points.
	/// </summary>
	public override void ComputeGainAndSign(SampleMatrix matrix, PointSet points, uint first, uint second, double threshold, ref int sign, ref double gain)
	{
		SamplePoint firstPoint = new SamplePoint();
		SamplePoint secondPoint = new SamplePoint();
		double[] difference = new double[dimension];
		points.GetPoint(first, firstPoint);
		points.GetPoint(second, secondPoint);
		ArrayOps.Difference(matrix.RowOffset(second), matrix, matrix.RowOffset(first), matrix, 0u, difference, dimension);
		double firstValue, secondValue;
		double norm = Norms.Euclidean(difference);
		firstValue = firstPoint.GetMagnitude();
		secondValue = secondPoint.GetMagnitude();
		if (secondValue > firstValue)
			sign = 1;
		else
			sign = -1;
		gain = ComputeGain(firstValue, secondValue, norm, threshold);
	}
	/// <summary>
	/// Computes the gain from two values, the norm of their difference and a threshold.
	/// </summary>
	public static double ComputeGain(double firstValue, double secondValue, double norm, double threshold)
	{
		double delta = Math.Abs(secondValue - firstValue);
		double gain = 0d;
		// Unlike DistanceMetric, any non-zero change is counted, without scaling by the norm.
		if (delta > 0d)
		{
			// For example threshold e-1, norm 1 and delta 2 give 1 - 1*0.5 = 0.5.
			gain = 1d - Math.Log(threshold + 1d) * (norm / delta);
			gain = Math.Max(0d, gain);
		}
		return gain;
	}
	#endregion // Methods
} // end LogDistanceMetric
