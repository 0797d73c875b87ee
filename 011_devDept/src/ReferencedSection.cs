/*
 * Section element reading scale, name and reference id from a command, then resolving that id to
 * its parent on Reset.
 */
using System.Collections.Generic;

internal sealed class ReferencedSection : DefaultScaleElement
{
	int referenceId = -1;
	internal string SectionName;

	internal ReferencedSection(CommandNode command, System.Collections.Generic.Dictionary<int, Element2> elements, ref int error, bool flag)
		: base(command, elements, ref error, flag)
	{
		DefaultScale = command.GetDouble(0, 0);
		SectionName = command.GetString(0);

		referenceId = command.GetInt(0, 0);
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool flag)
	{
		Element2 element = Element2.Find(referenceId, elements);
		// A found element that is not a ContainerNode sets Parent to null, while a missing id
		// leaves Parent unchanged.
		if (element != null)
		{
			Parent = element as ContainerNode;
		}
	}
} // ReferencedSection
