/*
 * A container node: the base constructor reads the command node first, then the node's strings at
 * positions 0 and 1 become the primary and secondary labels.
 */
using System.Collections.Generic;

internal sealed class NamedRecordEntry : ContainerNode
{
	internal string PrimaryLabel;
	internal string SecondaryLabel;

	internal NamedRecordEntry(CommandNode node, Dictionary<int, Element2> elements, ref int index, bool fileCompatibility)
		: base(node, elements, ref index, fileCompatibility)
	{
		PrimaryLabel = node.GetString(0);
		SecondaryLabel = node.GetString(1);
	}
}
