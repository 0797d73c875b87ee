/*
 * Computes a signed solid angle at an origin point from three other points in one shared context.
 * It takes each point's difference from the origin, normalizes the three vectors, and returns
 * twice the arctangent of their triple product over one plus the sum of their pairwise dot
 * products.
 */
using System;

internal class AngleCalculator : MeasureBase
{
	public static double ComputeAngle(uint origin, uint first, uint second, uint third, Context2 context)
	{
		double[] firstVector = new double[3];
		double[] secondVector = new double[3];
		double[] thirdVector = new double[3];
		ContourOps.Difference(first, context, origin, context, 0u, firstVector);
		ContourOps.Difference(second, context, origin, context, 0u, secondVector);
		ContourOps.Difference(third, context, origin, context, 0u, thirdVector);
		// The formula assumes unit vectors, so all three differences are normalized before the
		// triple product and dot products use them.
		ArrayCopier.Normalize(firstVector);
		ArrayCopier.Normalize(secondVector);
		ArrayCopier.Normalize(thirdVector);
		double numerator = ContourOps.TripleProduct(0u, firstVector, 0u, secondVector, 0u, thirdVector);
		// The denominator is 1 + a·b + b·c + c·a.
		double denominator = 1.0 + ContourOps.Dot(firstVector, secondVector) + ContourOps.Dot(secondVector, thirdVector)
			+ ContourOps.Dot(thirdVector, firstVector);
		// Atan2 keeps the sign of the triple product, so reversing the winding of the three points
		// flips the result's sign. The result lies in (-2π, 2π]. Example with the three unit axes:
		// numerator 1, denominator 1, atan2(1,1) = π/4, result π/2.
		return 2.0 * Math.Atan2(numerator, denominator);
	}

	public enum SpaceDimension : int
	{
		REFERENCE_DIM = 3
	}
}
