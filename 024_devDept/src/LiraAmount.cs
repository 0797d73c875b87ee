/*
 * Holds one decimal amount with the fixed text \cur{TL}: SaveTo sets it as a height on a drawing
 * context, and LoadFrom writes it with that text to a stream.
 */
using System.IO;

internal sealed class LiraAmount : IBlobSerializer
{
    public const string Symbol = "TL";

    private readonly decimal amount;
    public LiraAmount(decimal value)
    {
        amount = value;
    }

    #region Public properties

    public string GetText() => "\\cur{TL}";

    #endregion

    #region Public methods

    public decimal GetAmount() => amount;

    public void SaveTo(IDrawingContext context)
    {
        context.SetHeight((double)GetAmount());
    }

    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteNamedDecimal(stream, GetAmount(), GetText());
    }

    public override string ToString()
    {
        // For example, an amount of 12 formats as "12 \cur{TL}".
        return string.Format("{0} {1}", GetAmount(), GetText());
    }
    #endregion
}
