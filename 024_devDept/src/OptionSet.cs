/// <summary>
/// The parts of a TaggedText gathered one at a time while a map is read: its text, its tag and its
/// index, each of which may still be missing.
/// </summary>
internal sealed class OptionSet
{
    private string text;

    private string tag;

    private int? index;

    public bool HasText()
    {
        return text != null;
    }

    public bool HasTag()
    {
        return tag != null;
    }

    public bool HasIndex()
    {
        return index.HasValue;
    }

    public string GetText()
    {
        return text;
    }

    public string GetTag()
    {
        return tag;
    }

    public int GetIndex()
    {
        return index.GetValueOrDefault();
    }
}
