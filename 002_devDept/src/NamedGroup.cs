/// <summary>
/// Holds a name fixed at construction and two lists, of InstanceReference and of Link2 items, that
/// start empty; the getters hand out the live lists, so callers fill them in place.
/// </summary>
internal sealed class NamedGroup
{
	private readonly string name;

	private readonly System.Collections.Generic.List<InstanceReference> items;

	private readonly System.Collections.Generic.List<Link2> links;

	public NamedGroup(string name)
	{
		this.name = name;
		items = new System.Collections.Generic.List<InstanceReference>();
		links = new System.Collections.Generic.List<Link2>();
	}

	public string GetName()
	{
		return name;
	}

	public System.Collections.Generic.List<InstanceReference> GetItems()
	{
		return items;
	}

	public System.Collections.Generic.List<Link2> GetLinks()
	{
		return links;
	}
}
