/*
 * STK operation: a position, a length, a layer count and a code, read from one line and written
 * back in that order.
 */
using UnitsNet;

namespace Obnevex.LibCDT.Operations;

[Operation("STK")]
public class Stack : IOperation
{
	public double Position { get; set; }
	public Length Length { get; set; }
	public Length ElementLength { get; set; }
	public int Layer { get; set; }
	public int Code { get; set; }

	public void Parse(CDTFileReader input)
	{
		var line = input.ReadLineOrThrow();
		var (position, length, layers, code) = line.GetValues<double, double, int, int>();
		Position = position;
		// Only the length becomes a millimeter Length; the position stays a raw double.
		Length = Length.FromMillimeters(length);
		Layer = layers;
		Code = code;
	}

	public void Write(ICDTWriter writer)
	{
		writer.WriteLine("STK", Position, Length, Layer, Code);
	}
}
