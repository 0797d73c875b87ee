/*
 * Named item that writes itself to a Stream or renders to a drawing context.
 */
using System.IO;

internal interface IReportExporter
{
    string GetName();
    void WriteTo(Stream stream);
    void Render(IPdfDrawingContext context);
}
