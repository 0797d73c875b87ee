/*
 * Fills a dictionary with two default property maps: Key457 gets a map from Key495 to Key457, and
 * Key308 gets Key307 set to the factory's true value. Existing entries under these keys are
 * overwritten.
 */
using System.Collections.Generic;

internal static class DefaultMappings
{
	public static void Populate(Dictionary<InternedString, Expression2> dictionaries)
	{
		PropertyMap baseMap = CreateBaseMap();
		dictionaries[InternedString.Key457] = baseMap;
		PropertyMap valueMap = new PropertyMap(new Dictionary<InternedString, Expression2> { { InternedString.Key307, DefaultValueFactory.GetTrue() } });
		dictionaries[InternedString.Key308] = valueMap;
	}

	private static PropertyMap CreateBaseMap()
	{
		return new PropertyMap(new Dictionary<InternedString, Expression2> { { InternedString.Key495, InternedString.Key457 } });
	}
}
