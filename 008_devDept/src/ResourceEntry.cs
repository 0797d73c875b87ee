internal sealed class ResourceEntry
{
    private readonly string name;
    private readonly string label;
    private readonly System.Collections.Generic.IReadOnlyList<byte> data;
    private readonly ByteSequenceValue profile;
    internal ResourceEntry(string name, string label, System.Collections.Generic.IReadOnlyList<byte> data, ByteSequenceValue profile)
    {
        this.name = name ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984741717));
        this.label = label;
        this.data = data ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984741710));
        this.profile = profile ?? throw new System.ArgumentNullException(ResourceStrings.GetString(984741699));
    }
    public string Name()
    {
        return name;
    }
    public string Label()
    {
        return label;
    }
    public System.Collections.Generic.IReadOnlyList<byte> Data()
    {
        return data;
    }
    public ByteSequenceValue Profile()
    {
        return profile;
    }
    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984741748), Name(), Profile().GetDictionary());
    }
}
