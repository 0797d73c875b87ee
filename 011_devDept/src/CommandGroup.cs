using System.Collections.Generic;

/// <summary>
/// Record of a statement made of several parts with no name of its own (a plain group, see
/// ConfigLoader.ResolveCommandName): each part's record is linked to it, in the statement's order.
/// </summary>
internal sealed class CommandGroup : Element2
{
	internal List<Element2> Children;

	internal CommandGroup(CommandNode command, Dictionary<int, Element2> elements, ref int counter, bool flag)
		: base(command.Index, command.Name, string.Empty, elements, ref counter, flag)
	{
		Children = new List<Element2>();
	}

	internal override void Link(Element2 child)
	{
		Children.Add(child);
	}
}
