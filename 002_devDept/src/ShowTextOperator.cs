/*
 * Operator carrying two decimals and a payload held either as text or as raw bytes, depending on
 * which constructor is used. Rendering replays it on the context as four simpler operators, while
 * writing emits both numbers, the payload and the double-quote symbol.
 */
using System;
using System.IO;

internal sealed class ShowTextOperator : IReportExporter
{
    public const String Symbol = "\"";
    private readonly decimal firstValue;
    private readonly decimal secondValue;
    private readonly byte[] binaryData;
    private readonly String text;
    public ShowTextOperator(decimal a, decimal b, String c)
    {
        firstValue = a;
        secondValue = b;
        text = c;
    }
    public ShowTextOperator(decimal a, decimal b, byte[] c)
    {
        firstValue = a;
        secondValue = b;
        binaryData = c;
    }
    public String GetName()
    {
        return Symbol;
    }
    public decimal GetFirstValue()
    {
        return firstValue;
    }
    public decimal GetSecondValue()
    {
        return secondValue;
    }
    [DebugHidden]
    public byte[] BinaryData
    {
        get { return binaryData; }
    }
    [DebugHidden]
    public String Text
    {
        get { return text; }
    }
    public void Render(IPdfDrawingContext a)
    {
        var positionOp = new DecimalConstant2(GetFirstValue());
        var heightOp = new HeightOperator(GetSecondValue());
        var endOp = EndOp.Instance;
        ByteArrayOpB textOp;
        // Text wins when it is set; otherwise the bytes are used.
        if (Text != null)
            textOp = new ByteArrayOpB(Text);
        else
            textOp = new ByteArrayOpB(BinaryData);

        // The order matters: the first value, then the second value, then EndOp, then the payload.
        positionOp.Render(a);
        heightOp.Render(a);
        endOp.Render(a);
        textOp.Render(a);
    }
    public void WriteTo(Stream a)
    {
        StreamWriterExtensions.WriteDecimal(a, GetFirstValue());
        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteDecimal(a, GetSecondValue());
        StreamWriterExtensions.WriteSeparator(a);

        // Bytes are written as hex when present; otherwise Text is wrapped between two StringTable
        // entries.
        if (BinaryData != null)
            StreamWriterExtensions.WriteHex(a, BinaryData);
        else
            StreamWriterExtensions.WriteText(a, StringTable.plg(-908939393) + Text + StringTable.plg(-908939401), false);

        StreamWriterExtensions.WriteSeparator(a);
        StreamWriterExtensions.WriteText(a, Symbol, false);
        StreamWriterExtensions.WriteTerminator(a);
    }
    public override String ToString()
    {
        // Text is null for the byte form, so it shows as empty quotes; 1, 2 and "Hi" give 1 2 "Hi"
        // followed by the symbol.
        return String.Format("{0} {1} \"{2}\" {3}", GetFirstValue(), GetSecondValue(), Text, Symbol);
    }
}
