/*
 * Pairs two index lists read from an entity snapshot, both read with the default element kind.
 */
using System.Collections.Generic;

internal sealed class IndexPair
{
	public IndexPair(IList<int> first, IList<int> second)
	{
	}

	public static IndexPair CreateFromSource(EntitySnapshot source)
	{
		return new IndexPair(IndexReader.ReadMappedIndices(source, default(ElementKind2)), IndexReader.ReadMappedIndices(source, default(ElementKind2)));
	}
}
