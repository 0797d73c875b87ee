/*
 * Takes the square root of both values when log10(second) exceeds 2000, which only positive
 * infinity reaches.
 */
using System;

internal sealed class ScaleNormalizer
{
	public ScaleNormalizer()
	{
	}

	public void Normalize(ref double first, ref double second)
	{
		if (Math.Log10(second) > 2000d)
		{
			first = Math.Sqrt(first);
			second = Math.Sqrt(second);
		}
	}
}
