/*
 * Builds a table over the given columns: a fixed StringTable row at (0, 0) first, then each row
 * tuple passed to maw in list order.
 */
using System.Collections.Generic;

internal sealed class TableWriter : TableBase
{
	private int index;

	public TableWriter(int index, IReadOnlyList<(int, int, string)> rows, IReadOnlyList<TableBase.TableColumn> columns)
		: base(columns)
	{
		SetIndex(index);
		maw(0, 0, StringTable.plg(-908918652));
		foreach (var item in rows)
		{
			maw(item.Item1, item.Item2, item.Item3);
		}
	}

	public int GetIndex()
	{
		return index;
	}

	public void SetIndex(int value)
	{
		index = value;
	}
}
