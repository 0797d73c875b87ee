/// <summary>
/// Wraps one component value, exposes it to visitors, and writes it to a stream as prefixed text, a
/// true byte, the kind text and a closing false byte.
/// </summary>
internal sealed class ExternalReference : ExportBase {
    public const string Symbol = "gs";
    private readonly ComponentTypes value;
    public ExternalReference(ComponentTypes value) {
        this.value = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Kind() {
        return ResourceStrings.GetString(984715246);
    }
    public ComponentTypes GetValue() {
        return value;
    }
    public void Accept(Visitor visitor) {
        visitor.Visit(GetValue());
    }
    public void Serialize(System.IO.Stream stream) {
        // The value's own GetValue result is appended directly to a looked-up prefix, with no
        // separator added here.
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984698909) + GetValue().GetValue(), false);
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984715246), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }
    public override string ToString() {
        // Formats the wrapped value together with the same kind text that Serialize writes.
        return string.Format(ResourceStrings.GetString(984722613), (object)GetValue(), (object)ResourceStrings.GetString(984715246));
    }
}
