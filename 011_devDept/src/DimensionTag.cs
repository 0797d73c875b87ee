/*
 * Measures weighted lengths between points and resamples polylines at evenly spaced targets along
 * the accumulated length. The resampling also interpolates a weight for each new point, and a
 * parameter when parameters are given. Every Evaluate overload reduces its input to one Euclidean
 * length and passes it to NormalizeByArc. Integrate builds a cumulative length table, picks a
 * segment count, then walks the table once to place interior points. IntegrateSamples applies the
 * same count rule to a single pair of points.
 */
using System;

internal sealed class DimensionTag : InterpolationMath
{
	public uint SampleCount;

	public static uint DefaultSampleCount;

	public DimensionTag(uint sampleCount)
	{
		SampleCount = sampleCount;
		// DefaultSampleCount is static, so the last constructed instance sets it for all.
		// BoundedWork and DimensionProvider read it; the instance methods use SampleCount.
		DefaultSampleCount = SampleCount;
	}

	public static double Evaluate(double[] first, double[] second, double lower, double upper, bool flag)
	{
		return Evaluate(VectorKernels.DistanceAll(first, second), lower, upper, flag);
	}

	public static double Evaluate(double[] vector, double lower, double upper, bool flag)
	{
		return Evaluate(VectorMath.Length(vector), lower, upper, flag);
	}

	public static double Evaluate(double length, double lower, double upper, bool flag)
	{
		return InterpolationMath.NormalizeByArc(length, lower, upper, flag);
	}

	public static double EvaluateWithBounds(double[] first, double[] second, double lower, double upper, bool flag)
	{
		return Evaluate(first, second, lower, upper, flag);
	}

	/// <summary>
	/// lowerRatio and upperRatio are the raw length divided by each bound, so a zero bound gives an
	/// infinite or NaN ratio.
	/// </summary>
	public static double EvaluateWithBoundsOut(double[] vector, double lower, double upper, bool flag, ref double lowerRatio, ref double upperRatio)
	{
		double length = VectorMath.Length(vector);
		lowerRatio = length / lower;
		upperRatio = length / upper;
		return Evaluate(length, lower, upper, flag);
	}

	public static double ComputeDistance(Sample sample)
	{
		return InterpolationMath.ArcLengthFactor((double)new Sample((double)sample), (double)new Sample((double)sample));
	}

	public double ComputeDistance(Sample first, Sample second)
	{
		return InterpolationMath.ArcLengthFactor((double)new Sample((double)first), (double)new Sample((double)second));
	}

