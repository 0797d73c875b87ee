/*
 * Shared mapper that returns the given item list itself as the sequence, without copying or
 * filtering.
 */
using System.Collections.Generic;

internal sealed class SequenceConverter : IItemSequenceMapper
{
	private static readonly SequenceConverter instance = new SequenceConverter();

	public SequenceConverter()
	{
	}

	public static SequenceConverter GetInstance()
	{
		return instance;
	}

	public IEnumerable<ItemRecord> MapItems(IReadOnlyList<ItemRecord> items)
	{
		return items;
	}
}
