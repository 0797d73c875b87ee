/*
 * Holds a decimal gravity amount that can be pushed into a visitor's physics settings. It can also
 * be written to a stream as a named decimal under the unit symbol, or formatted as text with that
 * symbol.
 */
using System.IO;

internal sealed class GravityValue : ExportBase
{
    public const string Symbol = "G";

    private readonly decimal amount;

    public GravityValue(decimal amount)
    {
        this.amount = amount;
    }

    public string UnitSymbol => ResourceStrings.GetString(984692319);

    public decimal Amount()
    {
        return amount;
    }

    public void ApplyTo(Visitor visitor)
    {
        visitor.GetSettings().GetPhysics().SetGravity(Amount());
    }

    public void WriteTo(Stream stream)
    {
        StreamWriterExtensions.WriteDecimalNamed(stream, Amount(), ResourceStrings.GetString(984692319));
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984722613), Amount(), ResourceStrings.GetString(984692319));
    }
}
