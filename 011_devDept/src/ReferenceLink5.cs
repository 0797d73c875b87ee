/*
 * Element that reads a target id from its command node. On Reset it looks that id up among the
 * loaded elements, stores it in the field that matches its type, and resets it with the same
 * arguments.
 */
#nullable disable

using System;
using System.Collections.Generic;

internal sealed class ReferenceLink5 : Element2
{
	internal GroupReference firstTarget;
	internal ConnectorElement secondTarget;
	internal ReferenceLink4 thirdTarget;
	/// <summary>
	/// Stays -1 until the constructor reads the node.
	/// </summary>
	private int targetId = -1;

	internal ReferenceLink5(CommandNode node, Dictionary<int, Element2> elements, ref int counter, bool flag)
		: base(node.Index, node.Name, string.Empty, elements, ref counter, flag)
	{
		targetId = node.GetInt(0, 0);
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool flag)
	{
		// A target of any other type, or none at all, leaves all three fields unchanged.
		object target = Element2.Find(targetId, elements);

		if (target is GroupReference)
		{
			firstTarget = (GroupReference)target;
			firstTarget.Reset(elements, flag);
		}
		else if (target is ConnectorElement)
		{
			secondTarget = (ConnectorElement)target;
			secondTarget.Reset(elements, flag);
		}
		else if (target is ReferenceLink4)
		{
			thirdTarget = (ReferenceLink4)target;
			thirdTarget.Reset(elements, flag);
		}
	}
}
