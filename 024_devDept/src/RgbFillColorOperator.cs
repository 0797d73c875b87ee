/*
 * Holds three decimal colour components. LoadFrom writes them to a stream as red, green and blue,
 * each followed by a separator, then the operator text from StringTable and a terminator. SaveTo
 * hands the same three values to the drawing context.
 */
using System.IO;

internal sealed class RgbFillColorOperator : IBlobSerializer {
    public const string Symbol = "rg";
    private readonly decimal red;
    private readonly decimal green;
    private readonly decimal blue;
    public RgbFillColorOperator(decimal a, decimal b, decimal c)
    {
        red = a;
        green = b;
        blue = c;
    }
    [global::System.Runtime.CompilerServices.SpecialName]
    public string GetText()
    {
        return StringTable.lha(873882165);
    }
    public decimal Red()
    {
        return red;
    }
    public decimal Green()
    {
        return green;
    }
    public decimal Blue()
    {
        return blue;
    }
    public void SaveTo(IDrawingContext a)
    {
        a.__ne6ba878e92080abeb2e8c1e4().sta().__n8dc423ebfa608a613f952c0d(Red(), Green(), Blue());
    }
    public void LoadFrom(global::System.IO.Stream a)
    {
        StreamWriterExtensions.WriteDecimal(a, Red());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteDecimal(a, Green());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteDecimal(a, Blue());
        StreamWriterExtensions.WriteSeparator(a);
        // Uses the same StringTable entry as GetText and ToString, so all three produce the same
        // operator text.
        StreamWriterExtensions.WriteText(a, StringTable.lha(873882165), false);
        StreamWriterExtensions.WriteTerminator(a);
    }
    public override string ToString()
    {
        // The operator text is the fourth argument, so the format string can place it after the
        // three components.
        return string.Format(StringTable.lha(873908110), Red(), Green(), Blue(), StringTable.lha(873882165));
    }
}
