/*
 * Immutable rectangle operand made of four decimals and tagged with the symbol "re". LoadFrom
 * writes it to a stream as the four numbers, each followed by a separator, then the operator text
 * and a terminator. SaveTo replays the operand on a drawing context, and ToString formats the same
 * five values.
 */
using System.IO;

internal sealed class RectangleData : IBlobSerializer
{
    public const string Symbol = "re";

    private readonly decimal left;
    private readonly decimal top;
    private readonly decimal right;
    private readonly decimal bottom;

    public RectangleData(decimal left, decimal top, decimal right, decimal bottom)
    {
        this.left = left;
        this.top = top;
        this.right = right;
        this.bottom = bottom;
    }

    public string GetText()
    {
        return StringTable.lha(873885065);
    }

    public decimal Left()
    {
        return left;
    }

    public decimal Top()
    {
        return top;
    }

    public decimal Right()
    {
        return right;
    }

    public decimal Bottom()
    {
        return bottom;
    }

    public void SaveTo(IDrawingContext context)
    {
        // The decimals are converted to double and passed to ArcTo as its four arguments, in left,
        // top, right, bottom order.
        context.ArcTo((double)Left(), (double)Top(), (double)Right(), (double)Bottom());
    }

    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteDecimal(stream, Left());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, Top());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, Right());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, Bottom());
        StreamWriterExtensions.WriteSeparator(stream);
        // This uses the same text key as GetText, so the operator text written here matches the
        // one GetText reports.
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873885065), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return string.Format(StringTable.lha(873885075), new object[] { Left(), Top(), Right(), Bottom(), StringTable.lha(873885065) });
    }
}
