/*
 * Maps a read-only list of cells to a sequence of item results.
 */
using System.Collections.Generic;

internal interface IFilterProvider
{
    IEnumerable<ItemResult> FilterItems(IReadOnlyList<Cell2> cells);
}
