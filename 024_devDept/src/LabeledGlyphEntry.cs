/// <summary>
/// Adds a required comment text to NamedGlyphBase, rejecting null, and shows it in ToString
/// together with the base's pdt and pdq values.
/// </summary>
internal sealed class LabeledGlyphEntry : NamedGlyphBase {
    private readonly string label;

    public LabeledGlyphEntry(string name, int line, Destination destination, System.Collections.Generic.IReadOnlyList<aqj> items, string comment) : base(name, line, destination, items) {
        label = comment ?? throw new System.ArgumentNullException("comment");
    }

    public string GetLabel() {
        return label;
    }

    public override string ToString() {
        return string.Format("Comment: {0}, Scope: {1}, Line: {2}", (object)GetLabel(), (object)pdt(), (object)pdq());
    }
}
