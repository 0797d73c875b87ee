using System.Collections.Generic;

/// <summary>
/// Record of the command-node form that ConfigLoader.CreateElement makes for its name. Nothing reads
/// its fields, so it keeps only what the base record takes from the node (index and name); being
/// found by the index is what lets links to it resolve.
/// </summary>
internal sealed class UnitElement : Element2
{
	internal UnitElement(CommandNode command, Dictionary<int, Element2> elements, ref int counter, bool flag)
		: base(command.Index, command.Name, string.Empty, elements, ref counter, flag)
	{
	}
}
