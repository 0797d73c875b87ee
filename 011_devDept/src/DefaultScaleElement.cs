/*
 * Reads DefaultScale from the first child whose name matches a resource string, or from the
 * command itself when it has no children. Parent is always left null.
 */
using System.Collections.Generic;

internal class DefaultScaleElement : Element2
{
	internal ContainerNode Parent;
	/// <summary>
	/// This -1 remains when children exist but none of them matches.
	/// </summary>
	internal double DefaultScale = -1d;

	internal DefaultScaleElement(CommandNode command, Dictionary<int, Element2> elements, ref int counter, bool flag)
		: base(command.Index, command.Name, string.Empty, elements, ref counter, flag)
	{
		if (command.Children.Count > 0)
		{
			foreach (CommandNode child in command.Children)
			{
				if (child.Name == StringResources.GetString(923166434))
				{
					DefaultScale = child.GetDouble(0, 0);
					Parent = null;
					return;
				}
			}
		}
		else
		{
			DefaultScale = command.GetDouble(0, 0);
			Parent = null;
		}
	}
}
