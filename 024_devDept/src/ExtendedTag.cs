using System.Runtime.CompilerServices;

/// <summary>
/// Shared single instance; the constructor is private.
/// </summary>
internal sealed class ExtendedTag : IBlobSerializer
{
    public const string Symbol = "EX";

    private ExtendedTag()
    {
    }

    /// <summary>
    /// Gets the unique instance of the <see cref="ExtendedTag"/> class.
    /// </summary>
    public static readonly ExtendedTag Instance = new ExtendedTag();

    [SpecialName]
    public string GetText()
    {
        return StringTable.lha(873885643);
    }

    /// <summary>
    /// Nothing is written through the drawing context; output goes only through LoadFrom.
    /// </summary>
    public void SaveTo(IDrawingContext context)
    {
    }

    public void LoadFrom(System.IO.Stream stream)
    {
        // Writes the same fixed text that GetText and ToString return.
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873885643), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    /// <summary>
    /// Returns the textual representation of this element.
    /// </summary>
    public override string ToString()
    {
        return StringTable.lha(873885643);
    }
}
