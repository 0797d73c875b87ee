/*
 * Holds four decimal operands for a quadratic path operator. SaveTo hands them as doubles to the
 * drawing context's QuadTo. LoadFrom writes to the stream in postfix order: each operand followed
 * by a separator, then the operator text from the string table, then a terminator. ToString
 * formats the same five values through a string-table pattern.
 */
using System.IO;

internal sealed class DecimalQuad2 : IBlobSerializer
{
    public const string Symbol = "v";

    private readonly decimal first;
    private readonly decimal second;
    private readonly decimal third;
    private readonly decimal fourth;

    public DecimalQuad2(decimal first, decimal second, decimal third, decimal fourth)
    {
        this.first = first;
        this.second = second;
        this.third = third;
        this.fourth = fourth;
    }

    /// <summary>
    /// The same operator text that LoadFrom writes and ToString appends.
    /// </summary>
    public string GetText()
    {
        return StringTable.GetString(873858898);
    }

    public decimal GetFirstValue()
    {
        return first;
    }

    public decimal GetSecondValue()
    {
        return second;
    }

    public decimal GetThirdValue()
    {
        return third;
    }

    public decimal GetFourthValue()
    {
        return fourth;
    }

    public void SaveTo(IDrawingContext context)
    {
        // Each decimal is cast to double for the context, so precision beyond double is dropped
        // here.
        context.QuadTo((double)GetFirstValue(), (double)GetSecondValue(), (double)GetThirdValue(), (double)GetFourthValue());
    }

    /// <summary>
    /// Writes rather than reads; the operands come first, and the operator text follows only after
    /// the fourth separator.
    /// </summary>
    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteDecimal(stream, GetFirstValue());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetSecondValue());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetThirdValue());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetFourthValue());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteText(stream, StringTable.GetString(873858898), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    /// <summary>
    /// A display form built from the four operands and the operator text, with no terminator.
    /// </summary>
    public override string ToString()
    {
        return string.Format(StringTable.GetString(873885075), GetFirstValue(), GetSecondValue(), GetThirdValue(), GetFourthValue(), StringTable.GetString(873858898));
    }
}
