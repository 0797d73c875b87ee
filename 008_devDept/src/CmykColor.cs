/*
 * Immutable four-channel color with decimal components that can be handed to a visitor, written to
 * a binary stream or formatted as text. Each output path reads the channels through the accessor
 * methods in cyan, magenta, yellow, black order and attaches the same resource-table string that
 * Operator returns.
 */
using System.IO;

internal sealed class CmykColor : ExportBase
{
    public const string Symbol = "k";

    private readonly decimal cyan;

    private readonly decimal magenta;

    private readonly decimal yellow;

    private readonly decimal black;

    public CmykColor(decimal cyan, decimal magenta, decimal yellow, decimal black)
    {
        this.cyan = cyan;
        this.magenta = magenta;
        this.yellow = yellow;
        this.black = black;
    }

    public string Operator()
    {
        return ResourceStrings.GetString(984692583);
    }

    public decimal Cyan()
    {
        return this.cyan;
    }

    public decimal Magenta()
    {
        return this.magenta;
    }

    public decimal Yellow()
    {
        return this.yellow;
    }

    public decimal Black()
    {
        return this.black;
    }

    public void Emit(Visitor visitor)
    {
        // Hands all four channels, in cyan, magenta, yellow, black order, to the object reached
        // through the visitor's call chain.
        visitor.__n6c673d9c0db3005ca71a90aa().otq().__ndcaefd9d9b6c729d75bca867(this.Cyan(), this.Magenta(), this.Yellow(), this.Black());
    }

    /// <summary>
    /// Layout is each channel as a decimal followed by a true byte, then the operator text and a
    /// closing false byte, so a reader must take the fields in exactly this order.
    /// </summary>
    public void WriteBinary(Stream stream)
    {
        StreamWriterExtensions.WriteDecimal(stream, this.Cyan());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, this.Magenta());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, this.Yellow());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, this.Black());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984692583), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984699286), new object[] { this.Cyan(), this.Magenta(), this.Yellow(), this.Black(), ResourceStrings.GetString(984692583) });
    }
}
