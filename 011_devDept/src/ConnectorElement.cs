/*
 * Links to one element by index, copying its tag and position when it is a coordinate element, or
 * only its name when it is an array node.
 */
using System.Collections.Generic;

internal sealed class ConnectorElement : Element2
{
	internal CoordinateElement SourceScalar;
	internal ArrayNode SourceArray;
	private int firstIndex = -1;
	private int secondIndex = -1;
	internal ConnectorElement(CommandNode command, Dictionary<int, Element2> elements, ref int counter, bool option)
		: base(command.Index, command.Name, string.Empty, elements, ref counter, option)
	{
		firstIndex = command.GetInt(0, 0);
		secondIndex = command.GetInt(1, 0);
		// Coordinates is allocated here so Reset can fill it in place; it stays all zeros if Reset
		// only ever finds an array node.
		base.Coordinates = new double[3];
	}
	/// <summary>
	/// Tries the targets in a fixed order and the first match wins: first index as coordinate,
	/// second as coordinate, first as array, second as array. An array match sets only Label. No
	/// match changes nothing, and fields set by an earlier call are not cleared.
	/// </summary>
	internal override void Reset(Dictionary<int, Element2> elements, bool option)
	{
		CoordinateElement firstCoordinate = Element2.Find(firstIndex, elements) as CoordinateElement;
		CoordinateElement secondCoordinate = Element2.Find(secondIndex, elements) as CoordinateElement;
		ArrayNode firstArray = Element2.Find(firstIndex, elements) as ArrayNode;
		ArrayNode secondArray = Element2.Find(secondIndex, elements) as ArrayNode;
		if (firstCoordinate != null)
		{
			SourceScalar = firstCoordinate;
			if (SourceScalar != null)
			{
				base.Label = SourceScalar.Tag;
				base.Coordinates[0] = SourceScalar.PositionX;
				base.Coordinates[1] = SourceScalar.PositionY;
				base.Coordinates[2] = SourceScalar.PositionZ;
			}
			return;
		}
		if (secondCoordinate != null)
		{
			SourceScalar = secondCoordinate;
			if (SourceScalar != null)
			{
				base.Label = SourceScalar.Tag;
				base.Coordinates[0] = SourceScalar.PositionX;
				base.Coordinates[1] = SourceScalar.PositionY;
				base.Coordinates[2] = SourceScalar.PositionZ;
			}
		}
		else
		{
			if (firstArray != null)
			{
				SourceArray = firstArray;
				base.Label = SourceArray.Name;
				return;
			}
			if (secondArray != null)
			{
				SourceArray = secondArray;
				base.Label = SourceArray.Name;
			}
		}
	}
}
