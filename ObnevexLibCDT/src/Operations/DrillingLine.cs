/*
 * DRI operation: a drill path from a start to an end position with a diameter and a tool index. It
 * is parsed from eight values and written back in the same order.
 */
using UnitsNet;

namespace Obnevex.LibCDT.Operations;

[Operation("DRI")]
public class DrillingLine : IOperation
{

	public Position Start { get; set; }
	public Position End { get; set; }
	public double Diameter { get; set; }
	public int ToolIndex { get; set; }

	public void Parse(CDTFileReader input)
	{
		var line = input.ReadLineOrThrow();
		// The diameter stays a raw double and is not wrapped as a millimeter Length.
		var (startX, startY, startZ, endX, endY, endZ, diameter, toolIndex) = line.GetValues<double, double, double, double, double, double, double, int>();
		Start = new(startX, startY, startZ);
		End = new(endX, endY, endZ);
		Diameter = diameter;
		ToolIndex = toolIndex;
	}

	public void Write(ICDTWriter writer)
	{
		writer.WriteLine("DRI", Start, End, Diameter, ToolIndex);
	}
}
