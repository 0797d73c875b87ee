/// <summary>
/// Holds a non-null list of bytes as an inline data operand. SaveTo hands those bytes to a drawing
/// context, while LoadFrom writes only the operator text and a terminator to the stream, not the
/// bytes. GetText and ToString return that same operator string.
/// </summary>
sealed class ByteListValue : IBlobSerializer
{
    public const string Symbol = "EI";

    private readonly System.Collections.Generic.IReadOnlyList<byte> items;

    public ByteListValue(System.Collections.Generic.IReadOnlyList<byte> charstring)
    {
        items = charstring ?? throw new System.ArgumentNullException(StringTable.GetString(873884985));
    }

    public System.Collections.Generic.IReadOnlyList<byte> GetItems()
    {
        return items;
    }
    public string GetText()
    {
        return StringTable.GetString(873884964);
    }

    public void SaveTo(IDrawingContext t)
    {
        t.DrawBytes(GetItems());
    }

    public void LoadFrom(System.IO.Stream writeTo)
    {
        StreamWriterExtensions.WriteText(writeTo, StringTable.GetString(873884964), false);
        StreamWriterExtensions.WriteTerminator(writeTo);
    }
    public override string ToString()
    {
        return StringTable.GetString(873884964);
    }
}
