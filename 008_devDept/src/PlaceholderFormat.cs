/// <summary>
/// Single-instance export format whose label, string form and saved text all come from the same
/// resource string; it visits as a placeholder path and saves that text followed by a false byte.
/// </summary>
internal sealed class PlaceholderFormat : ExportBase
{
    public const string Symbol = "f*";

    /// <summary>
    /// The private constructor keeps Instance as the only object.
    /// </summary>
    private PlaceholderFormat()
    {
    }

    /// <summary>An instance of <see cref="PlaceholderFormat"/>.</summary>
    public static readonly PlaceholderFormat Instance = new PlaceholderFormat();

    [System.Runtime.CompilerServices.SpecialName]
    public string Label()
    {
        return ResourceStrings.GetString(984699306);
    }

    public void ApplyTo(Visitor visitor)
    {
        visitor.Visit(PathKind.Placeholder, false);
    }

    public void Save(System.IO.Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984699306), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return ResourceStrings.GetString(984699306);
    }
}
