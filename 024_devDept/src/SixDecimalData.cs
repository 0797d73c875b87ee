/*
 * Immutable operand made of six decimals and tagged with the symbol "d1". LoadFrom writes the
 * first five values to a stream, each followed by a separator. It then writes the sixth value
 * together with the operator text through WriteNamedDecimal. ToString formats the same seven
 * values, and SaveTo does nothing, so replaying this operand on a drawing context has no effect.
 */
using System.IO;

internal sealed class SixDecimalData : IBlobSerializer
{
    public const string Symbol = "d1";

    private readonly decimal firstValue;
    private readonly decimal secondValue;
    private readonly decimal thirdValue;
    private readonly decimal fourthValue;
    private readonly decimal fifthValue;
    private readonly decimal sixthValue;

    public SixDecimalData(decimal first, decimal second, decimal third, decimal fourth, decimal fifth, decimal sixth)
    {
        firstValue = first;
        secondValue = second;
        thirdValue = third;
        fourthValue = fourth;
        fifthValue = fifth;
        sixthValue = sixth;
    }

    /// <summary>
    /// Returns the same text key that LoadFrom and ToString use as the operator text.
    /// </summary>
    public string GetText()
    {
        return StringTable.lha(873881688);
    }

    public decimal FirstValue()
    {
        return firstValue;
    }

    public decimal SecondValue()
    {
        return secondValue;
    }

    public decimal ThirdValue()
    {
        return thirdValue;
    }

    public decimal FourthValue()
    {
        return fourthValue;
    }

    public decimal FifthValue()
    {
        return fifthValue;
    }

    public decimal SixthValue()
    {
        return sixthValue;
    }

    public void SaveTo(IDrawingContext context)
    {
    }

    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteDecimal(stream, FirstValue());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, SecondValue());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, ThirdValue());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, FourthValue());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, FifthValue());
        StreamWriterExtensions.WriteSeparator(stream);
        // Unlike RectangleData, no separator or terminator is written separately here; the sixth
        // value and the operator text go out in one call.
        StreamWriterExtensions.WriteNamedDecimal(stream, SixthValue(), StringTable.lha(873881688));
    }

    public override string ToString()
    {
        // The format string receives seven arguments: the six values in order, then the operator
        // text.
        return string.Format(StringTable.lha(873885005), new object[] { FirstValue(), SecondValue(), ThirdValue(), FourthValue(), FifthValue(), SixthValue(), StringTable.lha(873881688) });
    }
}
