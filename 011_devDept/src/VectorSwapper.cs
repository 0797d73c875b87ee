/// <summary>
/// Exchanges count elements of x and y, stepping by xStep and yStep from the given offsets with
/// 1-based positions; a count of zero or less does nothing. Unit strides first make count mod 3
/// single swaps, then swap three at a time; count 7 swaps position 1, then 2 to 4 and 5 to 7.
/// </summary>
internal sealed class VectorSwapper
{
	public VectorSwapper()
	{
	}

	public void SwapVectors(int count, ref double[] x, int xOffset, int xStep, ref double[] y, int yOffset, int yStep)
	{
		double temp;
		int xBase = xOffset - 1;
		int yBase = yOffset - 1;

		if (count <= 0)
			return;

		if (xStep != 1 || yStep != 1)
		{
			int ix = 1;
			int iy = 1;
			if (xStep < 0)
				ix = (-count + 1) * xStep + 1;
			if (yStep < 0)
				iy = (-count + 1) * yStep + 1;

			for (int i = 1; i <= count; i++)
			{
				temp = x[ix + xBase];
				x[ix + xBase] = y[iy + yBase];
				y[iy + yBase] = temp;
				ix += xStep;
				iy += yStep;
			}
			return;
		}

		int remainder = MathUtil.Modulo(count, 3);
		if (remainder != 0)
		{
			for (int i = 1; i <= remainder; i++)
			{
				temp = x[i + xBase];
				x[i + xBase] = y[i + yBase];
				y[i + yBase] = temp;
			}

			if (count < 3)
				return;
		}

		for (int i = remainder + 1; i <= count; i += 3)
		{
			temp = x[i + xBase];
			x[i + xBase] = y[i + yBase];
			y[i + yBase] = temp;

			temp = x[i + 1 + xBase];
			x[i + 1 + xBase] = y[i + 1 + yBase];
			y[i + 1 + yBase] = temp;

			temp = x[i + 2 + xBase];
			x[i + 2 + xBase] = y[i + 2 + yBase];
			y[i + 2 + yBase] = temp;
		}
	}
}
