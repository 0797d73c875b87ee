/*
 * Wraps one fixed decimal value under the operator symbol "Tw". Render passes the value to the
 * drawing context as a vertical scale. WriteTo writes the value followed by the operator name, and
 * ToString formats the same two parts as text.
 */
using System.IO;

internal sealed class DecimalConstant2 : IReportExporter
{
    public const string Symbol = "Tw";

    private readonly decimal amount;

    public DecimalConstant2(decimal amount)
    {
        this.amount = amount;
    }

    public string GetName()
    {
        return StringTable.GetString(-909073025);
    }

    public decimal GetAmount()
    {
        return amount;
    }

    public void Render(IPdfDrawingContext context)
    {
        // The decimal is converted to double here, so any precision beyond what a double can hold
        // is lost.
        context.SetScaleY((double)GetAmount());
    }

    public void WriteTo(Stream stream)
    {
        StreamWriterExtensions.WriteNamedDecimal(stream, GetAmount(), StringTable.GetString(-909073025));
    }

    public override string ToString()
    {
        return string.Format(StringTable.GetString(-908942817), GetAmount(), StringTable.GetString(-909073025));
    }
}
