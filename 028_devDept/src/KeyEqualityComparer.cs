/*
 * Two Record2 values count as equal when their Id values match, and hashing uses Id alone.
 */
using System.Collections.Generic;

internal sealed class KeyEqualityComparer : IEqualityComparer<Record2>
{
	public KeyEqualityComparer() { }

	public bool Equals(Record2 x, Record2 y)
	{
		return x.Id == y.Id;
	}

	public int GetHashCode(Record2 obj)
	{
		return obj.Id.GetHashCode();
	}
}
