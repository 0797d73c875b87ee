/// <summary>
/// Computes a node position into result. It first copies the coordinates of the node found through
/// connectivity, and leaves them there when skip is set. Otherwise it calls AverageValues on result
/// for face 0 of the element and adds the face's unit gradient scaled by a factor. That factor sums
/// each edge length times center plus both end samples, divides by 3, and then applies
/// TairuShapeMax() / 3.
/// </summary>
internal sealed class WeightedAreaCalculator
{
	public WeightedAreaCalculator()
	{
	}

	public void AccumulateWeightedArea(Geometry2 geometry, uint element, PixelGrid connectivity, BoundedWork samples, InterpolationMath interpolation, double blend, bool skip, uint offset, Sample center, double[] result)
	{
		double weight = blend;
		uint node = connectivity.GetValueAt(element + offset);
		Triangle4 triangle = new Triangle4();
		Sample first = new Sample();
		Sample second = new Sample();
		double[] gradient = new double[3];
		double[] edge = new double[3];
		double weightedSum = 0.0;
		double arcSum = 0.0;
		VectorKernels.CopyVectorAll(geometry.GetCursorAt(node), result);
		if (!skip)
		{
			uint[] face = triangle.GetIndices();
			TetraElement.NodeIndicesFromLocalFaceNumber(offset, element, connectivity, 0u, ref face);
			triangle.ComputeUnitGradient(geometry, ref gradient);
			for (uint corner = 0u; corner < 3; corner++)
			{
				uint from = triangle.NodeAt(corner);
				uint to = triangle.NodeAt((corner + 1) % 3);
				samples.CopyValueTo(from, first);
				samples.CopyValueTo(to, second);
				VectorKernels.DiffAll(geometry.GetCursorAt(from), geometry.GetCursorAt(to), edge);
				double length = VectorMath.Normalize(edge);
				weightedSum += length * ((double)center + (double)first + (double)second);
				if (weight < 1.0)
				{
					arcSum += InterpolationMath.ArcLengthFactor((double)first, (double)center);
				}
			}
			weightedSum *= 1.0 / 3.0;
			double factor = weightedSum;
			if (weight < 1.0)
			{
				// blend interpolates between the two sums. With arcSum 2, weightedSum 6 and blend
				// 0.25, the factor is 2 + 0.25 * 4 = 3, and blend 0 gives arcSum alone.
				factor = arcSum + weight * (weightedSum - arcSum);
			}
			factor *= 1.0 / 3.0 * TetraElement.TairuShapeMax();
			triangle.AverageValues(geometry, result);
			VectorKernels.ScaleAddAll(factor, 0u, gradient, 0u, result);
		}
	}
}
