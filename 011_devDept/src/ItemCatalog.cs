/*
 * Holds one static PathDefinition entry and returns that same shared list to every caller.
 */
using System.Collections.Generic;

internal sealed class ItemCatalog
{
	public ItemCatalog()
	{
	}

	private static readonly List<PathDefinition> Path = new List<PathDefinition>() {
		new PathDefinition("ST", "ST", "ND", "EN", "ST")
	};

	public static List<PathDefinition> GetEntries()
	{
		return Path;
	}
}
