/// <summary>
/// Applies one elementary reflector H = I - tau * v * v' of the RZ form to an m by n matrix C, from
/// the left (H * C) or the right (C * H). The reflector touches the first row (left) or column
/// (right) of C with an implied unit entry, and the last l rows or columns with the l entries of v
/// (stride incv). work holds n values (left) or m values (right). tau 0 leaves C unchanged.
/// Offsets are array indices of the first element; matrices are column-major.
/// </summary>
internal sealed class Dispatcher
{
	private Buffer3 buffer;
	private WorkspaceBuffer workspace;
	private MatrixMultiplier multiplier;
	private BandMatrixMultiplier bandMultiplier;
	private StringMatcher matcher;

	public Dispatcher(Buffer3 buffer, WorkspaceBuffer workspace, MatrixMultiplier multiplier, BandMatrixMultiplier bandMultiplier, StringMatcher matcher)
	{
		this.buffer = buffer;
		this.workspace = workspace;
		this.multiplier = multiplier;
		this.bandMultiplier = bandMultiplier;
		this.matcher = matcher;
	}

	public void ApplyReflector(string side, int m, int n, int l, double[] v, int vOffset, int incv, double tau, ref double[] c, int cOffset, int ldc, ref double[] work, int workOffset)
	{
		if (tau == 0.0)
		{
			return;
		}
		// The same side and transpose codes as the callers compare against.
		if (matcher.IsSameInitial(side, StringResources.GetString(923160904)))
		{
			// w = C(1, 1:n)' + C(m-l+1:m, 1:n)' * v
			workspace.CopyVector(n, c, cOffset, ldc, ref work, workOffset, 1);
			multiplier.Multiply(StringResources.GetString(923160620), l, n, 1.0, c, cOffset + (m - l), ldc, v, vOffset, incv, 1.0, ref work, workOffset, 1);
			// C(1, 1:n) -= tau * w'
			buffer.Apply(n, -tau, work, workOffset, 1, ref c, cOffset, ldc);
			// C(m-l+1:m, 1:n) -= tau * v * w'
			bandMultiplier.AccumulateBandProduct(l, n, -tau, v, vOffset, incv, work, workOffset, 1, ref c, cOffset + (m - l), ldc);
		}
		else
		{
			// w = C(1:m, 1) + C(1:m, n-l+1:n) * v
			workspace.CopyVector(m, c, cOffset, 1, ref work, workOffset, 1);
			multiplier.Multiply(StringResources.GetString(923160896), m, l, 1.0, c, cOffset + (n - l) * ldc, ldc, v, vOffset, incv, 1.0, ref work, workOffset, 1);
			// C(1:m, 1) -= tau * w
			buffer.Apply(m, -tau, work, workOffset, 1, ref c, cOffset, 1);
			// C(1:m, n-l+1:n) -= tau * w * v'
			bandMultiplier.AccumulateBandProduct(m, l, -tau, work, workOffset, 1, v, vOffset, incv, ref c, cOffset + (n - l) * ldc, ldc);
		}
	}
}
