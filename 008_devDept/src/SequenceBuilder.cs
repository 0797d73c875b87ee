/*
 * Table that keeps an entry count and builds its rows from the given tuples, placed after a fixed
 * first row.
 */
using System.Collections.Generic;

internal sealed class SequenceBuilder : TableBase
{
	private int entryCount;

	public SequenceBuilder(int entryCount, IReadOnlyList<(int, int, string)> rows, IReadOnlyList<TableBase.TableColumn> columns) : base(columns)
	{
		SetEntryCount(entryCount);
		// This row always comes first, so caller rows start in the second position; null rows make
		// the foreach throw.
		AddRow(0, 0, ResourceStrings.GetString(984692743));
		foreach ((int, int, string) row in rows)
		{
			AddRow(row.Item1, row.Item2, row.Item3);
		}
	}

	public int GetEntryCount()
	{
		return entryCount;
	}

	public void SetEntryCount(int value)
	{
		entryCount = value;
	}
}
