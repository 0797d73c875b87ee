/*
 * Holds a non-null interned name and a decimal amount and renders them three ways. It passes them
 * to a drawing context through SetSpacing, writes the name, a separator and the amount to a
 * stream, and formats them as text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

internal sealed class TransferItem : IBlobSerializer
{
    public const string Symbol = "Tf";
    private readonly InternedString source;
    private readonly decimal amount;

    public TransferItem(InternedString source, decimal amount)
    {
        // A null source throws ArgumentNullException, while the amount is accepted without checks.
        this.source = (source ?? throw new ArgumentNullException(StringTable.GetString(873881618)));
        this.amount = amount;
    }

    [SpecialName]
    public string GetText()
    {
        return StringTable.GetString(873881625);
    }

    [NonLocalized]
    public InternedString Source
    {
        get
        {
            return this.source;
        }
    }

    public decimal GetAmount()
    {
        return this.amount;
    }

    public void SaveTo(IDrawingContext context)
    {
        // The decimal is converted to double here, which can round amounts with many significant
        // digits.
        context.SetSpacing(this.Source, (double)this.GetAmount());
    }

    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, this.Source.ToString(), false);
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteNamedDecimal(stream, this.GetAmount(), StringTable.GetString(873881625));
    }

    public override string ToString()
    {
        // InvariantCulture keeps the decimal point as '.' whatever the current culture is.
        return string.Format(StringTable.GetString(873906380), this.Source, this.GetAmount().ToString(StringTable.GetString(873913532), CultureInfo.InvariantCulture), StringTable.GetString(873881625));
    }
}
