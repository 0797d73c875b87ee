/*
 * Turns a list of numbers and names into index-name pairs, and picks a font map using either a
 * descriptor's symbolic flag or a name.
 */
using System.Collections.Generic;

internal sealed class LabelIndexMapper : TableContext
{
	private readonly ComponentKind _kind;

	public LabelIndexMapper(ComponentKind kind)
	{
		_kind = kind;
	}

	private static IReadOnlyList<(int, string)> ParseEntries(ReadOnlyCommandList list)
	{
		var entries = new List<(int, string)>();
		if (list.GetCount() == 0)
		{
			return entries;
		}

		// Names that come before any number start at -1. Each number resets the counter, so [5, a,
		// b, 10, c] gives (5,a), (6,b), (10,c). Any other item type throws.
		int index = -1;
		foreach (Expression2 item in list.GetValue())
		{
			if (item is NumericObject number)
			{
				index = number.ToInt32();
			}
			else if (item is ComponentTypes name)
			{
				entries.Add((index, name.GetValue()));
				index++;
			}
			else
			{
				throw new DateRangeException(string.Format(ResourceStrings.GetString(984649415), list));
			}
		}

		return entries;
	}

	private static bool TryGetFontMap(FontDescriptor descriptor, ComponentTypes name, out FontMap map)
	{
		map = null;
		if (descriptor != null && (descriptor.GetFlags() & FontFlags.Symbolic) == FontFlags.Symbolic)
		{
			map = ResourceRegistry.GetSymbolMap();
		}

		// A symbolic descriptor takes the registry symbol map. If that map is null, the result
		// depends on the lookup by name.
		if (map == null && !FontMap.TryGet(name, out map))
		{
			return false;
		}

		return true;
	}
}
