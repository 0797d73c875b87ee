/// <summary>
/// Holds one decimal text-leading value. ApplyTo passes it to the visitor as a double, and
/// Serialize writes it followed by the operator name. ToString renders the value and name through a
/// resource format string.
/// </summary>
internal sealed class TextLeadingOperator : ExportBase {
    public const string Symbol = "TL";
    private readonly decimal leading;
    public TextLeadingOperator(decimal value) {
        leading = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string OperatorName() {
        return ResourceStrings.GetString(984699962);
    }
    public decimal GetLeading() {
        return leading;
    }
    public void ApplyTo(Visitor visitor) {
        visitor.SetLeading((double)GetLeading());
    }
    public void Serialize(System.IO.Stream stream) {
        StreamWriterExtensions.WriteDecimalNamed(stream, GetLeading(), ResourceStrings.GetString(984699962));
    }
    public override string ToString() {
        return string.Format(ResourceStrings.GetString(984722613), (object)GetLeading(), (object)ResourceStrings.GetString(984699962));
    }
}
