/// <summary>
/// An archive node that keeps the text it was built with as its label and reports ValueKind.Label
/// as its kind.
/// </summary>
sealed class LabelledItem : ArchiveNode
{
    private string label;
    public LabelledItem(ArchiveReader reader, string text) :
        base(
            reader)
    {
        label = text;
    }

    public string GetLabel()
    {
        return label;
    }

    override public ValueKind GetKind()
    {
        return ValueKind.Label;
    }
}
