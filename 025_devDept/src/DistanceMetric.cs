using System;

/// <summary>
/// Measures the relative distance between sample points.
/// </summary>
internal sealed class DistanceMetric : DistanceMetricBase
{
	#region Constructors
	public DistanceMetric(MetricOptions options)
	{
		this.options = options;
	}
	#endregion

	#region Declarations
	private MetricOptions options;
	#endregion

	#region Methods
	/// <summary>
	/// Computes the distance between two points given their difference vector.
	/// </summary>
	public double ComputeBoundedDistance(SamplePoint first, SamplePoint second, double[] difference, double bound)
	{
		double firstValue = 0d;
		double secondValue = 0d;
		double distance = 0d;
		// The bound parameter passed in is overwritten here, so its incoming value has no effect.
		bound = MetricOptions.Measure(difference, (double)first, (double)second, false, ref firstValue, ref secondValue);
		if (bound == 0d)
		{
			// A zero bound gives zero only for the same instance; distinct points are treated as
			// infinitely far apart.
			distance = ReferenceEquals(first, second) ? 0d : double.MaxValue;
		}
		else if (bound < double.MaxValue)
		{
			// Relative difference, for example values 2 and 4 give |2-4|/(2*4) = 0.25. A zero
			// value makes the product zero.
			distance = Math.Abs(firstValue - secondValue) / (firstValue * secondValue);
		}
		return distance;
	}
	/// <summary>
	/// Computes the distance between two points given their difference vector.
	/// </summary>
	public double ComputeDistance(SamplePoint first, SamplePoint second, double[] difference)
	{
		return ComputeBoundedDistance(first, second, difference, 0d);
	}
	/// <summary>
	/// Computes the distance between two stored points.
	/// </summary>
	public override double Distance(SampleMatrix matrix, PointSet points, uint first, uint second)
	{
		SamplePoint firstPoint = new SamplePoint();
		SamplePoint secondPoint = new SamplePoint();
		double[] difference = new double[points.Dimension];
		ArrayOps.Difference(matrix.RowOffset(second), matrix, matrix.RowOffset(first), matrix, 0u, difference, points.Dimension);
		points.GetPoint(first, firstPoint);
		points.GetPoint(second, secondPoint);
		return ComputeDistance(firstPoint, secondPoint, difference);
	}
	/// <summary>
	/// Computes the split gain and its direction between two stored points.
	/// </summary>
	public override void ComputeGainAndSign(SampleMatrix matrix, PointSet points, uint first, uint second, double threshold, ref int sign, ref double gain)
	{
		SamplePoint firstPoint = new SamplePoint();
		SamplePoint secondPoint = new SamplePoint();
		double[] difference = new double[points.Dimension];
		ArrayOps.Difference(matrix.RowOffset(second), matrix, matrix.RowOffset(first), matrix, 0u, difference, points.Dimension);
		points.GetPoint(first, firstPoint);
		points.GetPoint(second, secondPoint);
		double firstValue, secondValue;
		double norm = Norms.Euclidean(difference);
		firstValue = firstPoint.GetMagnitude();
		secondValue = secondPoint.GetMagnitude();
		// Equal magnitudes give -1.
		sign = secondValue > firstValue ? 1 : -1;
		gain = ComputeGain(firstValue, secondValue, norm, threshold);
	}
	/// <summary>
	/// Computes the gain from two values, the norm of their difference and a threshold.
	/// </summary>
	public double ComputeGain(double firstValue, double secondValue, double norm, double threshold)
	{
		double delta = Math.Abs(secondValue - firstValue);
		double gain = 0d;
		// The gain stays zero unless the magnitude change is above 1e-12 of the norm; this also
		// avoids dividing by zero.
		if (delta > 1e-12 * norm)
		{
			// For example threshold 0.5, norm 2 and delta 4 give 1 - 0.5*0.5 = 0.75. Negative
			// results are set to 0.
			gain = 1d - threshold * (norm / delta);
			gain = Math.Max(0d, gain);
		}
		return gain;
	}
	#endregion // Methods
} // end DistanceMetric
