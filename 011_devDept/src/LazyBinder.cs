/*
 * Reads a target id from the command node when built; Reset finds that id in the element map and,
 * when found, keeps it as a BoundElement.
 */
using System.Collections.Generic;

internal sealed class LazyBinder : ContainerNode
{
	private BoundElement target;
	private int targetId = -1;

	internal LazyBinder(CommandNode node, Dictionary<int, Element2> elements, ref int position, bool flag)
		: base(node, elements, ref position, flag)
	{
		target = null;
		targetId = node.GetInt(0, 0);
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool flag)
	{
		Element2 element = Element2.Find(targetId, elements);
		if (element != null)
			target = (object)element as BoundElement;
	}
}
