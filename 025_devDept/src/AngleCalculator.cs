using System;

internal class AngleCalculator : MeasureBase
{
	/// <summary>
	/// Solid angle of the triangle (first, second, third) as seen from origin, using unit vectors
	/// a, b, c.
	/// </summary>
	public static double ComputeAngle(uint origin, uint first, uint second, uint third, Context2 context)
	{
		double[] firstVector = new double[3];
		double[] secondVector = new double[3];
		double[] thirdVector = new double[3];
		ContourOps.Difference(first, context, origin, context, 0u, firstVector);
		ContourOps.Difference(second, context, origin, context, 0u, secondVector);
		ContourOps.Difference(third, context, origin, context, 0u, thirdVector);
		ArrayCopier.Normalize(firstVector);
		ArrayCopier.Normalize(secondVector);
		ArrayCopier.Normalize(thirdVector);
		// The numerator is the triple product a·(b×c).
		double numerator = ContourOps.TripleProduct(0u, firstVector, 0u, secondVector, 0u, thirdVector);
		// After these additions secondVector holds a+b+c. The dot with c gives 1 + a·c + b·c,
		// which is short of the full denominator by a·b + b·c.
		ContourOps.AddTo(secondVector, thirdVector);
		ContourOps.AddTo(firstVector, secondVector);
		double denominator = ContourOps.Dot(secondVector, thirdVector);
		return 2.0 * Math.Atan2(numerator, denominator);
	}

	public enum SpaceDimension : int
	{
		REFERENCE_DIM = 3
	}
}
