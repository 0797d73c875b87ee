/// <summary>
/// Represents a content operator with one name operand and the symbol MP. WriteTo writes the stored
/// name, a separator, the symbol and a terminator, in that order, and Render leaves the drawing
/// context untouched.
/// </summary>
internal sealed class AddressRefOp : IReportExporter
{
    /// <summary>
    /// A constant holding the symbol for this class as '<c>MP</c>'.
    /// </summary>
    public const string Symbol = "MP";

    private readonly PdfName model;

    public AddressRefOp(PdfName model)
    {
        this.model = model;
    }

    public PdfName GetDocument()
    {
        return model;
    }

    public string GetName()
    {
        return Symbol;
    }

    /// <summary>
    /// Rendering has no effect on the processor; this operator only contributes to serialized and
    /// text output.
    /// </summary>
    public void Render(IPdfDrawingContext processor)
    {
    }

    public void WriteTo(System.IO.Stream stream)
    {
        // The operand comes before the symbol, the same order ToString uses.
        ValueSerializer.WriteValue(GetDocument(), stream);
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteText(stream, Symbol, false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return string.Format("{0} {1}", GetDocument(), Symbol);
    }
}
