/// <summary>
/// Holds a primary component paired with either a secondary component or a fallback dictionary,
/// chosen by which constructor is used, and writes them to a stream. Serialize emits the primary, a
/// true byte, whichever of secondary or fallback is set, a second true byte, the kind text and a
/// closing false byte.
/// </summary>
internal sealed class BindingRecord : ExportBase {
    public const string Symbol = "DP";
    private readonly ComponentTypes primary;
    private readonly ComponentTypes secondary;
    private readonly ValueDictionary fallback;
    public BindingRecord(ComponentTypes primary, ComponentTypes secondary) {
        this.primary = primary;
        this.secondary = secondary;
    }
    public BindingRecord(ComponentTypes primary, ValueDictionary fallback) {
        this.primary = primary;
        this.fallback = fallback;
    }
    private static readonly BinarySerializer serializer = new BinarySerializer();
    [System.Runtime.CompilerServices.SpecialName]
    public string Kind() {
        return ResourceStrings.GetString(984699175);
    }
    public ComponentTypes GetPrimary() {
        return primary;
    }
    [DisplayAttribute]
    public ComponentTypes Secondary {
        get {
            return secondary;
        }
    }
    [DisplayAttribute]
    public ValueDictionary Fallback {
        get {
            return fallback;
        }
    }
    /// <summary>
    /// Performs no visit, so visitors see nothing of this record.
    /// </summary>
    public void Accept(Visitor visitor) {
    }
    public void Serialize(System.IO.Stream stream) {
        serializer.Serialize(GetPrimary(), stream);
        StreamWriterExtensions.WriteTrueByte(stream);
        // The pair constructor leaves fallback null and the other leaves secondary null, so a
        // non-null Secondary selects the pair form and otherwise the fallback dictionary takes its
        // place.
        if (Secondary != (ComponentTypes)null) {
            serializer.Serialize(Secondary, stream);
        } else {
            serializer.Serialize(Fallback, stream);
        }
        StreamWriterExtensions.WriteTrueByte(stream);
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984699175), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }
}
