using System;

/// <summary>
/// Euclidean norm of n elements of x, starting at offset and stepping by increment, computed with
/// a running scale so that large or tiny entries neither overflow nor underflow. The routines call
/// it under several names.
/// </summary>
internal sealed class IntegerScaler
{
	public double Norm(int n, double[] x, int offset, int increment)
	{
		if (n < 1 || increment < 1)
			return 0.0;
		if (n == 1)
			return Math.Abs(x[offset]);

		double scale = 0.0;
		double ssq = 1.0;
		int last = offset + (n - 1) * increment;
		for (int i = offset; i <= last; i += increment)
		{
			if (x[i] != 0.0)
			{
				double absxi = Math.Abs(x[i]);
				if (scale < absxi)
				{
					ssq = 1.0 + ssq * (scale / absxi) * (scale / absxi);
					scale = absxi;
				}
				else
				{
					ssq += (absxi / scale) * (absxi / scale);
				}
			}
		}
		return scale * Math.Sqrt(ssq);
	}

	public double ComputeNorm(int n, double[] x, int offset, int increment)
	{
		return Norm(n, x, offset, increment);
	}

	public double Norm2(int n, double[] x, int offset, int increment)
	{
		return Norm(n, x, offset, increment);
	}

	public double igo(int n, double[] x, int offset, int increment)
	{
		return Norm(n, x, offset, increment);
	}
}
