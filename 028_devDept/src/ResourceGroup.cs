/*
 * A named group of resources and links. The getters return the live lists, so callers add entries
 * to them directly.
 */
using System.Collections.Generic;

internal sealed class ResourceGroup
{
	private readonly string name;

	private readonly List<Resource> entries;

	private readonly List<Link> links;

	public ResourceGroup(string name)
	{
		this.name = name;
		entries = new List<Resource>();
		links = new List<Link>();
	}

	public string GetName()
	{
		return name;
	}

	public List<Resource> GetEntries()
	{
		return entries;
	}

	public List<Link> GetLinks()
	{
		return links;
	}
}
