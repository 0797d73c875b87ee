/*
 * ROB routing block: a header line with a start position and a tool, then RL lines up to the
 * routing end marker. Parse collects them as RoutingLine items, and Write emits the same sequence.
 */
using UnitsNet;

namespace Obnevex.LibCDT.Operations;

[Operation("ROB")]
public class Routing : IOperation
{
	public Position Start { get; set; }
	public List<RoutingLine> Lines { get; set; } = new();
	public int Tool { get; set; }

	public void Parse(CDTFileReader input)
	{
		var line = input.ReadLineOrThrow();
		var (x1, y1, z1, toolIndex) = line.GetValues<double, double, double, int>();
		Tool = toolIndex;
		Start = new(x1, y1, z1);

		// The loop stops at the end marker or at end of input, and any other function ID throws.
		while ((line = input.PeekLine()) != FunctionEnds.ROUTING_END && line != null)
		{
			if (line.GetFunctionId() != "RL")
				throw new Exception("Invalid operation inside of routing.");

			RoutingLine routingLine = new RoutingLine();
			routingLine.Parse(input);
			Lines.Add(routingLine);
		}

		// The marker is consumed only when it actually ended the loop.
		if (line == FunctionEnds.ROUTING_END)
			line = input.ReadLine();
	}

	public void Write(ICDTWriter writer)
	{
		writer.WriteLine("ROB", Start, Tool);
		foreach (var routingLine in Lines)
		{
			writer.WriteLine("RL", routingLine.Position, routingLine.Height);
		}
		writer.WriteLine(FunctionEnds.ROUTING_END);
	}
}

/// <summary>
/// One routing point with a height. It carries no operation attribute and is read only from inside
/// Routing.
/// </summary>
public class RoutingLine
{
	public Position Position { get; set; }
	public double Height { get; set; }

	public void Parse(CDTFileReader input)
	{
		var (x1, y1, z1, height) = input.ReadLineOrThrow().GetValues<double, double, double, double>();
		Height = height;
		Position = new(x1, y1, z1);
	}
}
