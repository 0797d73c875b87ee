/*
 * Holds three decimal color components for the rg operator. Render passes them to the drawing
 * context's fill style through SetHighlight, and WriteTo serializes them.
 */
using System.IO;

internal sealed class SetFillRgbColor : IReportExporter
{
	public const string Symbol = "rg";

	private readonly decimal red;

	private readonly decimal green;

	private readonly decimal blue;

	public SetFillRgbColor(decimal red, decimal green, decimal blue)
	{
		this.red = red;
		this.green = green;
		this.blue = blue;
	}

	public string GetName() => "rg";

	public decimal GetRed() => red;

	public decimal GetGreen() => green;

	public decimal GetBlue() => blue;

	public void Render(IPdfDrawingContext processor)
	{
		processor.GetFillStyle().SetHighlight(GetRed(), GetGreen(), GetBlue());
	}

	/// <summary>
	/// Output order is red, green and blue, each followed by a separator, then the symbol and a
	/// terminator.
	/// </summary>
	public void WriteTo(Stream output)
	{
		StreamWriterExtensions.WriteDecimal(output, GetRed());
		StreamWriterExtensions.WriteSeparator(output);
		StreamWriterExtensions.WriteDecimal(output, GetGreen());
		StreamWriterExtensions.WriteSeparator(output);
		StreamWriterExtensions.WriteDecimal(output, GetBlue());
		StreamWriterExtensions.WriteSeparator(output);
		StreamWriterExtensions.WriteText(output, Symbol, false);
		StreamWriterExtensions.WriteTerminator(output);
	}

	/// <summary>
	/// For example, components 1, 0 and 0 give '1 0 0 rg'.
	/// </summary>
	public override string ToString() => $"{GetRed()} {GetGreen()} {GetBlue()} {Symbol}";
}
