/*
 * Builds an Element2 with empty text from a command node, taking its tag from string 0 and its X,
 * Y and Z from doubles (0,0), (0,1) and (0,2).
 */
using System.Collections.Generic;

internal sealed class CoordinateElement : Element2
{
	internal double PositionX;
	internal double PositionY;
	internal double PositionZ;

	internal CoordinateElement(CommandNode command, Dictionary<int, Element2> elements, ref int counter, bool flag)
		: base(command.Index, command.Name, string.Empty, elements, ref counter, flag)
	{
		Tag = command.GetString(0);
		PositionX = command.GetDouble(0, 0);
		PositionY = command.GetDouble(0, 1);
		PositionZ = command.GetDouble(0, 2);
	}
}
