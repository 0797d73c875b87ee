/*
 * Filtered item source that can also add, remove and clear items.
 */
using System.Collections.Generic;

internal interface IListSink<T0> : IFilteredItemSource<T0>
{
	void Add(T0 value);
	void Remove(T0 value);
	void Clear();
	void AddRange(IEnumerable<T0> collection);
}
