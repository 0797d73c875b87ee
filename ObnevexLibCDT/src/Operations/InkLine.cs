/*
 * INK operation: text marked at one position. It is read as three coordinates and a string and
 * written back in that order.
 */
namespace Obnevex.LibCDT.Operations;

[Operation("INK")]
public class InkLine : IOperation
{
	public Position Position { get; set; }

	public string Text { get; set; }

	public void Parse(CDTFileReader reader)
	{
		var line = reader.ReadLineOrThrow();
		var (x1, y1, z1, text) = line.GetValues<double, double, double, string>();
		Position = new(x1, y1, z1);
		Text = text;
	}

	public void Write(ICDTWriter writer)
	{
		writer.WriteLine("INK", Position, Text);
	}
}
