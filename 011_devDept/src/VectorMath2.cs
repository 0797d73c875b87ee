/// <summary>
/// Returns the dot product of n elements of x and y, read at 1-based strided positions after their
/// offsets; n ≤ 0 gives 0. A negative stride starts at the vector's far end. When both strides are
/// 1, the first n % 5 products are summed one by one and the rest five at a time; for example, n =
/// 7 sums elements 1–2 singly, then 3–7 as one group.
/// </summary>
internal sealed class VectorMath2
{
	public double DotProduct(int n, double[] x, int offsetX, int incX, double[] y, int offsetY, int incY)
	{
		int i = 0;
		double sum = 0.0;
		int ix = 0;
		int iy = 0;
		int remainder = 0;
		int xOffset = -1 + offsetX;
		int yOffset = -1 + offsetY;
		double result = 0.0;
		if (n <= 0)
		{
			return result;
		}
		if (incX != 1 || incY != 1)
		{
			ix = 1;
			iy = 1;
			if (incX < 0)
			{
				ix = (-n + 1) * incX + 1;
			}
			if (incY < 0)
			{
				iy = (-n + 1) * incY + 1;
			}
			for (i = 1; i <= n; i++)
			{
				sum += x[ix + xOffset] * y[iy + yOffset];
				ix += incX;
				iy += incY;
			}
			result = sum;
			return result;
		}
		remainder = n % 5;
		if (remainder != 0)
		{
			for (i = 1; i <= remainder; i++)
			{
				sum += x[i + xOffset] * y[i + yOffset];
			}
			if (n < 5)
			{
				result = sum;
				return result;
			}
		}
		for (i = remainder + 1; i <= n; i += 5)
		{
			sum = sum + x[i + xOffset] * y[i + yOffset] + x[i + 1 + xOffset] * y[i + 1 + yOffset] + x[i + 2 + xOffset] * y[i + 2 + yOffset] + x[i + 3 + xOffset] * y[i + 3 + yOffset] + x[i + 4 + xOffset] * y[i + 4 + yOffset];
		}
		result = sum;
		return result;
	}
}
