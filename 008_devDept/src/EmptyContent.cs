/*
 * Represents the end-of-marked-content operator as one shared object. Accept forwards to the
 * visitor's EndMarkedContent, and WriteTo emits the resource text and then calls WriteFalseByte.
 * Title and ToString return that same resource text.
 */
using System.IO;

internal sealed class EmptyContent : ExportBase
{
    public const string Symbol = "EMC";

    /// <summary>
    /// The constructor is private, so Instance is the only object.
    /// </summary>
    private EmptyContent()
    {
    }

    public static readonly EmptyContent Instance = new EmptyContent();

    public string Title
    {
        get { return ResourceStrings.GetString(984699358); }
    }

    public void Accept(Visitor visitor)
    {
        visitor.EndMarkedContent();
    }

    public void WriteTo(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984699358), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return ResourceStrings.GetString(984699358);
    }
}
