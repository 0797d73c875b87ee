/*
 * Wraps one decimal value with a fixed unit text from the resource table. WriteValue hands the
 * value to a Visitor as a double, SaveToStream writes it as a named decimal with that unit, and
 * ToString formats value and unit together through a resource format string.
 */
using System.IO;

internal sealed class DecimalQuantity : ExportBase
{
    public const string Symbol = "Tc";

    private readonly decimal value;

    public DecimalQuantity(decimal value)
    {
        this.value = value;
    }

    public string Unit
    {
        get { return ResourceStrings.GetString(984699932); }
    }

    public decimal GetValue()
    {
        return value;
    }

    public void WriteValue(Visitor writer)
    {
        writer.Write((double)GetValue());
    }

    public void SaveToStream(Stream stream)
    {
        StreamWriterExtensions.WriteDecimalNamed(stream, this.GetValue(), ResourceStrings.GetString(984699932));
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984722613), this.GetValue(), ResourceStrings.GetString(984699932));
    }
}
