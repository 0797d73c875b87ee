/*
 * Singleton exporter for the "BT" symbol. Render resets both the text matrix and the line matrix
 * of the drawing context's text style to identity. WriteTo writes the same string-table text that
 * GetName and ToString return, followed by a terminator.
 */
using System.IO;

internal sealed class BtSymbolFormat : IReportExporter
{
    public const string Symbol = "BT";

    /// <summary>
    /// The private constructor makes Instance the only object of this type.
    /// </summary>
    private BtSymbolFormat()
    { }

    public static readonly BtSymbolFormat Instance = new BtSymbolFormat();

    public string GetName()
    {
        return StringTable.plg(-909072864);
    }

    public void Render(IPdfDrawingContext context)
    {
        context.GetTextStyle().SetTextMatrix(PdfMatrix.Identity);
        context.GetTextStyle().SetLineMatrix(PdfMatrix.Identity);
    }

    public void WriteTo(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, StringTable.plg(-909072864), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return StringTable.plg(-909072864);
    }
}
