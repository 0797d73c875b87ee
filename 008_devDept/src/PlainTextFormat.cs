/*
 * Singleton export format for plain text. One resource string serves as its name, its ToString
 * text and the text it writes to a stream. Applying it to a visitor turns on text mode. The
 * private constructor means Instance is the only object of this type.
 */
using System.IO;

internal sealed class PlainTextFormat : ExportBase
{
    public const string Symbol = "s";

    private PlainTextFormat()
    {
    }

    public static readonly PlainTextFormat Instance = new PlainTextFormat();

    public string GetName()
    {
        return ResourceStrings.GetString(984692535);
    }

    public void ApplyTo(Visitor a)
    {
        a.SetTextMode(true);
    }

    /// <summary>
    /// Writes the format's name text, then the byte from WriteFalseByte.
    /// </summary>
    public void WriteTo(Stream a)
    {
        StreamWriterExtensions.WriteText(a, ResourceStrings.GetString(984692535), false);
        StreamWriterExtensions.WriteFalseByte(a);
    }

    public override string ToString()
    {
        return ResourceStrings.GetString(984692535);
    }
}
