/*
 * Holds exactly four DoublePoint items, checked at construction, and formats them through one
 * string-table template.
 */
using System;
using System.Collections.Generic;

internal sealed class MemberInfo2
{
	private readonly IReadOnlyList<DoublePoint> _items;

	public MemberInfo2(IReadOnlyList<DoublePoint> items)
	{
		if (items == null)
			throw new ArgumentNullException(StringTable.GetString(873906657));
		// Any count other than four throws ArgumentException with the count in its message.
		if (items.Count != 4)
			throw new ArgumentException(string.Format(StringTable.GetString(873906668), items.Count));

		_items = items;
	}

	public IReadOnlyList<DoublePoint> GetItems()
	{
		return _items;
	}

	public override string ToString()
	{
		return string.Format(StringTable.GetString(873907713), GetItems()[0], GetItems()[1], GetItems()[2], GetItems()[3]);
	}
}
