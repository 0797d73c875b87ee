/*
 * Returns a bin or size count for a kind code. Kinds 13, 15 and 16 derive an even count of at
 * least 2 from the range length upper − lower + 1. Kinds 12 and 14 give fixed values, and unknown
 * kinds give −1.
 */
using System;

internal sealed class TimerSource
{
	public int ComputeBinCount(int kind, string routineName, string options, int arg1, int lower, int upper, int arg4)
	{
		int result = 0;
		int rangeLength = 0;
		int bins = 0;
		if (kind == 15 || kind == 13 || kind == 16)
		{
			rangeLength = upper - lower + 1;
			bins = 2;
			if (rangeLength >= 30)
			{
				bins = 4;
			}
			if (rangeLength >= 60)
			{
				bins = 10;
			}
			if (rangeLength >= 150)
			{
				// Example: a range of 200 has a rounded log2 of 8, giving 25, which becomes 24
				// after the even adjustment.
				bins = (int)Math.Max(10.0, rangeLength / Math.Round(Math.Log(Convert.ToSingle(rangeLength)) / Math.Log(2.0)));
			}
			if (rangeLength >= 590)
			{
				bins = 64;
			}
			if (rangeLength >= 3000)
			{
				bins = 128;
			}
			if (rangeLength >= 6000)
			{
				bins = 256;
			}
			bins = Math.Max(2, bins - MathUtil.Modulo(bins, 2));
		}
		if (kind == 12)
		{
			result = 75;
		}
		else if (kind == 14)
		{
			result = 14;
		}
		else if (kind == 15)
		{
			result = bins;
		}
		else if (kind == 13)
		{
			if (rangeLength <= 500)
			{
				result = bins;
			}
			else
			{
				result = 3 * bins / 2;
			}
		}
		else if (kind == 16)
		{
			// Both checks use 14, so kind 16 yields 2 when bins ≥ 14 and 0 otherwise.
			result = 0;
			if (bins >= 14)
			{
				result = 1;
			}
			if (bins >= 14)
			{
				result = 2;
			}
		}
		else
		{
			result = -1;
		}
		return result;
	}

	public TimerSource()
	{
	}
}
