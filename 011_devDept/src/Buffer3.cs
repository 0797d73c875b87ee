/// <summary>
/// Adds alpha times x to y in place over n elements, with a start offset and a stride for each
/// array. Nothing changes when n &lt;= 0 or alpha is 0, and the unit-stride case is unrolled by
/// four.
/// </summary>
internal sealed class Buffer3
{
	public Buffer3()
	{
	}

	public void Apply(int n, double alpha, double[] x, int xOffset, int incx, ref double[] y, int yOffset, int incy)
	{
		int i = 0;
		int ix = 0;
		int iy = 0;
		int remainder = 0;
		int xShift = -1 + xOffset;
		int yShift = -1 + yOffset;
		if (n <= 0 || alpha == 0.0)
		{
			return;
		}
		if (incx != 1 || incy != 1)
		{
			ix = 1;
			iy = 1;
			if (incx < 0)
			{
				// A negative stride starts at the far end: n = 3 with incx = -2 gives ix = 5, then
				// 3, then 1.
				ix = (-n + 1) * incx + 1;
			}
			if (incy < 0)
			{
				iy = (-n + 1) * incy + 1;
			}
			for (i = 1; i <= n; i++)
			{
				y[iy + yShift] += alpha * x[ix + xShift];
				ix += incx;
				iy += incy;
			}
			return;
		}
		remainder = MathUtil.Modulo(n, 4);
		if (remainder != 0)
		{
			for (i = 1; i <= remainder; i++)
			{
				y[i + yShift] += alpha * x[i + xShift];
			}
			if (n < 4)
			{
				return;
			}
		}
		for (i = remainder + 1; i <= n; i += 4)
		{
			y[i + yShift] += alpha * x[i + xShift];
			y[i + 1 + yShift] += alpha * x[i + 1 + xShift];
			y[i + 2 + yShift] += alpha * x[i + 2 + xShift];
			y[i + 3 + yShift] += alpha * x[i + 3 + xShift];
		}
	}
}
