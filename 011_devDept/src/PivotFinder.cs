/*
 * Finds the 1-based position of the largest absolute value among count entries read from values,
 * starting at offset and stepping by stride.
 */
using System;

internal sealed class PivotFinder
{
	public PivotFinder()
	{
	}

	public int FindPivotIndex(int count, double[] values, int offset, int stride)
	{
		int index = 0;
		int baseIndex = offset - 1;

		// No entries or a non-positive stride gives 0; ties keep the earliest position because
		// only a strictly larger value replaces it, so {3, -7, 7} with offset 0 and stride 1 gives
		// 2.
		if (count < 1 || stride <= 0)
		{
			return index;
		}

		index = 1;
		if (count == 1)
		{
			return index;
		}

		double maxValue;
		if (stride != 1)
		{
			int position = 1;
			maxValue = Math.Abs(values[position + baseIndex]);
			position += stride;
			for (int i = 2; i <= count; i++)
			{
				if (!(Math.Abs(values[position + baseIndex]) <= maxValue))
				{
					index = i;
					maxValue = Math.Abs(values[position + baseIndex]);
				}
				position += stride;
			}
			return index;
		}

		maxValue = Math.Abs(values[1 + baseIndex]);
		for (int i = 2; i <= count; i++)
		{
			if (!(Math.Abs(values[i + baseIndex]) <= maxValue))
			{
				index = i;
				maxValue = Math.Abs(values[i + baseIndex]);
			}
		}
		return index;
	}
}
