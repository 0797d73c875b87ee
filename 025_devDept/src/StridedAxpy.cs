/// <summary>
/// Computes dy += da * dx over n elements, using 1-based offsets and strides as BLAS daxpy does. If
/// n ≤ 0 or da = 0, it returns without change.
/// </summary>
internal sealed class StridedAxpy {
	public StridedAxpy() { }

	public void AddScaled(int n, double da, double[] dx, int dx_off, int incx, ref double[] dy, int dy_off, int incy) {
		int i;
		int ix;
		int iy;
		int m=0;
		int ns=0;
		int dxO = dx_off-1;
		int dyO = dy_off-1;
		if(n <= 0)
			return;
		if(da == 0.0)
			return;
		if(incx != 1 || incy != 1) {
			ix = 1;
			iy = 1;
			// A negative stride starts at the far end: n = 3 with incx = -2 gives ix = 5, then 3,
			// then 1.
			if(incx < 0)
				ix = (-n+1)*incx + 1;
			if(incy < 0)
				iy = (-n+1)*incy + 1;
			for (i = 1; i <= n; i++) {
				dy[iy+dyO] += (da*(dx[ix+dxO]));
				ix += incx;
				iy += incy;
			}
			return;
		}
		// With unit strides, n mod 4 elements are done first and then blocks of four. For n = 7,
		// elements 1 to 3 come first, then 4 to 7.
		m = MathUtil.Modulo(n,4);
		if(m != 0) {
			i = 1;
			for (; i <= m; i++) {
				dy[i+dyO] += (da*(dx[i+dxO]));
			}
			if(n < 4)
				return;
		}
		ns = m+1;
		i = ns;
		for (; i <= n; i+=4) 
		{
			dy[i+dyO] += (da*(dx[i+dxO]));
			dy[i+1+dyO] += (da*(dx[i+1+dxO]));
			dy[i+2+dyO] += (da*(dx[i+2+dxO]));
			dy[i+3+dyO] += (da*(dx[i+3+dxO]));
		}
	}
}
