/// <summary>
/// Holds an x and y offset for a text-move operator. ApplyTo turns them into a translation,
/// multiplies it with the current line matrix, and stores the product as both the new line matrix
/// and the new text matrix. Serialize writes x, y and the operator name, separated by WriteTrueByte
/// bytes and ending with WriteFalseByte.
/// </summary>
internal sealed class TextMoveOperator : ExportBase {
    public const string Symbol = "Td";
    private readonly decimal offsetX;
    private readonly decimal offsetY;
    public TextMoveOperator(decimal x, decimal y) {
        offsetX = x;
        offsetY = y;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string OperatorName() {
        return ResourceStrings.GetString(984699671);
    }
    public decimal GetOffsetX() {
        return offsetX;
    }
    public decimal GetOffsetY() {
        return offsetY;
    }
    public void ApplyTo(Visitor visitor) {
        Catalog lineMatrix = visitor.GetTextState().GetLineMatrix();
        // A move of (10, -12) builds the six values 1, 0, 0, 1, 10, -12. The translation is the
        // receiver of Multiply and the line matrix is its argument.
        Catalog translation = Catalog.Create(1d, 0d, 0d, 1d, (double)GetOffsetX(), (double)GetOffsetY());
        Catalog result = translation.Multiply(lineMatrix);
        visitor.GetTextState().SetLineMatrix(result);
        // The text matrix is overwritten with the same product, discarding any change made to it
        // since the line matrix was last set.
        visitor.GetTextState().SetTextMatrix(result);
    }
    public void Serialize(System.IO.Stream stream) {
        StreamWriterExtensions.WriteDecimal(stream, GetOffsetX());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetOffsetY());
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984699671), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }
    public override string ToString() {
        return string.Format(ResourceStrings.GetString(984741187), (object)GetOffsetX(), (object)GetOffsetY(), (object)ResourceStrings.GetString(984699671));
    }
}
