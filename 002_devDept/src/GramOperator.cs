/*
 * Operator "g" carrying one decimal. Rendering passes the decimal to the drawing context's fill
 * style through SetOffset, and writing emits the value followed by the symbol.
 */
using System;
using System.IO;

internal sealed class GramOperator : IReportExporter
{
    public const String Symbol = "g";
    private readonly decimal value;
    public GramOperator(decimal a)
    {
        value = a;
    }
    public String GetName()
    {
        return Symbol;
    }
    public decimal GetValue()
    {
        return value;
    }
    public void Render(IPdfDrawingContext a)
    {
        a.GetFillStyle().SetOffset(GetValue());
    }
    public void WriteTo(Stream a)
    {
        StreamWriterExtensions.WriteNamedDecimal(a, GetValue(), Symbol);
    }
    public override String ToString()
    {
        // For 0.5 this gives "0.5 g".
        return String.Format("{0} {1}", GetValue(), Symbol);
    }
}
