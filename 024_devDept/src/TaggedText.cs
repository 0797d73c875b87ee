/// <summary>
/// An immutable triple of text, tag and integer index, read through getters. ToString joins the
/// three with the same separator from the string table and formats the index with the invariant
/// culture, so the output does not depend on locale. For example, text "a", tag "b" and index 7
/// give a, separator, b, separator, 7.
/// </summary>
readonly struct TaggedText
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly string text;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly string tag;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int index;

    public TaggedText(string host, string interfaceName, int assignedPort)
    {
        this.text = host;
        this.tag = interfaceName;
        this.index = assignedPort;
    }

    public string GetText()
    {
        return this.text;
    }

    public string GetTag()
    {
        return this.tag;
    }

    public int GetIndex()
    {
        return this.index;
    }
    public override string ToString()
    {
        return GetText() + StringTable.GetString(873909925) + GetTag() + StringTable.GetString(873909925) + GetIndex().ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
