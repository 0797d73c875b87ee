/*
 * Holds an interned source. LoadFrom writes that source to the stream through a shared encoder,
 * followed by a separator, a table string and a terminator. SaveTo does nothing.
 */
using System.IO;

internal sealed class StreamItem : IBlobSerializer
{
    #region Fields
    public const string Symbol = "MP";
    private readonly InternedString source;
    #endregion
    public StreamItem(InternedString source)
    {
        this.source = source;
    }
    #region Properties
    /// <summary>
    /// One static encoder serves every instance.
    /// </summary>
    static readonly BinaryEncoder encoder = new BinaryEncoder();
    #endregion
    #region Methods
    public string GetText()
    {
        return StringTable.lha(873885045);
    }
    public InternedString GetSource()
    {
        return source;
    }
    public void SaveTo(IDrawingContext context)
    {
    }
    public void LoadFrom(Stream stream)
    {
        // Order matters: the encoded source comes first, then the separator, the text and the
        // terminator.
        encoder.__nbe7971179e183db403eab336(GetSource(), stream);
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873885045), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }
    public override string ToString()
    {
        // Formats the source together with the same table string that GetText returns.
        return string.Format(StringTable.lha(873896162), GetSource(), StringTable.lha(873885045));
    }
    #endregion
}
