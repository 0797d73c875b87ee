/*
 * Adds nothing to LookupTable2 and only forwards the (int, int, string) tuple entries to the base
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
internal sealed class TaggedRangeList : LookupTable2
{
	public TaggedRangeList(IReadOnlyList<ValueTuple<int, int, string>> entries)
		: base(entries)
	{
	}
}
