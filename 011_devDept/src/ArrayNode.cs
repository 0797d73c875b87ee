using System.Collections.Generic;

/// <summary>
/// A colour record known by name only (no RGB values): the name is the record's first string.
/// </summary>
internal sealed class ArrayNode : Element2
{
	internal string Name;

	internal ArrayNode(CommandNode command, Dictionary<int, Element2> elements, ref int counter, bool flag)
		: base(command.Index, command.Name, string.Empty, elements, ref counter, flag)
	{
		Name = command.GetString(0);
	}
}
