using System.Collections.Generic;

/// <summary>
/// A layer assignment of a STEP file: a name, a description and the items the layer holds. The
/// reader resolves the item ids once every element is loaded; the writer builds one per layer.
/// </summary>
internal sealed class EntityGroup : Element2
{
	internal string Label2;
	public List<Element2> Children;
	public List<Element2> Annotations;
	public List<Element2> Dimensions;
	private List<int> childIds;

	internal EntityGroup(CommandNode head, Dictionary<int, Element2> elements, ref int nextId, bool flag)
		: base(head.Index, head.Name, string.Empty, elements, ref nextId, flag)
	{
		Caption = head.GetString(0);
		Label2 = head.GetString(1);
		childIds = new List<int>();
		head.GetIntRow(0, ref childIds);
	}

	internal EntityGroup(List<Element2> children, string name, string description)
	{
		Children = children;
		Caption = name;
		Label2 = description;
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool flag)
	{
		base.Reset(elements, flag);
		Children = new List<Element2>();
		foreach (int id in childIds)
		{
			Element2 child = Find(id, elements);
			if (child != null)
			{
				Children.Add(child);
			}
		}
	}
}
