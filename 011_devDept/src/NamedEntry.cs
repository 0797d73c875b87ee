/*
 * A ContainerNode that also keeps the string at index 0 of its CommandNode as caption.
 */
using System.Collections.Generic;

internal sealed class NamedEntry : ContainerNode
{
	internal string caption;

	internal NamedEntry(CommandNode node, Dictionary<int, Element2> elements, ref int index, bool flag)
		: base(node, elements, ref index, flag)
	{
		caption = node.GetString(0);
	}
}
