/*
 * Wraps one decimal value as an export item. It hands the value to a Visitor and writes it to a
 * stream under a name taken from ResourceStrings. ToString formats the value and that name with a
 * resource format string.
 */
using System.IO;
using System.Runtime.CompilerServices;

internal sealed class DecimalLiteral : ExportBase
{
    public const string Symbol = "w";
    private readonly decimal value;
    public DecimalLiteral(decimal value)
    {
        this.value = value;
    }
    [SpecialName]
    public string GetDisplayName()
    {
        return ResourceStrings.GetString(984735547);
    }
    public decimal GetValue()
    {
        return value;
    }
    public void WriteTo(Visitor visitor)
    {
        visitor.VisitDecimalLiteral(GetValue());
    }
    public void SaveTo(Stream s)
    {
        StreamWriterExtensions.WriteDecimalNamed(s, GetValue(), ResourceStrings.GetString(984735547));
    }
    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984722613), GetValue(), ResourceStrings.GetString(984735547));
    }
}
