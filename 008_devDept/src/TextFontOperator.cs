/// <summary>
/// Holds a font reference and size for a text-font operator. ApplyTo sets both on the visitor,
/// converting the size to double. Serialize writes the font name, the byte from WriteTrueByte, then
/// the size followed by the operator name.
/// </summary>
internal sealed class TextFontOperator : ExportBase {
    public const string Symbol = "Tf";
    private readonly ComponentTypes font;
    private readonly decimal fontSize;
    public TextFontOperator(ComponentTypes fontName, decimal size) {
        // A null font name throws ArgumentNullException at construction, so FontReference is never
        // null afterwards.
        font = fontName ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984699927));
        fontSize = size;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string OperatorName() {
        return ResourceStrings.GetString(984699912);
    }
    [Preserve]
    public ComponentTypes FontReference {
        get {
            return font;
        }
    }
    public decimal GetFontSize() {
        return fontSize;
    }
    public void ApplyTo(Visitor visitor) {
        visitor.SetFont(FontReference, (double)GetFontSize());
    }
    public void Serialize(System.IO.Stream stream) {
        StreamWriterExtensions.WriteText(stream, FontReference.ToString(), false);
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteDecimalNamed(stream, GetFontSize(), ResourceStrings.GetString(984699912));
    }
    public override string ToString() {
        // The size is formatted with the invariant culture and a resource format string, so the
        // output does not depend on the machine locale.
        return string.Format(ResourceStrings.GetString(984741187), (object)FontReference, (object)GetFontSize().ToString(ResourceStrings.GetString(984692319), System.Globalization.CultureInfo.InvariantCulture), (object)ResourceStrings.GetString(984699912));
    }
}
