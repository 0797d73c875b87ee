/*
 * Generic item source with one GetItems overload that takes no filter and one that takes an
 * ItemFilter.
 */
using System.Collections.Generic;

internal interface IFilteredItemSource<T>
{
    IEnumerable<T> GetItems();
    IEnumerable<T> GetItems(ItemFilter filter);
}
