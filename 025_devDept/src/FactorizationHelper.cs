using System;

/// <summary>
/// Finds the element of largest absolute value among n elements of x (from offset, stepping by
/// increment). The index returned counts from 1; 0 means there are no elements. The first of equal
/// maxima wins. The routines call it under several names.
/// </summary>
internal sealed class FactorizationHelper
{
	public int IndexOfMaxAbs(int n, double[] x, int offset, int increment)
	{
		if (n < 1 || increment <= 0)
			return 0;
		int index = 1;
		double max = Math.Abs(x[offset]);
		for (int i = 2, ix = offset + increment; i <= n; i++, ix += increment)
		{
			double value = Math.Abs(x[ix]);
			if (value > max)
			{
				index = i;
				max = value;
			}
		}
		return index;
	}

	public int FindMaxIndex(int n, double[] x, int offset, int increment)
	{
		return IndexOfMaxAbs(n, x, offset, increment);
	}

	public int oxj(int n, double[] x, int offset, int increment)
	{
		return IndexOfMaxAbs(n, x, offset, increment);
	}
}
