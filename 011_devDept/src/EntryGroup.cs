/*
 * Holds a name with two lists that start empty. The getters return the live lists, so callers fill
 * and change them directly.
 */
using System.Collections.Generic;

internal sealed class NamedTransformGroup
{
	private readonly string name;

	private readonly List<NamedTransform> entries;

	private readonly List<LinkRecord2> links;

	public NamedTransformGroup(string name)
	{
		this.name = name;
		entries = new List<NamedTransform>();
		links = new List<LinkRecord2>();
	}

	public string GroupName()
	{
		return name;
	}

	public List<NamedTransform> Entries()
	{
		return entries;
	}

	public List<LinkRecord2> Links()
	{
		return links;
	}
}
