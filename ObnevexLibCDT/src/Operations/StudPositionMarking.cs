/*
 * STP operation: marks a stud's X position with a name, read as a number and a string and written
 * back in that order.
 */
using UnitsNet;

namespace Obnevex.LibCDT.Operations;

[Operation("STP")]
public class StudPositionMarking : IOperation
{
	public double XPosition { get; set; }
	public string Name { get; set; }

	public void Parse(CDTFileReader input)
	{
		var line = input.ReadLineOrThrow();
		var (xpos, name) = line.GetValues<double, string>();
		XPosition = xpos;
		Name = name;
	}

	public void Write(ICDTWriter writer)
	{
		writer.WriteLine("STP", XPosition, Name);
	}
}
