/*
 * Copies n doubles from x to y with independent strides, using 1-based positions shifted by each
 * offset; n of zero or less copies nothing.
 */
#nullable enable
internal sealed class WorkspaceBuffer
{
	public WorkspaceBuffer()
	{
	}

	public void CopyVector(int n, double[] x, int xOffset, int incX, ref double[] y, int yOffset, int incY)
	{
		int i = 0;
		int xBase = -1 + xOffset;
		int yBase = -1 + yOffset;

		if (n <= 0) {
			return;
		}


		if ((incX != 1) || (incY != 1)) {
			int ix = 1;
			int iy = 1;

			// A negative stride starts at the far end, so the last element copied sits at position
			// 1: n 3 with incX -2 visits 5, 3, 1.
			if (incX < 0) {
				ix = (- n + 1) * incX + 1;
			}

			if (incY < 0) {
				iy = (- n + 1) * incY + 1;
			}

			i = 1;

			for (; i <= n; i++) {
				y[iy + yBase] = x[ix + xBase];
				ix += incX;
				iy += incY;
			}

			return;
		}

		// Unit strides copy the n mod 7 head first, then blocks of seven: n 10 copies 1–3, then
		// 4–10.
		int remainder = MathUtil.Modulo(n, 7);

		if (remainder != 0) {
			i = 1;
			for (; i <= remainder; i++) {
				y[i + yBase] = x[i + xBase];
			}

			if (n < 7) {
				return;
			}
		}

		i = remainder + 1;

		for (; i <= n; i += 7) {
			y[i + yBase] = x[i + xBase];
			y[i + 1 + yBase] = x[i + 1 + xBase];
			y[i + 2 + yBase] = x[i + 2 + xBase];
			y[i + 3 + yBase] = x[i + 3 + xBase];
			y[i + 4 + yBase] = x[i + 4 + xBase];
			y[i + 5 + yBase] = x[i + 5 + xBase];
			y[i + 6 + yBase] = x[i + 6 + xBase];
		}
	}
}
