/*
 * Orders (cost, id) pairs by cost, then by id; it never returns 0, so equal pairs compare as 1.
 */
using System;
using System.Collections.Generic;

namespace devDept.Eyeshot.v2025;

internal sealed class CostOrder : IComparer<Tuple<double, uint>>
{
	int IComparer<Tuple<double, uint>>.Compare(Tuple<double, uint> first, Tuple<double, uint> second)
	{
		if (first.Item1 < second.Item1 || (!(second.Item1 < first.Item1) && first.Item2 < second.Item2))
		{
			return -1;
		}
		return 1;
	}
}
