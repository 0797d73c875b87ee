/*
 * Builds count plane rotations from pairs of f, taken from x, and g, taken from y. Each step
 * writes the cosine into c, the sine back into y and the rotated length into x. Every array is
 * read from its own offset with its own stride.
 */
using System;

internal sealed class RotationApplier
{
	public void ApplyRotations(int count, ref double[] x, int xOffset, int xStride, ref double[] y, int yOffset, int yStride, ref double[] c, int cOffset, int cStride)
	{
		int step = 0;
		int cIndex = 0;
		int xIndex = 0;
		int yIndex = 0;
		double g = 0.0;
		double f = 0.0;
		double t = 0.0;
		double tt = 0.0;
		int xBase = xOffset + -1;
		int yBase = yOffset + -1;
		int cBase = cOffset + -1;
		xIndex = 1;
		yIndex = 1;
		cIndex = 1;
		for (step = 1; step <= count; step++)
		{
			f = x[xIndex + xBase];
			g = y[yIndex + yBase];
			if (g == 0.0)
			{
				// When g is 0 the sine stays 0 in y and x is unchanged. When f is 0 the rotation
				// is a quarter turn that moves g into x.
				c[cIndex + cBase] = 1.0;
			}
			else if (f == 0.0)
			{
				c[cIndex + cBase] = 0.0;
				y[yIndex + yBase] = 1.0;
				x[xIndex + xBase] = g;
			}
			else if (Math.Abs(f) > Math.Abs(g))
			{
				// Dividing by the larger magnitude keeps t within [-1, 1]. For f = 3 and g = 4 the
				// other branch gives t = 0.75, tt = 1.25, sine 0.8, cosine 0.6 and x = 5.
				t = g / f;
				tt = Math.Sqrt(1.0 + t * t);
				c[cIndex + cBase] = 1.0 / tt;
				y[yIndex + yBase] = t * c[cIndex + cBase];
				x[xIndex + xBase] = f * tt;
			}
			else
			{
				t = f / g;
				tt = Math.Sqrt(1.0 + t * t);
				y[yIndex + yBase] = 1.0 / tt;
				c[cIndex + cBase] = t * y[yIndex + yBase];
				x[xIndex + xBase] = g * tt;
			}
			cIndex += cStride;
			yIndex += yStride;
			xIndex += xStride;
		}
	}
}
