/*
 * Builds a table whose first entry is always a fixed name at (0, 0), followed by the given ranges
 * in order.
 */
using System.Collections.Generic;

sealed class NamedRangeTable : TableBase
{
	public NamedRangeTable(IReadOnlyList<(int, int, string)> ranges, IReadOnlyList<TableBase.TableColumn> columns) : base(columns)
	{
		lsh(0, 0, ResourceStrings.GetString(984692743));

		foreach (var (start, end, name) in ranges)
		{
			lsh(start, end, name);
		}
	}
}
