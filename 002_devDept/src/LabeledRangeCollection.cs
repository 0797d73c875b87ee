/*
 * Passes its (int, int, string) triples unchanged to the CodeTable base constructor.
 */
using System;
using System.Collections.Generic;

internal sealed class LabeledRangeCollection : CodeTable
{
	public LabeledRangeCollection(IReadOnlyList<ValueTuple<int, int, string>> ranges)
		: base(ranges)
	{
	}
}
