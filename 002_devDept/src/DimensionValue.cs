/*
 * Holds a single decimal margin. Render passes it to the context's SetOpacity, WriteTo writes it
 * under the name Margin, and ToString yields text such as {Margin: 1.5, Class: Margin}, where the
 * doubled braces are literal.
 */
using System;
using System.IO;

internal sealed class DimensionValue : IReportExporter
{
    public const String Symbol = "M";
    private readonly Decimal mMargin;
    public DimensionValue(Decimal margin)
    {
        this.mMargin = margin;
    }

    public String GetName()
    {
        return "Margin";
    }

    public Decimal GetAmount()
    {
        return this.mMargin;
    }

    public void Render(IPdfDrawingContext context)
    {
        context.SetOpacity(this.GetAmount());
    }

    public void WriteTo(Stream stream)
    {
        StreamWriterExtensions.WriteNamedDecimal(stream, this.GetAmount(), "Margin");
    }

    public override String ToString()
    {
        return String.Format("{{Margin: {0}, Class: {1}}}", this.GetAmount(), "Margin");
    }
}
