using System.Collections.Generic;

internal static class DefaultMappings
{
	/// <summary>
	/// Entries overwrite existing keys of the same name.
	/// </summary>
	public static void Populate(Dictionary<InternedString, Expression2> dictionaries)
	{
		PropertyMap baseMap = CreateBaseMap();
		dictionaries[InternedString.Key456] = baseMap;
		PropertyMap valueMap = new PropertyMap(new Dictionary<InternedString, Expression2> { { InternedString.Key306, DefaultValueFactory.kzw() } });
		dictionaries[InternedString.Key307] = valueMap;
	}

	private static PropertyMap CreateBaseMap()
	{
		// The base map refers to its own key name as its value.
		return new PropertyMap(new Dictionary<InternedString, Expression2> { { InternedString.Key493, InternedString.Key456 } });
	}
}
