/// <summary>
/// Holds one decimal flatness value. ApplyTo hands it to the visitor unchanged, and Serialize
/// writes the value followed by the operator name. ToString renders the same pair through a
/// resource format string.
/// </summary>
internal sealed class FlatnessOperator : ExportBase {
    public const string Symbol = "i";
    private readonly decimal flatness;
    public FlatnessOperator(decimal value) {
        flatness = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string OperatorName() {
        return ResourceStrings.GetString(984692599);
    }
    public decimal GetFlatness() {
        return flatness;
    }
    public void ApplyTo(Visitor visitor) {
        visitor.SetFlatness(GetFlatness());
    }
    public void Serialize(System.IO.Stream stream) {
        StreamWriterExtensions.WriteDecimalNamed(stream, GetFlatness(), ResourceStrings.GetString(984692599));
    }
    public override string ToString() {
        return string.Format(ResourceStrings.GetString(984722613), (object)GetFlatness(), (object)ResourceStrings.GetString(984692599));
    }
}