	/// <summary>
	/// Returns the total weighted length of the polyline through indices. The outputs are cleared
	/// and are filled with interior points only when total is at least minLength and more than one
	/// segment results.
	/// </summary>
	public double Integrate(Geometry2 points, UIntVector indices, IDoubleVector parameters, BoundedWork weights, double minLength, bool even, uint minCount, uint maxCount, Geometry2 outPoints, BoundedWork outWeights, IDoubleVector outParameters)
	{
		uint count = indices.GetLength();
		double[] blended = new double[SampleCount];
		uint multiple = Convert.ToUInt32(even ? 2 : 1);
		double total = 0.0;
		IDoubleVector cumulative = new IDoubleVector();
		outPoints.Clear();
		outWeights.Clear();
		outParameters.Clear();
		cumulative.Reserve(count, 1u);
		cumulative.Add(0.0);
		// Each consecutive pair of indices is one segment. cumulative starts with 0 and gains the
		// running total after each segment, so entry k is the length before segment k.
		for (uint i = 0u; i < count - 1; i++)
		{
			uint startIndex = Convert.ToUInt32(indices[i]);
			uint endIndex = Convert.ToUInt32(indices[i + 1]);
			double startWeight = weights[i];
			double endWeight = weights[i + 1];
			uint startOffset = points.ToOffset(startIndex);
			double[] start = new double[SampleCount];
			VectorKernels.CopyStrided(startOffset, (IDoubleVector)points, 0u, start, SampleCount);
			uint endOffset = points.ToOffset(Convert.ToUInt32(endIndex));
			double[] end = new double[SampleCount];
			VectorKernels.CopyStrided(endOffset, (IDoubleVector)points, 0u, end, SampleCount);
			double length = EvaluateWithBounds(start, end, startWeight, endWeight, false);
			total += length;
			cumulative.Add(total);
		}
		// The count is clamped to at least 1 and minCount, then to at most maxCount, and made even
		// afterwards. A rounded count of 9 with minCount 2, maxCount 5 and even set becomes 5,
		// then 6, which is above maxCount.
		uint segments = InterpolationMath.RoundUpToMultiple(total, multiple);
		segments = Math.Max(segments, 1u);
		segments = Math.Max(segments, minCount);
		segments = Math.Min(segments, maxCount);
		if (even && (segments & 1) != 0)
		{
			segments++;
		}
		if (total < minLength || segments == 1)
		{
			return total;
		}
		// Only interior points are produced. Six segments give five points, at step, 2·step, …,
		// 5·step.
		double step = total / segments;
		segments--;
		// A failed reshape or reserve returns 0.0 rather than the total.
		if (!outPoints.TryReshapeFast(SampleCount, segments, 1u) || !outWeights.Reserve(segments, 1u) || !outParameters.Reserve(segments, 1u))
		{
			return 0.0;
		}
		// Targets only grow, so the cursor only moves forward. segment is the cursor's position
		// after the leading zero entry, minus one.
		uint cursor = cumulative.GetStartIndex() + 1;
		for (uint i = 0u; i < segments; i++)
		{
			double target = (double)(i + 1) * step;
			while (cumulative.GetAt(cursor) < target)
			{
				cursor++;
			}
			uint segment = cursor - cumulative.GetStartIndex() - 1;
			uint startIndex = Convert.ToUInt32(indices[segment]);
			uint endIndex = Convert.ToUInt32(indices[segment + 1]);
			double startWeight = weights[segment];
			double endWeight = weights[segment + 1];
			double fraction = 0.0;
			// Zero-length segments keep fraction 0, so no division by zero happens. Example: with
			// cumulative values 2 and 5 and a target of 3, fraction is 1/3.
			if (cumulative.GetAt(cursor) > cumulative.GetAt(cursor - 1))
			{
				fraction = (target - cumulative.GetAt(cursor - 1)) / (cumulative.GetAt(cursor) - cumulative.GetAt(cursor - 1));
			}
			// The weight, the blended point and the parameter are all driven by the factor
			// returned by GrowthFactor, not by the raw fraction.
			double factor = InterpolationMath.GrowthFactor(fraction, startWeight, endWeight);
			double weight = InterpolationMath.Lerp(factor, startWeight, endWeight);
			outWeights.Add(weight);
			VectorKernels.LerpBlock(factor, points.ToOffset(startIndex), points, points.ToOffset(endIndex), points, 0u, blended, SampleCount);
			ArrayMath.TrySetVector(blended, outPoints);
			// With empty parameters, outParameters stays empty while outPoints and outWeights
			// still fill.
			if (!parameters.IsEmpty())
			{
				double parameter = parameters[segment] + factor * (parameters[segment + 1] - parameters[segment]);
				outParameters.Add(parameter);
			}
		}
		return total;
	}

	/// <summary>
	/// Unlike Integrate, there is no minLength check. A single segment decrements to zero interior
	/// points, so the outputs are left empty.
	/// </summary>
	public void IntegrateSamples(double[] start, double[] end, double startWeight, double endWeight, double length, bool even, uint minCount, uint maxCount, Geometry2 outPoints, BoundedWork outWeights)
	{
		uint multiple = Convert.ToUInt32(even ? 2 : 1);
		double[] blended = new double[SampleCount];
		outPoints.Clear();
		outWeights.Clear();
		uint segments = InterpolationMath.RoundUpToMultiple(length, multiple);
		segments = Math.Max(segments, 1u);
		segments = Math.Max(segments, minCount);
		segments = Math.Min(segments, maxCount);
		if (even && (segments & 1) != 0)
		{
			segments++;
		}
		segments--;
		if (!outPoints.TryReshapeFast(SampleCount, segments, 1u) || !outWeights.Reserve(segments, 1u))
		{
			return;
		}
		// The targets are uniform fractions of the unit interval before GrowthFactor. Four
		// segments give 0.25, 0.5 and 0.75.
		double step = 1.0 / (double)(segments + 1);
		for (uint i = 0u; i < segments; i++)
		{
			double factor = InterpolationMath.GrowthFactor((double)(i + 1) * step, startWeight, endWeight);
			double weight = InterpolationMath.Lerp(factor, startWeight, endWeight);
			outWeights.Add(weight);
			VectorKernels.FmaAll(factor, start, end, blended);
			ArrayMath.TrySetVector(blended, outPoints);
		}
	}

	public bool TryIntegrate(double[] start, double[] end, double startWeight, double endWeight, double fraction, double[] result, ref double weight)
	{
		double[] difference = new double[SampleCount];
		VectorKernels.DiffAll(end, start, difference);
		double factor = InterpolationMath.GrowthFactor(fraction, (double)new Sample(startWeight), (double)new Sample(endWeight));
		weight = InterpolationMath.Lerp(factor, startWeight, endWeight);
		VectorKernels.FmaAll(factor, start, end, result);
		return true;
	}
}
