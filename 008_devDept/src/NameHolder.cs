/// <summary>
/// Stores a label string given at construction and returns it unchanged; the type parameters are
/// not used.
/// </summary>
internal sealed class NameHolder<TFirst, TSecond> {
    private string label;

    public NameHolder(string label) {
        SetLabel(label);
    }

    public string GetLabel() {
        return label;
    }

    private void SetLabel(string value) {
        label = value;
    }
}
