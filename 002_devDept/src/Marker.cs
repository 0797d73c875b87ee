/*
 * One shared instance for the PDF path operator h with no state of its own. Render makes the
 * context's optional state current when there is one, and WriteTo writes the letter followed by a
 * terminator.
 */
using System.IO;

internal sealed class Marker : IReportExporter
{
	public const string Symbol = "h";

	public static readonly Marker Instance = new Marker();

	private Marker()
	{
	}

	public string GetName() => "h";

	public void Render(IPdfDrawingContext context)
	{
		Point2? state = context.GetOptionalState();
		if (state != null)
		{
			context.SetCurrentState(state);
		}
	}

	public void WriteTo(Stream stream)
	{
		StreamWriterExtensions.WriteText(stream, "h", false);
		StreamWriterExtensions.WriteTerminator(stream);
	}

	public override string ToString()
	{
		return "h";
	}
}
