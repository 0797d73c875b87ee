/*
 * Orders unsigned integer pairs by Item1 and then Item2. Equal pairs give 1, never 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class UintPairComparer : IComparer<Tuple<uint, uint>>
{
	int IComparer<Tuple<uint, uint>>.Compare(Tuple<uint, uint> p, Tuple<uint, uint> q)
	{
		if (p.Item1 >= q.Item1 && (p.Item1 != q.Item1 || p.Item2 >= q.Item2))
		{
			return 1;
		}
		return -1;
	}
}
