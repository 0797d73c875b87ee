/*
 * Reads typed values from a ValueDictionary: integer indexes under ComponentTypes.tax and
 * ComponentTypes.ted, and a per-kind table under ComponentTypes.tbm passed to NodeFactory.vrv.
 * Each lookup throws DateRangeException, with the dictionary in its message, when the value is
 * missing or is not of the expected type.
 */
using System.Text;

internal static class NodeLookup
{
	public static int GetTaxIndex(ValueDictionary values)
	{
		Expression2 entry;

		if (values.TryGetEntry(ComponentTypes.tax, out entry))
		{
			NumericObject number = entry as NumericObject;
			if (number != null)
				return number.ToInt();
		}

		throw new DateRangeException(string.Format(ResourceStrings.GetString(984649357), values));
	}


	public static int GetTedIndex(ValueDictionary values)
	{
		Expression2 entry;

		if (values.TryGetEntry(ComponentTypes.ted, out entry))
		{
			NumericObject number = entry as NumericObject;
			if (number != null)
				return number.ToInt();
		}

		throw new DateRangeException(string.Format(ResourceStrings.GetString(984649357), values));
	}


	public static ResolvedNode ResolveNode(ComponentKind kind, ValueDictionary values)
	{
		ValueDictionary table;

		if (!LookupExtensions.TryGetTable<ValueDictionary>(values, ComponentTypes.tbm, kind, out table))
			throw new DateRangeException(string.Format(ResourceStrings.GetString(984649666), values));

		return NodeFactory.vrv(table, kind);
	}
}
