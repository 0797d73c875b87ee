using System.Collections.Generic;

/// <summary>
/// A STEP element that lists items and hands itself to each of them as their layer (SetLayer) once
/// every element is loaded.
/// </summary>
internal sealed class Layer2 : Element2
{
	private List<int> itemIds;

	internal Layer2(CommandNode head, Dictionary<int, Element2> elements, ref int nextId, bool flag)
		: base(head.Index, head.Name, string.Empty, elements, ref nextId, flag)
	{
		itemIds = new List<int>();
		head.GetIntRow(0, ref itemIds);
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool flag)
	{
		base.Reset(elements, flag);
		foreach (int id in itemIds)
		{
			Find(id, elements)?.SetLayer(this);
		}
	}
}
